/*
 * Writes seismic lines to a feature table named SeismicLines with the given prefix, one record per
 * row, with attribute fields derived from SeismicLineRow. Each record's shape is a single-part
 * line that carries X, Y and Z from the row's points and one M value per vertex taken from the
 * shot points.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Geometry;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer.TableWriters
{
    public class SeismicLineWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<SeismicLineRow> seismicLineRows, string prefix, int wkid)
        {
            FieldDefList fields = FileGDBUtil.fieldDefListFromRow(typeof(SeismicLineRow));
            fields.AddShapeField(GeometryType.Polyline, true, true, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "SeismicLines", prefix, fields))
            {
                // When the table cannot be created or opened, nothing is written.
                if (table != null)
                {
                    foreach (var seismicLineRow in seismicLineRows)
                    {
                        Esri.FileGDB.Row row = table.CreateRowObject();
                        FileGDBUtil.SetRow(seismicLineRow, row);
                        SetGeometry(seismicLineRow, row);
                        
                        table.Insert(row);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a one-part shape with as many vertices as Line has points. ShotPoints is indexed
        /// in step with Line, so it needs at least that many entries, and vertex i gets
        /// ShotPoints[i] as its M value.
        /// </summary>
        public static void SetGeometry(SeismicLineRow seismicLineRow, Esri.FileGDB.Row row)
        {
            using (MultiPartShapeBuffer msb = new MultiPartShapeBuffer())
            {
                int numPoints = seismicLineRow.Line.Count;
                msb.Setup(ShapeType.PolylineZM, 1, numPoints);

                Esri.FileGDB.Point[] points = msb.Points;
                double[] zs = msb.Zs;
                double[] ms = msb.Ms;

                int i = 0;
                foreach (object item in seismicLineRow.Line)
                {
                    Point3D point3d = item as Point3D;
                    points[i] = new Esri.FileGDB.Point(point3d.X, point3d.Y);
                    zs[i] = point3d.Z;
                    ms[i] = seismicLineRow.ShotPoints[i];
                    i++;
                }

                msb.Points = points;
                msb.Zs = zs;
                msb.Ms = ms;

                msb.CalculateExtent();
                row.SetGeometry(msb);
            }
        }
    }
}
