/*
 * Writes point rows into the Points table. Each row's Points sequence becomes one multipoint Z
 * shape, and SetRow copies its attribute fields.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Geometry;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;
using System.Linq;

namespace Cyvelio.FileGdb.Writer.TableWriters
{
    public class PointsWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<PointsRow> pointsRows, string prefix, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(PointsRow));
            // Same layout as horizon interpretations: Z values are stored, measures are not.
            fieldDefList.AddShapeField(GeometryType.Multipoint, true, false, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "Points", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (PointsRow row in pointsRows)
                    {
                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        SetGeometry(row, tableRow);

                        table.Insert(tableRow);
                    }
                }
            }
        }

        public static void SetGeometry(PointsRow pointsRow, Row row)
        {
            using var multiPointShapeBuffer = new MultiPointShapeBuffer();

            // Points is enumerated once here for the count and again in the loop, so both passes
            // must yield the same points in the same order.
            int numPoints = pointsRow.Points.Count();

            multiPointShapeBuffer.Setup(ShapeType.MultipointZ, numPoints);

            Point[] points = multiPointShapeBuffer.Points;
            double[] zs = multiPointShapeBuffer.Zs;
            int i = 0;
            foreach (Point3D geometryPoint in pointsRow.Points)
            {
                // Each Point3D splits into a 2D point and a Z entry at the same index.
                points[i] = new Point(geometryPoint.X, geometryPoint.Y);
                zs[i] = geometryPoint.Z;
                i++;
            }

            multiPointShapeBuffer.Points = points;
            multiPointShapeBuffer.Zs = zs;
            // The extent is computed from the final arrays before the buffer is attached to the
            // row.
            multiPointShapeBuffer.CalculateExtent();

            row.SetGeometry(multiPointShapeBuffer);
        }
    }
}
