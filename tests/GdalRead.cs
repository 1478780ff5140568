using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Cyvelio.Tests
{
    /// <summary>Reads what the code wrote back through GDAL's own C API.</summary>
    public static class GdalRead
    {
        private const string Lib = "libgdal.so.32";
        [DllImport(Lib)] private static extern void GDALAllRegister();
        [DllImport(Lib)] private static extern IntPtr GDALOpenEx(string path, uint flags, IntPtr drivers, IntPtr options, IntPtr siblings);
        [DllImport(Lib)] private static extern void GDALClose(IntPtr ds);
        [DllImport(Lib)] private static extern int GDALDatasetGetLayerCount(IntPtr ds);
        [DllImport(Lib)] private static extern IntPtr GDALDatasetGetLayer(IntPtr ds, int i);
        [DllImport(Lib)] private static extern IntPtr GDALDatasetGetLayerByName(IntPtr ds, string name);
        [DllImport(Lib)] private static extern IntPtr OGR_L_GetName(IntPtr layer);
        [DllImport(Lib)] private static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);
        [DllImport(Lib)] private static extern IntPtr OGR_L_GetSpatialRef(IntPtr layer);
        [DllImport(Lib)] private static extern IntPtr OGR_L_GetFIDColumn(IntPtr layer);
        [DllImport(Lib)] private static extern IntPtr OSRGetAuthorityCode(IntPtr srs, IntPtr key);
        [DllImport(Lib)] private static extern IntPtr OGR_L_GetLayerDefn(IntPtr layer);
        [DllImport(Lib)] private static extern int OGR_FD_GetFieldCount(IntPtr defn);
        [DllImport(Lib)] private static extern IntPtr OGR_FD_GetFieldDefn(IntPtr defn, int i);
        [DllImport(Lib)] private static extern IntPtr OGR_Fld_GetNameRef(IntPtr field);
        [DllImport(Lib)] private static extern int OGR_Fld_GetWidth(IntPtr field);
        [DllImport(Lib)] private static extern int OGR_F_IsFieldSetAndNotNull(IntPtr feature, int i);
        [DllImport(Lib)] private static extern IntPtr OGR_F_GetFieldAsString(IntPtr feature, int i);
        [DllImport(Lib)] private static extern long OGR_F_GetFID(IntPtr feature);
        [DllImport(Lib)] private static extern IntPtr OGR_F_GetGeometryRef(IntPtr feature);
        [DllImport(Lib)] private static extern int OGR_G_ExportToIsoWkt(IntPtr geometry, out IntPtr wkt);
        [DllImport(Lib)] private static extern void OGR_F_Destroy(IntPtr feature);
        [DllImport(Lib)] private static extern IntPtr GDALGetRasterBand(IntPtr ds, int i);
        [DllImport(Lib)] private static extern int GDALGetRasterXSize(IntPtr ds);
        [DllImport(Lib)] private static extern int GDALGetRasterYSize(IntPtr ds);
        [DllImport(Lib)] private static extern int GDALGetRasterCount(IntPtr ds);
        [DllImport(Lib)] private static extern int GDALGetGeoTransform(IntPtr ds, double[] gt);
        [DllImport(Lib)] private static extern IntPtr GDALGetProjectionRef(IntPtr ds);
        [DllImport(Lib)] private static extern double GDALGetRasterNoDataValue(IntPtr band, out int has);
        [DllImport(Lib)] private static extern IntPtr GDALGetMetadataItem(IntPtr obj, string name, string domain);
        [DllImport(Lib)] private static extern int GDALRasterIO(IntPtr band, int rw, int x, int y, int w, int h, float[] data, int bw, int bh, int type, int ps, int ls);

        [DllImport(Lib)] private static extern IntPtr GDALGetDriverByName(string name);
        [DllImport(Lib)] private static extern IntPtr GDALCreate(IntPtr driver, string path, int x, int y, int bands, int type, IntPtr options);
        [DllImport(Lib)] private static extern int GDALSetGeoTransform(IntPtr ds, double[] gt);
        [DllImport(Lib)] private static extern int GDALSetRasterStatistics(IntPtr band, double min, double max, double mean, double std);
        [DllImport(Lib)] private static extern int GDALSetRasterNoDataValue(IntPtr band, double value);

        /// <summary>Writes a Float32 GeoTIFF, one array of values a band, for a test's input.</summary>
        public static void WriteRaster(string path, int width, int height, double[] gt, double[] minMax, params float[][] bands)
        {
            var ds = GDALCreate(GDALGetDriverByName("GTiff"), path, width, height, bands.Length, 6, IntPtr.Zero);
            GDALSetGeoTransform(ds, gt);
            for (var b = 0; b < bands.Length; b++)
            {
                var band = GDALGetRasterBand(ds, b + 1);
                GDALRasterIO(band, 1, 0, 0, width, height, bands[b], width, height, 6, 0, 0);
                if (minMax != null)
                    GDALSetRasterStatistics(band, minMax[0], minMax[1], 0, 0);
            }
            GDALClose(ds);
        }

        /// <summary>Gives the first band of a written raster its own no-data value.</summary>
        public static void SetNoData(string path, double value)
        {
            var ds = Open(path, 0x03);
            GDALSetRasterNoDataValue(GDALGetRasterBand(ds, 1), value);
            GDALClose(ds);
        }

        static GdalRead()
        {
            GDALAllRegister();
        }

        private static string Str(IntPtr p) => Marshal.PtrToStringAnsi(p);

        public class Feature
        {
            public long Fid;
            public string Wkt;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
        }

        public class Layer
        {
            public string Epsg;
            public string FidColumn;
            public Dictionary<string, int> Widths = new Dictionary<string, int>();
            public List<Feature> Features = new List<Feature>();
        }

        private static IntPtr Open(string path, uint flags)
        {
            var ds = GDALOpenEx(path, flags, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            if (ds == IntPtr.Zero)
                throw new IOException("GDAL cannot open " + path);
            return ds;
        }

        public static List<string> LayerNames(string gdb)
        {
            var ds = Open(gdb, 0x04);
            var names = new List<string>();
            for (var i = 0; i < GDALDatasetGetLayerCount(ds); i++)
                names.Add(Str(OGR_L_GetName(GDALDatasetGetLayer(ds, i))));
            GDALClose(ds);
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        public static Layer Read(string gdb, string name)
        {
            var ds = Open(gdb, 0x04);
            try
            {
                var layer = GDALDatasetGetLayerByName(ds, name);
                if (layer == IntPtr.Zero)
                    throw new IOException("no layer " + name);
                var result = new Layer { FidColumn = Str(OGR_L_GetFIDColumn(layer)) };
                var srs = OGR_L_GetSpatialRef(layer);
                if (srs != IntPtr.Zero)
                    result.Epsg = Str(OSRGetAuthorityCode(srs, IntPtr.Zero));
                var defn = OGR_L_GetLayerDefn(layer);
                var n = OGR_FD_GetFieldCount(defn);
                for (var i = 0; i < n; i++)
                    result.Widths[Str(OGR_Fld_GetNameRef(OGR_FD_GetFieldDefn(defn, i)))] = OGR_Fld_GetWidth(OGR_FD_GetFieldDefn(defn, i));
                for (var f = OGR_L_GetNextFeature(layer); f != IntPtr.Zero; f = OGR_L_GetNextFeature(layer))
                {
                    var feature = new Feature { Fid = OGR_F_GetFID(f) };
                    for (var i = 0; i < n; i++)
                        if (OGR_F_IsFieldSetAndNotNull(f, i) != 0)
                            feature.Fields[Str(OGR_Fld_GetNameRef(OGR_FD_GetFieldDefn(defn, i)))] = Str(OGR_F_GetFieldAsString(f, i));
                    var g = OGR_F_GetGeometryRef(f);
                    if (g != IntPtr.Zero && OGR_G_ExportToIsoWkt(g, out var wkt) == 0)
                        feature.Wkt = Str(wkt);
                    OGR_F_Destroy(f);
                    result.Features.Add(feature);
                }
                return result;
            }
            finally
            {
                GDALClose(ds);
            }
        }

        public class Raster
        {
            public int Width, Height, Bands;
            public double[] GeoTransform = new double[6];
            public string Projection;
            public double? NoData;
            public Dictionary<string, string> Statistics = new Dictionary<string, string>();
            public List<float[]> Values = new List<float[]>();
        }

        public static Raster ReadRaster(string path)
        {
            var ds = Open(path, 0x02);
            var r = new Raster { Width = GDALGetRasterXSize(ds), Height = GDALGetRasterYSize(ds), Bands = GDALGetRasterCount(ds) };
            GDALGetGeoTransform(ds, r.GeoTransform);
            r.Projection = Str(GDALGetProjectionRef(ds));
            for (var b = 1; b <= r.Bands; b++)
            {
                var band = GDALGetRasterBand(ds, b);
                var values = new float[r.Width * r.Height];
                GDALRasterIO(band, 0, 0, 0, r.Width, r.Height, values, r.Width, r.Height, 6, 0, 0);
                r.Values.Add(values);
                if (b > 1)
                    continue;
                var nd = GDALGetRasterNoDataValue(band, out var has);
                r.NoData = has != 0 ? nd : (double?)null;
                foreach (var key in new[] { "MINIMUM", "MAXIMUM", "MEAN", "STDDEV" })
                    r.Statistics[key] = Str(GDALGetMetadataItem(band, "STATISTICS_" + key, null));
            }
            GDALClose(ds);
            return r;
        }
    }
}
