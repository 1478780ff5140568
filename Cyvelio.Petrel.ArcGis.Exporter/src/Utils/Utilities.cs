/*
 * Provides static helpers for the exporter: reading typed property values, looking up Petrel
 * services for borehole settings, last-update info and color tables, building a bounding box from
 * statistics, classifying well logs, mapping CRS and domain values, and cleaning names. Several
 * helpers return null, an empty string or Droid.Empty instead of throwing when a service or object
 * is unavailable, so callers should check what they get back. The type-name constants drive the
 * dispatch in GetPropertyValueFromAccessor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using Slb.Ocean.Basics;
using Slb.Ocean.Core;
using Slb.Ocean.Coordinates;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Basics;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.DomainObject.Basics;
using Slb.Ocean.Petrel.DomainObject.ColorTables;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Petrel.Seismic;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Units;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public static class Utilities
    {
        /// <summary>
        /// These strings are compared with DataType.Name, which is the short type name such as
        /// "Int32", so each one must match that spelling exactly.
        /// </summary>
        public const string CSharpBooleanName = "Boolean";
        public const string CSharpIntegerName = "Int32";
        public const string CSharpFloatName = "Single";
        public const string CSharpDoubleName = "Double";
        public const string CSharpStringName = "String";
        public const string CSharpDateTimeName = "DateTime";
        public const string CSharpPoint3Name = "Point3";

        /// <summary>
        /// Int32.MaxValue marks a missing integer value, and IsUndefinedValue compares a value
        /// against it.
        /// </summary>
        public static int UndefinedValue
        {
            get { return Int32.MaxValue; }
        }

        public static bool IsUndefinedValue(int value)
        {
            return UndefinedValue == value;
        }

        /// <summary>
        /// Serializes the four channels as a JSON object, e.g. opaque red gives
        /// {"r":255,"g":0,"b":0,"a":255}.
        /// </summary>
        public static string GetJsonColorString(Color color)
        {
            var jObject = new
            {
                r = color.R,
                g = color.G,
                b = color.B,
                a = color.A
            };

            return JsonConvert.SerializeObject(jObject);
        }

        public static DictionaryColorTableAccess GetDictionaryColorTableAccess(DictionaryWellLog wl)
        {
            // Color tables are looked up in the primary project only, and a project with no
            // ColorTableRoot yields null.
            ColorTableRoot colorTableRoot = ColorTableRoot.Get(PetrelProject.PrimaryProject);

            if (colorTableRoot == null)
                return null;

            return colorTableRoot.GetDictionaryColorTableAccess(wl);
        }

        public static Droid GetDictionaryColorTableDroid(DictionaryWellLog wl)
        {
            DictionaryColorTableAccess colorTableDictionary = GetDictionaryColorTableAccess(wl);
            // Droid.Empty is returned both when there is no access object and when there is no
            // shared table, so callers cannot tell these two cases apart.
            if (colorTableDictionary == null)
                return Droid.Empty;

            if (colorTableDictionary.SharedDictionaryColorTable == null)
                return Droid.Empty;

            return colorTableDictionary.SharedDictionaryColorTable.Droid;
        }

        public static IBoreholeSettings GetBoreholeSettings(Borehole bh)
        {
            // The factory is requested for this particular borehole; if none is registered, null
            // is returned instead of settings.
            var boreholeSettingsFactory = CoreSystem.GetService<IBoreholeSettingsFactory>(bh);

            if (boreholeSettingsFactory == null)
                return null;

            return boreholeSettingsFactory.GetBoreholeSettings(bh);
        }

        public static LastUpdateInfo GetLastUpdateInfo(object domainObj)
        {
            if (domainObj == null)
                return null;

            // A null object or a missing factory both give null, so a null result does not show
            // which one happened.
            var lastUpdateFactory = CoreSystem.GetService<ILastUpdateInfoFactory>(domainObj);
            if (lastUpdateFactory == null)
                return null;

            return lastUpdateFactory.GetLastUpdateInfo(domainObj);
        }

        public static object GetPropertyValueFromAccessor(IPropertyAccess propertyAccessor, PropertyBase property)
        {
            if (property == null)
                return null;

            object value;
            try
            {
                // Dispatches on the type name, so an Int32 property is read as Int32 and boxed;
                // any other type gives null without calling the accessor.
                if (property.DataType.Name.Equals(CSharpBooleanName))
                {
                    value = propertyAccessor.GetPropertyValue<Boolean>(property);
                }
                else if (property.DataType.Name.Equals(CSharpIntegerName))
                {
                    value = propertyAccessor.GetPropertyValue<Int32>(property);
                }
                else if (property.DataType.Name.Equals(CSharpFloatName))
                {
                    value = propertyAccessor.GetPropertyValue<Single>(property);
                }
                else if (property.DataType.Name.Equals(CSharpDoubleName))
                {
                    value = propertyAccessor.GetPropertyValue<Double>(property);
                }
                else if (property.DataType.Name.Equals(CSharpStringName))
                {
                    value = propertyAccessor.GetPropertyValue<String>(property);
                }
                else if (property.DataType.Name.Equals(CSharpDateTimeName))
                {
                    value = propertyAccessor.GetPropertyValue<DateTime>(property);
                }
                else
                    return null;
            }
            catch (Exception)
            {
                // A failed read is logged by property name and reported as null, the same result
                // as an unsupported type or a null property.
                PetrelLogger.InfoOutputWindow("Cannot access property " + property.Name);
                return null;
            }

            return value;
        }

        public static string GetWellSymbol(Borehole borehole)
        {
            if (borehole == null)
                return String.Empty;
            // A service that is missing or of another type gives an empty string, as does a null
            // borehole or null settings.
            var factory = CoreSystem.GetService(borehole, typeof(IBoreholeSettingsFactory)) as IBoreholeSettingsFactory;
            if (factory == null)
                return String.Empty;
            var settings = factory.GetBoreholeSettings(borehole);
            if (settings == null)
                return String.Empty;
            return settings.WellSymbol.Name;
        }

        public static BoreholeCollection GetRootBoreholeCollection()
        {
            BoreholeCollection boreholeCollection = WellRoot.Get(PetrelProject.PrimaryProject).BoreholeCollection;
            // A root collection that fails IsGood is reported as null.
            if (!boreholeCollection.IsGood)
                boreholeCollection = null;

            return boreholeCollection;
        }

        public static Box3 GetBoundingBoxFromStatistics(object obj)
        {
            IEnumerable<AxisInfoItem> axes;
            try
            {
                // Failures while fetching statistics are swallowed and treated like missing
                // statistics.
                var stat = StatisticsService.GetStatistics(obj);
                if (stat == null)
                    return null;

                axes = stat.AxisInfo;
                if (axes == null)
                    return null;
            }
            catch (Exception)
            {
                return null;
            }

            double? xmin = null;
            double? ymin = null;
            double? xmax = null;
            double? ymax = null;
            double zmin = 0.0;
            double zmax = 0.0;
            // The Z extents stay at 0 when no axis matches one of these names, which gives a flat
            // box at zero.
            string[] zAxisNames = { "Z", "Depth", "Time", "Elevation time [ms]", "Elevation depth [m]" };

            foreach (var axis in axes)
            {
                // Axes with a NaN bound are skipped, so an X axis with a NaN bound leaves xmin
                // null and the method returns null.
                if (axis == null || Double.IsNaN(axis.Min) || Double.IsNaN(axis.Max))
                    continue;

                // Matching ignores case, and a later axis with the same name overwrites an earlier
                // one.
                if (axis.Name.Equals("x", StringComparison.InvariantCultureIgnoreCase))
                {
                    xmin = axis.Min;
                     xmax = axis.Max;
                }
                else if (axis.Name.Equals("y", StringComparison.InvariantCultureIgnoreCase))
                {
                    ymin = axis.Min;
                    ymax = axis.Max;
                }
                // Use a list to avoid culture issues, some times "Depth" might come as "Elevation depth [m]"
                else if (zAxisNames.Any(name => name.Equals(axis.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    zmin = axis.Min;
                    zmax = axis.Max;
                }
            }

            // X and Y are both required, and each max is set together with its min, so checking
            // the mins is enough.
            if (xmin == null)
                return null;
            if (ymin == null)
                return null;

            // For example, X 100..200, Y 50..80 and Depth -1500..-1000 give Box3(100, 50, -1500,
            // 200, 80, -1000).
            return new Box3(xmin.Value, ymin.Value, zmin, xmax.Value, ymax.Value, zmax);
        }

        public static bool IsTimeLog(object domainObject)
        {
            var log = domainObject as WellLog;
            if (log == null)
                return false;

            // Only one-way and two-way time templates count; objects that are not a WellLog return
            // false.
            return log.WellLogVersion.Template.TemplateType == PetrelProject.WellKnownTemplates.GeometricalGroup.TimeOneWay.TemplateType
                || log.WellLogVersion.Template.TemplateType == PetrelProject.WellKnownTemplates.GeometricalGroup.TimeTwoWay.TemplateType;
        }

        public static ICoordinateReferenceSystem GetESRI_CRS(ICoordinateReferenceSystem crs)
        {
            if (crs == null)
                return null;

            // An early-bound CRS is replaced by its late-bound form, and any other CRS is returned
            // unchanged.
            var earlyBoundCoordinateReferenceSystem = crs as IEarlyBoundCoordinateReferenceSystem;

            if (earlyBoundCoordinateReferenceSystem != null)
                return earlyBoundCoordinateReferenceSystem.LateBoundCoordinateReferenceSystem;

            return crs;
        }

        /// <summary>
        /// Only elevation depth and elevation time have names; every other domain maps to an empty
        /// string.
        /// </summary>
        public static string DomainToString(Domain domain)
        {
            if (domain == Domain.ELEVATION_DEPTH)
                return "Depth";

            if (domain == Domain.ELEVATION_TIME)
                return "Time";

            return "";
        }

        public static bool IsDerivedWellLog(WellLog wl)
        {
            // A log counts as derived when it is synthetic or not writable; null is never treated
            // as derived.
            return wl != null && (wl.IsSynthetic || !wl.IsWritable);
        }

        public static bool IsDerivedDictionaryWellLog(DictionaryWellLog wl)
        {
            return wl != null && (wl.IsSynthetic || !wl.IsWritable);
        }

        /// <summary>
        /// Each character that is invalid in a file name, and then each space, becomes an
        /// underscore, e.g. "Top A/B" becomes "Top_A_B".
        /// </summary>
        public static string GetValidName(string name)
        {
            char[] invalidPathChars = System.IO.Path.GetInvalidFileNameChars();

            foreach (char c in invalidPathChars) {
                name = name.Replace(c, '_');
            }

            name = name.Replace(" ", "_");

            return name;
        }
    }
}
