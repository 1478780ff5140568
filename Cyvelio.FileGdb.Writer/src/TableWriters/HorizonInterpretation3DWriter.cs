/*
 * Writes horizon interpretation rows into the HorizonInterpretation3Ds table, each as one
 * multipoint Z shape built from its Points list. SetRow copies the attribute values before the
 * geometry is set, and the row is inserted last.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer.TableWriters
{
    public class HorizonInterpretation3DWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<HorizonInterpretation3DRow> horizonInterpretation3DRows, string prefix, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(HorizonInterpretation3DRow));
            // Z without M, matching the MultipointZ shape type set up for each row.
            fieldDefList.AddShapeField(GeometryType.Multipoint, true, false, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "HorizonInterpretation3Ds", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (HorizonInterpretation3DRow row in horizonInterpretation3DRows)
                    {
                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        SetGeometry(row, tableRow);

                        table.Insert(tableRow);
                    }
                }
            }
        }

        public static void SetGeometry(HorizonInterpretation3DRow horizonInterpretation3DRow, Row row)
        {
            int numPoints = horizonInterpretation3DRow.Points.Count;

            using var multiPointShapeBuffer = new MultiPointShapeBuffer();

            // Setup sizes the Points and Zs arrays, so the loop can index them up to numPoints -
            // 1; point i of the row becomes vertex i with the same X, Y and Z.
            multiPointShapeBuffer.Setup(ShapeType.MultipointZ, numPoints);

            Point[] points = multiPointShapeBuffer.Points;
            double[] zs = multiPointShapeBuffer.Zs;
            for (int i = 0; i < numPoints; i++)
            {
                points[i].x = horizonInterpretation3DRow.Points[i].X;
                points[i].y = horizonInterpretation3DRow.Points[i].Y;
                zs[i] = horizonInterpretation3DRow.Points[i].Z;
            }

            multiPointShapeBuffer.Points = points;
            multiPointShapeBuffer.Zs = zs;
            // The extent is recomputed after the arrays are assigned back, so it covers every
            // point.
            multiPointShapeBuffer.CalculateExtent();

            row.SetGeometry(multiPointShapeBuffer);
        }
    }
}
