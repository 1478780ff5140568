/*
 * Writes 2D horizon interpretation rows into the HorizonInterpretation2Ds table, with the prefix
 * added when one is given. The table is created from the row type's public fields plus a polyline
 * shape field, or the existing table is opened instead. Each row's attributes are copied by
 * SetRow, then SetGeometry packs all of its Line polylines into one multipart PolylineZ shape
 * before the row is inserted. If the table can be neither created nor opened, no rows are written.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Geometry;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer.TableWriters
{
    public class HorizonInterpretation2DWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<HorizonInterpretation2DRow> horizonInterpretation2DRows, string prefix, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(HorizonInterpretation2DRow));
            fieldDefList.AddShapeField(GeometryType.Polyline, true, true, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "HorizonInterpretation2Ds", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (HorizonInterpretation2DRow row in horizonInterpretation2DRows)
                    {
                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        // The geometry must be set before Insert, because Insert stores whatever
                        // the row object holds at that moment.
                        SetGeometry(row, tableRow);

                        table.Insert(tableRow);
                    }
                }
            }
        }

        public static void SetGeometry(HorizonInterpretation2DRow horizonInterpretation2DRow, Row row)
        {
            // The using declaration disposes the buffer only when the method returns, which is
            // after row.SetGeometry has already received it.
            using var multiPartShapeBuffer = new MultiPartShapeBuffer();

            // NLines and NPoints must match the number of lines and the total point count, or the
            // buffer arrays are sized wrong.
            multiPartShapeBuffer.Setup(ShapeType.PolylineZ, horizonInterpretation2DRow.NLines, horizonInterpretation2DRow.NPoints);

            int[] parts = multiPartShapeBuffer.Parts;
            Point[] points = multiPartShapeBuffer.Points;
            double[] zs = multiPartShapeBuffer.Zs;
            // The point index is not reset for each line, so all the lines share one flat point
            // array. For example, lines of 3 and 4 points fill indices 0 to 6.
            int currentPointIndex = 0;
            int currentPartIndex = 0;

            foreach (Polyline3D poly in horizonInterpretation2DRow.Line)
            {
                // Each part entry holds the index of that part's first point. For example, lines
                // of 3 and 4 points give parts [0, 3].
                parts[currentPartIndex] = currentPointIndex;

                foreach (Point3D point in poly._points)
                {
                    points[currentPointIndex].x = point.X;
                    points[currentPointIndex].y = point.Y;
                    zs[currentPointIndex] = point.Z;

                    currentPointIndex += 1;
                }

                currentPartIndex += 1;
            }

            // The filled arrays are set back on the buffer before CalculateExtent, so the extent
            // covers the final points.
            multiPartShapeBuffer.Parts = parts;
            multiPartShapeBuffer.Points = points;
            multiPartShapeBuffer.Zs = zs;
            multiPartShapeBuffer.CalculateExtent();

            row.SetGeometry(multiPartShapeBuffer);
        }
    }
}
