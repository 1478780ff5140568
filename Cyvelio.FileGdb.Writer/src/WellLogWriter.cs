/*
 * Writes well log rows into the WellLogs table, with the prefix added when one is given. Each log
 * is linked to its borehole through the OID map that the borehole writer returns, so boreholes
 * must be written first. Each row gets its attributes by reflection and a single-part PolylineZM
 * shape built from its log points. After Insert, its new OID is recorded under its Droid, and if a
 * Droid repeats, the last OID is kept.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer
{
    public class WellLogWriter
    {
        public static Dictionary<string, int> Write(Geodatabase geodatabase, IEnumerable<WellLogRow> wellLogRows, Dictionary<string, int> boreholeOids, string prefix, int wkid)
        {
            Dictionary<string, int> oids = new Dictionary<string, int>();

            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(WellLogRow));
            fieldDefList.AddShapeField(GeometryType.Polyline, true, true, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "WellLogs", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (WellLogRow row in wellLogRows)
                    {
                        // Throws if the log's borehole was not exported earlier in this run.
                        row.BoreholeOID = boreholeOids[row.BoreholeDroid];

                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        SetGeometry(row, tableRow);

                        table.Insert(tableRow);
                        // The OID is read after Insert, because the table assigns it then.
                        oids[row.Droid] = tableRow.GetOID();
                    }
                }
            }

            return oids;
        }

        private static void SetGeometry(WellLogRow wellLogRow, Row row)
        {
            using MultiPartShapeBuffer shp = new MultiPartShapeBuffer();

            // The shape has one part, and its point count equals LogPoints.Count. For example, 3
            // log points give Point, Z and M arrays of length 3. An empty LogPoints gives a shape
            // with no points.
            shp.Setup(ShapeType.PolylineZM, 1, wellLogRow.LogPoints.Count);
            Point[] points = shp.Points;
            double[] zs = shp.Zs;
            double[] measures = shp.Ms;
            for (int i = 0; i < wellLogRow.LogPoints.Count; i++)
            {
                points[i].x = wellLogRow.LogPoints[i].X;
                points[i].y = wellLogRow.LogPoints[i].Y;
                // In this shape, Z carries MD and M carries the log value, unlike borehole shapes,
                // which store depth in Z and MD in M.
                zs[i] = wellLogRow.LogPoints[i].MD;
                measures[i] = wellLogRow.LogPoints[i].Value;
            }

            // The extent is calculated only after the filled arrays are set back on the buffer.
            shp.Points = points;
            shp.Zs = zs;
            shp.Ms = measures;
            shp.CalculateExtent();
            row.SetGeometry(shp);
        }
    }
}
