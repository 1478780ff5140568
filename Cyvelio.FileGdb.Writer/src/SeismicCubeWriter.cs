/*
 * Writes seismic cube rows into the SeismicCubes table with one polygon footprint carrying Z and M
 * per cube. The footprint either comes from the row's own Geometry points, closed into a ring, or
 * is built from the cube's live-trace map and grid corners by the native getLiveTracesOutline
 * routine. That routine returns a finished file geodatabase shape as raw bytes.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Geometry;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.ArcGis.Export.FileGDB;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Cyvelio.FileGdb.Writer
{
    public class SeismicCubeWriter
    {
        [DllImport("ZgyTools.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void getLiveTracesOutline(byte[] liveTraces, int nx, int ny, double[] gridTrans,
            double[] coorTrans, out IntPtr shapeData, out int shapeSize);

        public static void Write(Geodatabase geodatabase, IEnumerable<SeismicCubeRow> seismicCubeRows, string prefix, bool withNullTraces, int wkid)
        {
            FieldDefList fieldDefList = FileGDBUtil.fieldDefListFromRow(typeof(SeismicCubeRow));
            fieldDefList.AddShapeField(GeometryType.Polygon, true, true, wkid);

            using (Table table = FileGDBUtil.CreateOrOpenTable(geodatabase, "SeismicCubes", prefix, fieldDefList))
            {
                if (table != null)
                {
                    foreach (SeismicCubeRow row in seismicCubeRows)
                    {
                        Row tableRow = table.CreateRowObject();
                        FileGDBUtil.SetRow(row, tableRow);

                        if (withNullTraces)
                        {
                            SetGeometry(row, tableRow);
                        }
                        else
                        {
                            byte[] shapeBuffer = SetLiveTracesGeometry(row, tableRow.GetOID(), row.LiveTracesMap);
                            if (shapeBuffer != null)
                            {
                                ShapeBuffer shapeBuf = new ShapeBuffer((ulong)shapeBuffer.Length);
                                shapeBuf.Allocate((ulong)shapeBuffer.Length);
                                shapeBuf.shapeBuffer = shapeBuffer;
                                shapeBuf.inUseLength = (ulong)shapeBuffer.Length;
                                tableRow.SetGeometry(shapeBuf);
                            }
                        }
                        table.Insert(tableRow);
                    }
                }
            }
        }

        public static byte[] SetLiveTracesGeometry(SeismicCubeRow cubeRow, int oid, byte[] liveTraces)
        {
            // These are per-line-number steps in world units: gridX/gridY run along the first
            // crossline per inline, and gridX2/gridY2 along the first inline per crossline. InlMax
            // must differ from InlMin, and CrlMax from CrlMin. Example: origin (1000,2000),
            // first-crossline end (1100,2000) and inlines 10 to 20 give gridX 10 and gridY 0.
            double gridX = (cubeRow.EndFirstCrosslineX - cubeRow.OriginX) / (cubeRow.InlMax - cubeRow.InlMin);
            double gridY = (cubeRow.EndFirstCrosslineY - cubeRow.OriginY) / (cubeRow.InlMax - cubeRow.InlMin);
            double gridX2 = (cubeRow.EndFirstInlineX - cubeRow.OriginX) / (cubeRow.CrlMax - cubeRow.CrlMin);
            double gridY2 = (cubeRow.EndFirstInlineY - cubeRow.OriginY) / (cubeRow.CrlMax - cubeRow.CrlMin);
            // Moves the origin back to line number zero so that gridOriginX + gridX*InlMin +
            // gridX2*CrlMin equals OriginX; with gridX 10, InlMin 10 and gridX2 0, that is 1000 -
            // 100 = 900.
            double gridOriginX = cubeRow.OriginX - gridX * cubeRow.InlMin - gridX2 * cubeRow.CrlMin;
            double gridOriginY = cubeRow.OriginY - gridY * cubeRow.InlMin - gridY2 * cubeRow.CrlMin;

            double[] gridTrans = {cubeRow.InlMin, cubeRow.InlStep, 0.0, cubeRow.CrlMin, 0.0, cubeRow.CrlStep};
            double[] coorTrans = {gridX, gridX2, gridY, gridY2, gridOriginX, gridOriginY};

            // The native routine returns a pointer and a byte count; the bytes are copied into a
            // managed array that becomes the shape buffer.
            getLiveTracesOutline(liveTraces, cubeRow.NInl, cubeRow.NCrl, gridTrans, coorTrans,
                out IntPtr shapeData, out int shapeSize);

            byte[] fgdbShape = new byte[shapeSize];
            Marshal.Copy(shapeData, fgdbShape, 0, shapeSize);
            return fgdbShape;
        }

        public static void SetGeometry(SeismicCubeRow scRow, Row row)
        {
            // One extra vertex closes the ring: with 4 points, numPoints is 5 and i % 4 sends the
            // last vertex back to point 0. An empty Geometry makes the modulus zero and throws
            // DivideByZeroException.
            int numPoints = scRow.Geometry.Count + 1;

            MultiPartShapeBuffer shp = new MultiPartShapeBuffer();

            shp.Setup(ShapeType.PolygonZM, 1, numPoints);
            Point[] points = shp.Points;
            double[] zs = shp.Zs;
            double[] measures = shp.Ms;
            for (int i = 0; i < numPoints; i++)
            {
                int remainder = i % (numPoints - 1);
                Point3D geometryPoint = scRow.Geometry[remainder];
                points[i].x = geometryPoint.X;
                points[i].y = geometryPoint.Y;
                zs[i] = geometryPoint.Z;
            }

            shp.Points = points;
            shp.Zs = zs;
            shp.Ms = measures;
            shp.CalculateExtent();
            row.SetGeometry(shp);
        }
    }
}
