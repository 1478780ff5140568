// Stand-in for the Petrel host: the project, its folders, domains, templates and lattices
// (Slb.Ocean.Petrel.DomainObject). Plain classes whose data is set in code; what the plug-in reads as
// derived values is computed from that data.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Slb.Ocean.Basics;
using Slb.Ocean.Coordinates;
using Slb.Ocean.Core;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel.DomainObject.Basics;
using Slb.Ocean.Petrel.DomainObject.ColorTables;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Units;

namespace Slb.Ocean.Petrel.DomainObject.Basics
{
    public class DescriptionInfo
    {
        public string Description { get; set; }
        public string ShortDescription { get; set; }
    }

    /// <summary>What every data object has: identity, name, state, parent, notes and its last change.</summary>
    public abstract class DomainObjectBase : IIdentifiable
    {
        protected DomainObjectBase()
        {
            DataManager.Register(this);
        }

        public Droid Droid { get; } = Droid.NewDroid();
        public string Name { get; set; }
        public bool IsGood { get; set; } = true;
        public object Parent { get; internal set; }
        public string Comments { get; set; }
        public DescriptionInfo Description { get; } = new DescriptionInfo();
        public DateTimeOffset LastModified { get; set; } = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
    }

    /// <summary>A list that makes its owner the parent of every object added to it.</summary>
    public class OwnedList<T> : Collection<T> where T : DomainObjectBase
    {
        private readonly object _owner;

        public OwnedList(object owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class LastUpdateInfo
    {
        public DateTimeOffset DateTimeOffset { get; set; }
    }

    public interface ILastUpdateInfoFactory
    {
        LastUpdateInfo GetLastUpdateInfo(object domainObject);
    }

    public class PropertyBase
    {
        public PropertyBase(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }
        public Type DataType { get; }
    }

    public interface IPropertyAccess
    {
        T GetPropertyValue<T>(PropertyBase property);
    }
}

namespace Slb.Ocean.Petrel.DomainObject
{
    public class Domain
    {
        private Domain(string name, UnitMeasurement unitMeasurement)
        {
            Name = name;
            UnitMeasurement = unitMeasurement;
        }

        public string Name { get; }
        public IUnitMeasurement UnitMeasurement { get; }

        public static Domain ELEVATION_DEPTH { get; } = new Domain("Elevation depth", new UnitMeasurement("Elevation depth", "m"));
        public static Domain ELEVATION_TIME { get; } = new Domain("Elevation time", new UnitMeasurement("Elevation time", "ms"));
        public static Domain X { get; } = new Domain("X", new UnitMeasurement("X", "m"));
        public static Domain Y { get; } = new Domain("Y", new UnitMeasurement("Y", "m"));
    }

    public class Template
    {
        public Template(string name, string templateType, IUnitMeasurement unitMeasurement)
        {
            Name = name;
            TemplateType = templateType;
            UnitMeasurement = unitMeasurement;
        }

        public string Name { get; }
        public string TemplateType { get; }
        public IUnitMeasurement UnitMeasurement { get; }
        /// <summary>The colour table of a dictionary template.</summary>
        public DictionaryColorTable ColorTable { get; set; }
    }

    public interface IGeometryCorners
    {
        Index2 SizeIJ { get; }
        double WorldX(int corner);
        double WorldY(int corner);
        double AnnotInline(int corner);
        double AnnotCrossline(int corner);
    }

    /// <summary>
    /// A regular grid: node (i, j) lies at origin + i * SpacingI along RotationI + j * SpacingJ along
    /// RotationJ (radians from the x axis). Corners 0..3 are nodes (0, 0), (I-1, 0), (I-1, J-1), (0, J-1).
    /// </summary>
    public class Lattice : IGeometryCorners
    {
        public double OriginX { get; set; }
        public double OriginY { get; set; }
        public double SpacingI { get; set; } = 1;
        public double SpacingJ { get; set; } = 1;
        public double RotationI { get; set; }
        public double RotationJ { get; set; } = Math.PI / 2;
        public int SizeI { get; set; } = 1;
        public int SizeJ { get; set; } = 1;
        public int InlineStart { get; set; } = 1;
        public int InlineStep { get; set; } = 1;
        public int CrosslineStart { get; set; } = 1;
        public int CrosslineStep { get; set; } = 1;

        public IGeometryCorners Corners => this;
        public Lattice Single => this;
        public Vector2 SpacingWorld => new Vector2(SpacingI, SpacingJ);
        public Index2 SizeIJ => new Index2(SizeI, SizeJ);

        public Point3 World(double i, double j, double z) =>
            new Point3(OriginX + i * SpacingI * Math.Cos(RotationI) + j * SpacingJ * Math.Cos(RotationJ),
                OriginY + i * SpacingI * Math.Sin(RotationI) + j * SpacingJ * Math.Sin(RotationJ), z);

