/*
 * Writes each PolylinesRow into two feature tables named with the given prefix: open vertex lists
 * go to a polyline table and closed ones to a polygon table. Both tables get the same attribute
 * fields derived from PolylinesRow and differ only in shape type. Write splits each row's lines
 * with Gather and copies the attributes into one new record per table. It then builds the shape
 * with SetGeometry and inserts a record only into a table whose group is non-empty.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System;
using System.Collections.Generic;
using System.Linq;
using Geometry = Cyvelio.ArcGis.Data.Model.Geometry;

namespace Cyvelio.FileGdb.Writer.TableWriters
{
    public class PolylinesWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<PolylinesRow> rows, string prefix, int wkid)
        {
            FieldDefList fields = FileGDBUtil.fieldDefListFromRow(typeof(PolylinesRow));
            fields.AddShapeField(GeometryType.Polyline, true, false, wkid);

            FieldDefList fieldsPolys = FileGDBUtil.fieldDefListFromRow(typeof(PolylinesRow));
            fieldsPolys.AddShapeField(GeometryType.Polygon, true, false, wkid);
            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "Polylines", prefix, fields))
            using (Table polytable = FileGDBUtil.CreateOrOpenTable(geodatabase, "Polygons", prefix, fieldsPolys))
            {
                // If either table could not be created or opened, no row is written to either one.
                if (table != null && polytable != null)
                {
                    foreach (PolylinesRow row in rows)
                    {
                        Esri.FileGDB.Row esrirow = table.CreateRowObject();
                        Esri.FileGDB.Row esripolyrow = polytable.CreateRowObject();

                        FileGDBUtil.SetRow(row, esrirow);
                        FileGDBUtil.SetRow(row, esripolyrow);

                        var polyParts = Gather(row);
                        // A row whose lines are all closed inserts nothing into the polyline
                        // table, and vice versa; a row with no lines inserts into neither.
                        if (polyParts.Item1.Count > 0)
                        {
                            SetGeometry(polyParts.Item1, esrirow);
                            table.Insert(esrirow);
                        }
                        if (polyParts.Item2.Count > 0)
                        {
                            SetGeometry(polyParts.Item2, esripolyrow);
                            polytable.Insert(esripolyrow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a row's lines by whether the first and last vertex coincide in X and Y. Z is not
        /// compared, so a ring whose ends differ only in height still counts as closed. Item1 holds
        /// the open lines and Item2 the closed ones, each in input order. An empty line makes First
        /// throw.
        /// </summary>
        private static Tuple<List<List<Geometry.Point3D>>, List<List<Geometry.Point3D>>> Gather(PolylinesRow row)
        {
            var lineGeoms = new List<List<Geometry.Point3D>>();
            var polyGeoms = new List<List<Geometry.Point3D>>();
            foreach (List<Geometry.Point3D> line in row.Lines)
            {
                Geometry.Point3D firstpoint = line.First();
                Geometry.Point3D lastpoint = line.Last();
                if ((firstpoint.X == lastpoint.X) && (firstpoint.Y == lastpoint.Y))
                {
                    polyGeoms.Add(line);
                }
                else
                {
                    lineGeoms.Add(line);
                }
            }
            return Tuple.Create(lineGeoms, polyGeoms);
        }

        /// <summary>
        /// Packs the parts into one multipart shape buffer: the points of all parts are laid out
        /// one after another, and parts[p] records the index where part p starts.
        /// </summary>
        public static void SetGeometry(List<List<Geometry.Point3D>> polyParts, Esri.FileGDB.Row row)
        {
            int numParts = polyParts.Count;
            int numPoints = 0;
            foreach (List<Geometry.Point3D> line in polyParts)
            {
                numPoints += line.Count;
            }

            using (MultiPartShapeBuffer msb = new MultiPartShapeBuffer())
            {
                msb.Setup(ShapeType.PolylineZ, numParts, numPoints);
                int[] parts = msb.Parts;
                Point[] points = msb.Points;
                double[] zs = msb.Zs;

                int currentPointIndex = 0;
                for (int p = 0; p < numParts; p++)
                {
                    // For two parts of 3 and 4 points, parts becomes [0, 3] and points and zs are
                    // filled at 0–2 and 3–6, which totals the 7 points counted above.
                    parts[p] = currentPointIndex;
                    List<Geometry.Point3D> polyPart = polyParts[p];
                    int numPartPoints = polyPart.Count();

                    for (int i = 0; i < numPartPoints; i++)
                    {
                        int pointIndex = currentPointIndex + i;
                        Geometry.Point3D point3d = polyPart[i];
                        points[pointIndex].x = point3d.X;
                        points[pointIndex].y = point3d.Y;
                        zs[pointIndex] = point3d.Z;
                    }
                    currentPointIndex += numPartPoints;
                }

                msb.Parts = parts;
                msb.Points = points;
                msb.Zs = zs;

                msb.CalculateExtent();
                row.SetGeometry(msb);
            }
        }
    }
}
