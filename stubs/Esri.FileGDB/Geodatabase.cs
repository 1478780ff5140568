// Stand-in for Esri's File Geodatabase API: a .gdb folder, written through GDAL's OpenFileGDB driver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Esri.FileGDB
{
    public enum FieldType { SmallInteger, Integer, Double, String, Date, OID, Geometry }

    public enum GeometryType { Point, Multipoint, Polyline, Polygon }

    public enum RowInstance { Unique, Recycle }

    public class SpatialReference
    {
        public int spatialReferenceID;
    }

    public class GeometryDef
    {
        public GeometryType geometryType;
        public bool HasZ;
        public bool HasM;
        public SpatialReference spatialReference;
    }

    public class FieldDef
    {
        public string Name;
        public string Alias;
        public FieldType Type;
        public int Length;
        public GeometryDef geometryDef;
    }

    public class FileGDBException : Exception
    {
        public FileGDBException(string message) : base(message + " " + Ogr.Utf8(Ogr.CPLGetLastErrorMsg()))
        {
        }
    }

    public class Geodatabase
    {
        private IntPtr _ds;

        private Geodatabase(IntPtr ds, string path)
        {
            if (ds == IntPtr.Zero)
                throw new FileGDBException($"Cannot open or create the geodatabase {path}.");
            _ds = ds;
        }

        public static Geodatabase Create(string path)
        {
            return new Geodatabase(Ogr.GDALCreate(Ogr.GDALGetDriverByName("OpenFileGDB"), path, 0, 0, 0, 0, null), path);
        }

        public static Geodatabase Open(string path)
        {
            return new Geodatabase(Ogr.GDALOpenEx(path, Ogr.OfVector | Ogr.OfUpdate, new[] { "OpenFileGDB", null }, null, null), path);
        }

        public void Close()
        {
            if (_ds != IntPtr.Zero)
                Ogr.GDALClose(_ds);
            _ds = IntPtr.Zero;
        }

        /// <summary>
        /// configKeyword is ignored in this stub; in Esri's API it selects the table's storage
        /// configuration.
        /// </summary>
        public Table CreateTable(string name, FieldDef[] fieldDefs, string configKeyword)
        {
            if (Ogr.GDALDatasetGetLayerByName(_ds, name) != IntPtr.Zero)
                throw new FileGDBException($"The table {name} already exists.");

            var options = new List<string>();
            var oid = fieldDefs.FirstOrDefault(f => f.Type == FieldType.OID);
            if (oid != null)
                options.Add("FID=" + oid.Name);
            var shape = fieldDefs.FirstOrDefault(f => f.Type == FieldType.Geometry);
            var srs = IntPtr.Zero;
            var geometryType = Ogr.WkbNone;
            if (shape != null)
            {
                options.Add("GEOMETRY_NAME=" + shape.Name);
                var def = shape.geometryDef;
                geometryType = new uint[] { 1, 4, 5, 6 }[(int)def.geometryType];
                geometryType = def.HasZ && def.HasM ? geometryType + 3000 : def.HasM ? geometryType + 2000 : def.HasZ ? geometryType | 0x80000000 : geometryType;
                srs = Ogr.OSRNewSpatialReference(null);
                if (Ogr.OSRImportFromEPSG(srs, def.spatialReference.spatialReferenceID) != 0)
                {
                    Ogr.OSRRelease(srs);
                    throw new FileGDBException($"Unknown spatial reference {def.spatialReference.spatialReferenceID}.");
                }
            }
            options.Add(null);

            var layer = Ogr.GDALDatasetCreateLayer(_ds, name, srs, geometryType, options.ToArray());
            if (srs != IntPtr.Zero)
                Ogr.OSRRelease(srs);
            if (layer == IntPtr.Zero)
                throw new FileGDBException($"Cannot create the table {name}.");

            // A field's Alias is never written in this stub, while Esri's API stores it as the
            // field alias.
            foreach (var def in fieldDefs.Where(f => f.Type != FieldType.OID && f.Type != FieldType.Geometry))
            {
                var ogrType = new[] { Ogr.OftInteger, Ogr.OftInteger, Ogr.OftReal, Ogr.OftString, Ogr.OftDateTime }[(int)def.Type];
                var field = Ogr.OGR_Fld_Create(def.Name, ogrType);
                if (def.Type == FieldType.SmallInteger)
                    Ogr.OGR_Fld_SetSubType(field, Ogr.OfstInt16);
                if (def.Length > 0)
                    Ogr.OGR_Fld_SetWidth(field, def.Length);
                var err = Ogr.OGR_L_CreateField(layer, field, 1);
                Ogr.OGR_Fld_Destroy(field);
                if (err != 0)
                    throw new FileGDBException($"Cannot create the field {def.Name} in {name}.");
            }

            return new Table(layer);
        }

        public Table OpenTable(string name)
        {
            var layer = Ogr.GDALDatasetGetLayerByName(_ds, name);
            if (layer == IntPtr.Zero)
                throw new FileGDBException($"The table {name} does not exist.");
            return new Table(layer);
        }
    }

    public class Table : IDisposable
    {
        internal readonly IntPtr Layer;

        internal Table(IntPtr layer)
        {
            Layer = layer;
        }

        public Row CreateRowObject()
        {
            return new Row(this, Ogr.OGR_F_Create(Ogr.OGR_L_GetLayerDefn(Layer)));
        }

        public void Insert(Row row)
        {
            if (Ogr.OGR_L_CreateFeature(Layer, row.Feature) != 0)
                throw new FileGDBException("Cannot insert the row.");
        }

        /// <summary>
        /// In this stub subfields and rowInstance are ignored and each matching row comes back as a
        /// new Row with all its fields; in Esri's API subfields limits the fields returned and
        /// Recycle reuses one row object.
        /// </summary>
        public IEnumerable<Row> Search(string subfields, string whereClause, RowInstance rowInstance)
        {
            if (Ogr.OGR_L_SetAttributeFilter(Layer, whereClause) != 0)
                throw new FileGDBException($"Invalid where clause {whereClause}.");
            var rows = new List<Row>();
            // GDAL 3.6's OpenFileGDB driver misses rows inserted since an earlier search unless the
            // filtered rows are counted first.
            Ogr.OGR_L_GetFeatureCount(Layer, 1);
            Ogr.OGR_L_ResetReading(Layer);
            for (var feature = Ogr.OGR_L_GetNextFeature(Layer); feature != IntPtr.Zero; feature = Ogr.OGR_L_GetNextFeature(Layer))
                rows.Add(new Row(this, feature));
            Ogr.OGR_L_SetAttributeFilter(Layer, null);
            return rows;
        }

        public void Dispose()
        {
        }
    }
}
