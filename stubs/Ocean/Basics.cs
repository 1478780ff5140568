// Stand-in for the Petrel host: geometry and basic value types (Slb.Ocean.Basics, Slb.Ocean.Geometry,
// OIV.Inventor), coordinate systems through GDAL, and units (identity conversion). Plain data, no Petrel code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Slb.Ocean.Basics
{
    public struct Index2
    {
        public Index2(int i, int j)
        {
            I = i;
            J = j;
        }

        public int I { get; }
        public int J { get; }
    }

    public struct Index3
    {
        public Index3(int i, int j, int k)
        {
            I = i;
            J = j;
            K = k;
        }

        public int I { get; }
        public int J { get; }
        public int K { get; }
    }

    public class Range1<T>
    {
        public Range1(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public T Min { get; }
        public T Max { get; }
    }
}

namespace Slb.Ocean.Geometry
{
    public class Point2
    {
        public Point2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class Point3
    {
        public Point3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public class Vector2 : Point2
    {
        public Vector2(double x, double y) : base(x, y)
        {
        }
    }

    public class Box3
    {
        public Box3(double xMin, double yMin, double zMin, double xMax, double yMax, double zMax)
        {
            Min = new Point3(xMin, yMin, zMin);
            Max = new Point3(xMax, yMax, zMax);
        }

        public Point3 Min { get; }
        public Point3 Max { get; }
    }

    public interface IPolyline2 : IEnumerable<Point2>
    {
    }

    public interface IPoint3Set : IEnumerable<Point3>
    {
    }

    /// <summary>A plain list of points, as point sets and lines hand them out.</summary>
    public class Point3Set : List<Point3>, IPoint3Set
    {
        public Point3Set(IEnumerable<Point3> points) : base(points)
        {
        }
    }

    public class Polyline2 : List<Point2>, IPolyline2
    {
        public Polyline2(IEnumerable<Point2> points) : base(points)
        {
        }
    }
}

namespace OIV.Inventor
{
    public struct SbVec3f
    {
        public SbVec3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X { get; }
        public float Y { get; }
        public float Z { get; }
    }

    public class SoSFVec3f
    {
        public SbVec3f Value { get; set; }
    }

    public class SbViewVolume
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }
}

namespace Slb.Ocean.Coordinates
{
    public static class WellKnownAuthorities
    {
        public const string EPSG = "EPSG";
        public const string ESRI = "ESRI";
    }

    public class AuthorityCode
    {
        public AuthorityCode(string authority, string code)
        {
            Authority = authority;
            Code = code;
        }

        public string Authority { get; }
        public string Code { get; }

        public override string ToString() => Authority + ":" + Code;
    }

    public interface ICoordinateReferenceSystem
    {
        string WellKnownText { get; }
        AuthorityCode AuthorityCode { get; }
    }

    public interface ILateBoundCoordinateReferenceSystem : ICoordinateReferenceSystem
    {
    }

    public interface IEarlyBoundCoordinateReferenceSystem : ICoordinateReferenceSystem
    {
        ILateBoundCoordinateReferenceSystem LateBoundCoordinateReferenceSystem { get; }
    }

    /// <summary>An EPSG coordinate system; its well known text and transforms come from GDAL.</summary>
    public class CoordinateReferenceSystem : ILateBoundCoordinateReferenceSystem
    {
        private const string Lib = "libgdal.so.32";
        [DllImport(Lib)] private static extern IntPtr OSRNewSpatialReference(string wkt);
        [DllImport(Lib)] private static extern int OSRImportFromEPSG(IntPtr srs, int code);
        [DllImport(Lib)] private static extern int OSRExportToWkt(IntPtr srs, out IntPtr wkt);
        [DllImport(Lib)] private static extern void OSRSetAxisMappingStrategy(IntPtr srs, int strategy);
        [DllImport(Lib)] private static extern void OSRRelease(IntPtr srs);
        [DllImport(Lib)] private static extern IntPtr OCTNewCoordinateTransformation(IntPtr source, IntPtr target);
        [DllImport(Lib)] private static extern int OCTTransform(IntPtr ct, int count, double[] x, double[] y, double[] z);
        [DllImport(Lib)] private static extern void OCTDestroyCoordinateTransformation(IntPtr ct);
        [DllImport(Lib)] private static extern void VSIFree(IntPtr p);

        private readonly int _epsg;

        public CoordinateReferenceSystem(int epsg)
        {
            _epsg = epsg;
            var srs = Srs(epsg);
            OSRExportToWkt(srs, out var wkt);
            WellKnownText = Marshal.PtrToStringAnsi(wkt);
            VSIFree(wkt);
            OSRRelease(srs);
        }

        public string WellKnownText { get; }

        public AuthorityCode AuthorityCode => new AuthorityCode(WellKnownAuthorities.EPSG, _epsg.ToString());

        private static IntPtr Srs(int epsg)
        {
            var srs = OSRNewSpatialReference(null);
            if (OSRImportFromEPSG(srs, epsg) != 0)
                throw new ArgumentException("Unknown EPSG code " + epsg);
            OSRSetAxisMappingStrategy(srs, 0);
            return srs;
        }

        /// <summary>Longitude and latitude in WGS 84 of a point in this system.</summary>
        public Geometry.Point2 ToWgs84(double x, double y)
        {
            IntPtr source = Srs(_epsg), target = Srs(4326);
            var ct = OCTNewCoordinateTransformation(source, target);
            double[] xs = { x }, ys = { y }, zs = { 0 };
            OCTTransform(ct, 1, xs, ys, zs);
            OCTDestroyCoordinateTransformation(ct);
            OSRRelease(source);
            OSRRelease(target);
            return new Geometry.Point2(xs[0], ys[0]);
        }
    }
}

namespace Slb.Ocean.Units
{
    public interface IUnitMeasurement
    {
        string Name { get; }
    }

    public interface IUnitMeasurementWithPreferredUnits : IUnitMeasurement
    {
    }

    public class UnitMeasurement : IUnitMeasurementWithPreferredUnits
    {
        public UnitMeasurement(string name, string symbol)
        {
            Name = name;
            Symbol = symbol;
        }

        public string Name { get; }
        public string Symbol { get; }
    }

    public interface IUnit
    {
        string DisplaySymbol { get; }
    }

    public class UnitSystem
    {
        /// <summary>
        /// Returns a unit whose display symbol is the measurement's own symbol, or an empty symbol
        /// for any measurement that is not a UnitMeasurement, so no value is ever converted; in
        /// Petrel the unit system gives the unit it prefers for that measurement.
        /// </summary>
        public IUnit GetUnit(IUnitMeasurement measurement) => new Unit((measurement as UnitMeasurement)?.Symbol ?? "");

        private class Unit : IUnit
        {
            public Unit(string symbol)
            {
                DisplaySymbol = symbol;
            }

            public string DisplaySymbol { get; }
        }
    }

    public interface IUnitServiceSettings
    {
        UnitSystem CurrentUISystem { get; }
    }
}