        private int CornerI(int corner) => corner == 1 || corner == 2 ? SizeI - 1 : 0;
        private int CornerJ(int corner) => corner >= 2 ? SizeJ - 1 : 0;
        public double WorldX(int corner) => World(CornerI(corner), CornerJ(corner), 0).X;
        public double WorldY(int corner) => World(CornerI(corner), CornerJ(corner), 0).Y;
        public double AnnotInline(int corner) => InlineStart + CornerI(corner) * InlineStep;
        public double AnnotCrossline(int corner) => CrosslineStart + CornerJ(corner) * CrosslineStep;
    }

    public class SpatialLattice
    {
        public Lattice OriginalLattice { get; } = new Lattice();
        public ICoordinateReferenceSystem OriginalCRS { get; set; }
    }

    public class Project : DomainObjectBase
    {
        public Project()
        {
            Collections = new OwnedList<Collection>(this);
            InterpretationCollections = new OwnedList<InterpretationCollection>(this);
            PointSets = new OwnedList<PointSet>(this);
            PolylineSets = new OwnedList<PolylineSet>(this);
            GeopolygonSets = new OwnedList<GeopolygonSet>(this);
            RegularHeightFieldSurfaces = new OwnedList<RegularHeightFieldSurface>(this);
            WellRoot = new WellRoot(this);
            SeismicRoot = new SeismicRoot(this);
        }

        public string FileName { get; set; } = "Project.pet";
        public ICoordinateReferenceSystem CoordinateReferenceSystem { get; set; }
        public OwnedList<Collection> Collections { get; }
        public OwnedList<InterpretationCollection> InterpretationCollections { get; }
        public OwnedList<PointSet> PointSets { get; }
        public OwnedList<PolylineSet> PolylineSets { get; }
        public OwnedList<GeopolygonSet> GeopolygonSets { get; }
        public OwnedList<RegularHeightFieldSurface> RegularHeightFieldSurfaces { get; }
        public WellRoot WellRoot { get; }
        public SeismicRoot SeismicRoot { get; }
        public ColorTableRoot ColorTableRoot { get; } = new ColorTableRoot();

        public ICoordinateReferenceSystem GetCoordinateReferenceSystem() => CoordinateReferenceSystem;
    }

    /// <summary>A folder of the input tree.</summary>
    public class Collection : DomainObjectBase
    {
        public Collection()
        {
            Collections = new OwnedList<Collection>(this);
            PointSets = new OwnedList<PointSet>(this);
            PolylineSets = new OwnedList<PolylineSet>(this);
            GeopolygonSets = new OwnedList<GeopolygonSet>(this);
            RegularHeightFieldSurfaces = new OwnedList<RegularHeightFieldSurface>(this);
            StructuredSurfaces = new OwnedList<StructuredSurface>(this);
            GeoReferencedImages = new OwnedList<GeoReferencedImage>(this);
        }

        public OwnedList<Collection> Collections { get; }
        public OwnedList<PointSet> PointSets { get; }
        public OwnedList<PolylineSet> PolylineSets { get; }
        public OwnedList<GeopolygonSet> GeopolygonSets { get; }
        public OwnedList<RegularHeightFieldSurface> RegularHeightFieldSurfaces { get; }
        public OwnedList<StructuredSurface> StructuredSurfaces { get; }
        public OwnedList<GeoReferencedImage> GeoReferencedImages { get; }

        public IEnumerable<GeopolygonSet> GetGeopolygonSets() => GeopolygonSets;

        public StructuredSurface CreateStructuredSurface(string name, Index2 size)
        {
            var surface = new StructuredSurface { Name = name, Size = size };
            StructuredSurfaces.Add(surface);
            return surface;
        }

        public GeoReferencedImage CreateGeoReferencedImage(string name)
        {
            var image = new GeoReferencedImage { Name = name };
            GeoReferencedImages.Add(image);
            return image;
        }
    }
}

namespace Slb.Ocean.Petrel.DomainObject.DataTransfer
{
    public enum SpatialUnitsPolicy
    {
        Reproject
    }

    public class SpatialContext
    {
        public SpatialContext(ICoordinateReferenceSystem crs, SpatialUnitsPolicy policy)
        {
            CoordinateReferenceSystem = crs;
            Policy = policy;
        }

        public ICoordinateReferenceSystem CoordinateReferenceSystem { get; }
        public SpatialUnitsPolicy Policy { get; }
    }
}

namespace Slb.Ocean.Petrel.DomainObject.DataTransfer.Shapes
{
    public class GeoReferencedImageSpatialAccess
    {
        private readonly DataTransfer.SpatialContext _context;

        public GeoReferencedImageSpatialAccess(DataTransfer.SpatialContext context)
        {
            _context = context;
        }

        public static void SetOriginalCoordinateReferenceSystem(GeoReferencedImage image, ICoordinateReferenceSystem crs) =>
            image.CoordinateReferenceSystem = crs;

        /// <summary>
        /// The corners are stored exactly as given, and the context passed to the constructor is
        /// not applied; Ocean's spatial access reads coordinates in that context's reference
        /// system.
        /// </summary>
        public void SetExplicitCorners(GeoReferencedImage image, IList<Point3> corners) => image.Corners = corners.ToList();
    }
}
