using Esri.FileGDB;
using System.Collections.Generic;

namespace Cyvelio.ArcGis.Export.FileGDB
{
    /// <summary>
    /// Is based on the FieldDefs array class from the Esri FileGdbApi library.
    /// This is the reason for why some methods returns a FieldDef array for example.
    /// </summary>
    public class FieldDefList
    {
        /// <summary>
        /// Fields are kept in the order they were added, and GetFieldDefs returns them in that same
        /// order.
        /// </summary>
        List<FieldDef> fieldDefs_;

        /// <summary>
        /// public FieldDefList()
        /// Initialize field defs list.
        /// </summary>
        public FieldDefList()
        {
            fieldDefs_ = new List<FieldDef>();
        }

        /// <summary>
        /// GetFieldDefs()
        /// Convert field defs list to FieldDef array.
        /// </summary>
        /// <returns>FieldDef array object.</returns>
        public FieldDef[] GetFieldDefs()
        {
            // Returns a new array each call, so the caller can change that array without changing
            // this list.
            FieldDef[] fieldDefs = new FieldDef[fieldDefs_.Count];

            for (int i = 0; i < fieldDefs_.Count; i++)
            {
                fieldDefs[i] = fieldDefs_[i];
            }

            return fieldDefs;
        }

        /// <summary>
        /// AddField(name, type, length = -1)
        /// Adds field to list.
        /// </summary>
        /// <param name="name">Field name.</param>
        /// <param name="type">FieldType field type.</param>
        /// <param name="length">Int length, default = -1.
        /// This parameter is optional, but must be set when creating string fields.
        /// </param>
        public void AddField(string name, FieldType type, int length = -1)
        {
            FieldDef fielddef = new FieldDef
            {
                Name = name,
                Type = type
            };

            // Zero or a negative length leaves Length unset. For a string field, that leaves it to
            // the library default.
            if (length > 0)
            {
                fielddef.Length = length;
            }

            fieldDefs_.Add(fielddef);
        }

        /// <summary>
        /// AddField(name, alias, type, length)
        /// Adds field to list.
        /// </summary>
        /// <param name="name">Field name.</param>
        /// <param name="alias">Field alias.</param>
        /// <param name="type">FieldType field type.</param>
        /// <param name="length">Int length, default = -1.
        /// This parameter is optional, but must be set when creating string fields.
        /// </param>
        public void AddField(string name, string alias, FieldType type, int length = -1)
        {
            FieldDef fielddef = new FieldDef
            {
                Name = name,
                Type = type,
            };

            if (length > 0)
            {
                fielddef.Length = length;
            }

            fielddef.Alias = alias;

            fieldDefs_.Add(fielddef);
        }

        /// <summary>
        /// AddShapeField(geometryType, hasZ, hasM, wkid)
        /// This method is used to define the spatial reference for a feature class.
        /// </summary>
        /// <param name="geometryType">GeometryType geometry type.</param>
        /// <param name="hasZ">bool HasZ value.</param>
        /// <param name="hasM">bool HasM value.</param>
        /// <param name="wkid">Int wkid value.</param>
        public void AddShapeField(GeometryType geometryType, bool hasZ, bool hasM, int wkid)
        {
            // The geometry field is always named "SHAPE". Call this once per list, because a
            // second call adds another field of the same name.
            FieldDef fielddef = new FieldDef
            {
                Name = "SHAPE",
                Type = FieldType.Geometry
            };

            GeometryDef geometryDef = new GeometryDef
            {
                geometryType = geometryType,
                HasZ = hasZ,
                HasM = hasM
            };

            SpatialReference spatialRef = new SpatialReference();
            // The wkid alone sets the spatial reference. No other parameter of the coordinate
            // system is given.
            spatialRef.spatialReferenceID = wkid;

            geometryDef.spatialReference = spatialRef;
            fielddef.geometryDef = geometryDef;
            fieldDefs_.Add(fielddef);
        }
    }
}
