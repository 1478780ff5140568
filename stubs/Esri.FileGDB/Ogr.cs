// Stand-in for Esri's File Geodatabase API: GDAL's C API (Debian libgdal32), which does the real work
// through its OpenFileGDB driver.
using System;
using System.Runtime.InteropServices;

namespace Esri.FileGDB
{
    internal static class Ogr
    {
        private const string Lib = "libgdal.so.32";

        [DllImport(Lib)] public static extern void GDALAllRegister();
        [DllImport(Lib)] public static extern IntPtr GDALGetDriverByName(string name);
        [DllImport(Lib)] public static extern IntPtr GDALCreate(IntPtr driver, string path, int x, int y, int bands, int type, string[] options);
        [DllImport(Lib)] public static extern IntPtr GDALOpenEx(string path, uint flags, string[] drivers, string[] options, string[] siblings);
        [DllImport(Lib)] public static extern void GDALClose(IntPtr ds);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetGetLayerByName(IntPtr ds, string name);
        [DllImport(Lib)] public static extern IntPtr GDALDatasetCreateLayer(IntPtr ds, string name, IntPtr srs, uint geometryType, string[] options);
        [DllImport(Lib)] public static extern IntPtr OSRNewSpatialReference(string wkt);
        [DllImport(Lib)] public static extern int OSRImportFromEPSG(IntPtr srs, int code);
        [DllImport(Lib)] public static extern void OSRRelease(IntPtr srs);
        [DllImport(Lib)] public static extern IntPtr OGR_Fld_Create(string name, int type);
        [DllImport(Lib)] public static extern void OGR_Fld_SetWidth(IntPtr field, int width);
        [DllImport(Lib)] public static extern void OGR_Fld_SetSubType(IntPtr field, int subType);
        [DllImport(Lib)] public static extern void OGR_Fld_SetNullable(IntPtr field, int nullable);
        [DllImport(Lib)] public static extern void OGR_Fld_Destroy(IntPtr field);
        [DllImport(Lib)] public static extern int OGR_L_CreateField(IntPtr layer, IntPtr field, int approxOk);
        [DllImport(Lib)] public static extern IntPtr OGR_L_GetLayerDefn(IntPtr layer);
        [DllImport(Lib)] public static extern uint OGR_L_GetGeomType(IntPtr layer);
        [DllImport(Lib)] public static extern int OGR_L_CreateFeature(IntPtr layer, IntPtr feature);
        [DllImport(Lib)] public static extern int OGR_L_SetAttributeFilter(IntPtr layer, string where);
        [DllImport(Lib)] public static extern void OGR_L_ResetReading(IntPtr layer);
        [DllImport(Lib)] public static extern long OGR_L_GetFeatureCount(IntPtr layer, int force);
        [DllImport(Lib)] public static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);
        [DllImport(Lib)] public static extern IntPtr OGR_F_Create(IntPtr defn);
        [DllImport(Lib)] public static extern void OGR_F_Destroy(IntPtr feature);
        [DllImport(Lib)] public static extern int OGR_F_GetFieldIndex(IntPtr feature, string name);
        [DllImport(Lib)] public static extern void OGR_F_SetFieldDouble(IntPtr feature, int index, double value);
        [DllImport(Lib)] public static extern void OGR_F_SetFieldInteger(IntPtr feature, int index, int value);
        [DllImport(Lib)] public static extern void OGR_F_SetFieldString(IntPtr feature, int index, string value);
        [DllImport(Lib)] public static extern void OGR_F_SetFieldDateTimeEx(IntPtr feature, int index, int year, int month, int day, int hour, int minute, float second, int tzFlag);
        [DllImport(Lib)] public static extern IntPtr OGR_F_GetFieldAsString(IntPtr feature, int index);
        [DllImport(Lib)] public static extern long OGR_F_GetFID(IntPtr feature);
        [DllImport(Lib)] public static extern int OGR_F_SetGeometryDirectly(IntPtr feature, IntPtr geometry);
        [DllImport(Lib)] public static extern IntPtr CPLGetLastErrorMsg();
        [DllImport(Lib)] public static extern int OGR_G_CreateFromWkb(byte[] wkb, IntPtr srs, out IntPtr geometry, int size);

        public const uint OfVector = 0x04, OfUpdate = 0x01;
        public const int OftInteger = 0, OftReal = 2, OftString = 4, OftDateTime = 11;
        public const int OfstInt16 = 2, OfstFloat32 = 3;
        public const uint WkbNone = 100;

        static Ogr()
        {
            GDALAllRegister();
        }

        public static string Utf8(IntPtr text)
        {
            if (text == IntPtr.Zero)
                return null;
            int n = 0;
            while (Marshal.ReadByte(text, n) != 0)
                n++;
            var bytes = new byte[n];
            Marshal.Copy(text, bytes, 0, n);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }
}
