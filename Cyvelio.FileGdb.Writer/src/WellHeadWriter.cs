/*
 * Writes wellhead rows into the Wellheads table as point Z features at their surface location, and
 * returns each wellhead's Droid mapped to its new OID. Boreholes use that map to fill their
 * WellheadOID field.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer
{
    public class WellHeadWriter
    { 
        public static Dictionary<string, int> Write(Geodatabase geodatabase, IEnumerable<WellHeadRow> wellHeadRows, string prefix, int wkid)
        {
            Dictionary<string, int> oids = new Dictionary<string, int>();

            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(WellHeadRow));
            fieldDefList.AddShapeField(GeometryType.Point, true, false, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "Wellheads", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (WellHeadRow row in wellHeadRows)
                    {
                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);
                        SetGeometry(row, tableRow);

                        table.Insert(tableRow);
                        // The OID is read after Insert; a repeated Droid keeps the later row's
                        // OID.
                        oids[row.Droid] = tableRow.GetOID();
                    }
                }
            }

            return oids;
        }

        private static void SetGeometry(WellHeadRow wellHeadRow, Row row)
        {
            using (var shp = new PointShapeBuffer())
            {
                // SurfaceX and SurfaceY form the point and SurfaceZ its Z. No M is stored,
                // matching the shape field added with Z only.
                shp.Setup(ShapeType.PointZ);
                shp.point = new Point(wellHeadRow.SurfaceX, wellHeadRow.SurfaceY);
                shp.Z = wellHeadRow.SurfaceZ;

                row.SetGeometry(shp);
            }
        }
    }
}
