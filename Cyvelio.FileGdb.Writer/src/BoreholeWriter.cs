/*
 * Writes borehole rows into the Boreholes table as 3D polylines carrying measures, and links each
 * one to its wellhead by OID. Each row gets its wellhead OID, its attribute fields and its path
 * geometry before insertion. The returned map from borehole Droid to new OID lets later writers
 * link to these rows.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer
{
    public class BoreholeWriter
    {
        public static Dictionary<string, int> Write(Geodatabase geodatabase, IEnumerable<BoreholeRow> boreholeRows, Dictionary<string, int> wellHeadOids, string prefix, int wkid)
        {
            Dictionary<string, int> oids = new Dictionary<string, int>();

            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(BoreholeRow));
            fieldDefList.AddShapeField(GeometryType.Polyline, true, true, wkid);
            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "Boreholes", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (BoreholeRow row in boreholeRows)
                    {
                        // Throws KeyNotFoundException when the wellhead Droid was never written.
                        // It is set before SetRow so that the link is copied into the table row.
                        row.WellheadOID = wellHeadOids[row.MainBoreholeDroid];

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

        private static void SetGeometry(BoreholeRow boreholeRow, Row row)
        {
            int numPoints = boreholeRow.Geometry.Count;

            using MultiPartShapeBuffer shp = new MultiPartShapeBuffer();

            // One part holds every point, and each vertex carries the point's measured depth as
            // its M value, so a three-point path gives three vertices whose M equals their depths.
            shp.Setup(ShapeType.PolylineZM, 1, numPoints);
            Point[] points = shp.Points;
            double[] zs = shp.Zs;
            double[] measures = shp.Ms;
            int i = 0;
            foreach (BoreholeRow.BoreholePoint geometryPoint in boreholeRow.Geometry)
            {
                points[i].x = geometryPoint.X;
                points[i].y = geometryPoint.Y;
                zs[i] = geometryPoint.Z;
                measures[i] = geometryPoint.MD;
                i += 1;
            }

            shp.Points = points;
            shp.Zs = zs;
            shp.Ms = measures;
            shp.CalculateExtent();
            row.SetGeometry(shp);
        }
    }
}
