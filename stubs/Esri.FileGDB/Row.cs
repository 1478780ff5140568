// Stand-in for Esri's File Geodatabase API: one row of a table, an OGR feature underneath.
using System;
using System.IO;

namespace Esri.FileGDB
{
    public class Row
    {
        private readonly Table _table;
        internal readonly IntPtr Feature;

        internal Row(Table table, IntPtr feature)
        {
            _table = table;
            Feature = feature;
        }

        ~Row()
        {
            Ogr.OGR_F_Destroy(Feature);
        }

        private int Index(string name)
        {
            var index = Ogr.OGR_F_GetFieldIndex(Feature, name);
            if (index < 0)
                throw new FileGDBException($"The field {name} does not exist.");
            return index;
        }

        public void SetDouble(string name, double value) => Ogr.OGR_F_SetFieldDouble(Feature, Index(name), value);

        public void SetFloat(string name, float value) => Ogr.OGR_F_SetFieldDouble(Feature, Index(name), value);

        public void SetInteger(string name, int value) => Ogr.OGR_F_SetFieldInteger(Feature, Index(name), value);

        public void SetShort(string name, short value) => Ogr.OGR_F_SetFieldInteger(Feature, Index(name), value);

        public void SetString(string name, string value) => Ogr.OGR_F_SetFieldString(Feature, Index(name), value);

        public void SetDate(string name, DateTime value) =>
            Ogr.OGR_F_SetFieldDateTimeEx(Feature, Index(name), value.Year, value.Month, value.Day, value.Hour, value.Minute,
                value.Second + value.Millisecond / 1000f, 0);

        public string GetString(string name) => Ogr.Utf8(Ogr.OGR_F_GetFieldAsString(Feature, Index(name)));

        /// <summary>The OID the table gave the row on Insert; -1 before.</summary>
        public int GetOID() => (int)Ogr.OGR_F_GetFID(Feature);

        /// <summary>
        /// Turns the shape record into the OGR geometry of the table's kind, its parts in order: the
        /// parts of a polygon table are the rings of one polygon.
        /// </summary>
        public void SetGeometry(ShapeBuffer shape)
        {
            var wkb = shape.ToWkb((int)(Ogr.OGR_L_GetGeomType(_table.Layer) & 0x7FFFFFFF) % 1000);
            if (Ogr.OGR_G_CreateFromWkb(wkb, IntPtr.Zero, out var geometry, wkb.Length) != 0)
                throw new FileGDBException("Invalid shape.");
            Ogr.OGR_F_SetGeometryDirectly(Feature, geometry);
        }
    }
}
