/*
 * Writes well top rows into the WellTops point table, with the prefix added when one is given.
 * Before a row's fields are copied, its BoreholeOID is set from the borehole OID map. Each top is
 * stored as a PointZM, and unlike the log writer, this writer returns no OIDs.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer
{
    public class WellTopWriter
    {
        public static void Write(Geodatabase geodatabase, IEnumerable<WellTopRow> wellTopRows, Dictionary<string, int> boreholeOids, string prefix, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(WellTopRow));
            fieldDefList.AddShapeField(GeometryType.Point, true, true, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "WellTops", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (WellTopRow row in wellTopRows)
                    {
                        // Throws KeyNotFoundException if the borehole key is missing from
                        // boreholeOids.
                        row.BoreholeOID = boreholeOids[row.BoreholeDroid];

                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        SetGeometry(row, tableRow);

                        // If a borehole key is missing, the lookup throws before this Insert, and
                        // tops inserted before that point stay in the table.
                        table.Insert(tableRow);
                    }
                }
            }
        }

        public static void SetGeometry(WellTopRow wellTopRow, Row row)
        {
            using PointShapeBuffer shp = new PointShapeBuffer();
            shp.Setup(ShapeType.PointZM); //Setting up Shape to PointZM since we have MD
            shp.point = new Point(wellTopRow.X, wellTopRow.Y);
            // Depth goes in Z and MD in M, the same layout as borehole vertices. A top's M can
            // therefore be compared directly with its borehole's measures.
            shp.M = wellTopRow.MD;
            shp.Z = wellTopRow.Z;
            row.SetGeometry(shp);
        }
    }
}
