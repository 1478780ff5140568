// Stand-in for the Petrel host: seismic, shapes, wells and colour tables (Slb.Ocean.Petrel.DomainObject.*).
// Plain classes whose data is set in code; derived values the plug-in reads are computed from that data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Slb.Ocean.Basics;
using Slb.Ocean.Coordinates;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel.DomainObject.Basics;
using Slb.Ocean.Petrel.DomainObject.ColorTables;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Petrel.UI;

namespace Slb.Ocean.Petrel.DomainObject.Shapes
{
    public class PointSet : DomainObjectBase
    {
        public Domain Domain { get; set; } = Domain.ELEVATION_DEPTH;
        public IPoint3Set Points { get; set; } = new Point3Set(new Point3[0]);
    }

    public class Polyline : Point3Set
    {
        public Polyline(IEnumerable<Point3> points, bool isClosed) : base(points)
        {
            IsClosed = isClosed;
        }

        public bool IsClosed { get; }
    }

    public enum PolylineType
    {
        Other,
        SeismicNavigation,
        Horizon
    }

    public class PolylineSet : DomainObjectBase
    {
        public Domain Domain { get; set; } = Domain.ELEVATION_DEPTH;
        public PolylineType Type { get; set; }
        public List<Polyline> Polylines { get; } = new List<Polyline>();
        public IEnumerable<Polyline> GetPolylines() => Polylines;
    }

    public class Geopolygon
    {
        public IPolyline2 OuterBoundary { get; set; }
        public List<IPolyline2> InnerBoundaries { get; } = new List<IPolyline2>();
    }

    public class GeopolygonSet : DomainObjectBase
    {
        public Domain Domain { get; set; } = Domain.ELEVATION_DEPTH;
        public List<Geopolygon> Geopolygons { get; } = new List<Geopolygon>();
    }

    public class RegularHeightFieldSample
    {
        public RegularHeightFieldSample(int i, int j, double value)
        {
            I = i;
            J = j;
            Value = value;
        }

        public int I { get; }
        public int J { get; }
        public double Value { get; }
    }

    /// <summary>A gridded surface: Values[i, j] is the height at lattice node (i, j), NaN where there is none.</summary>
    public class RegularHeightFieldSurface : DomainObjectBase
    {
        private double[,] _values = new double[1, 1];

        public Domain Domain { get; set; } = Domain.ELEVATION_DEPTH;
        public SpatialLattice SpatialLattice { get; } = new SpatialLattice();

        public double[,] Values
        {
            get => _values;
            set
            {
                _values = value;
                SpatialLattice.OriginalLattice.SizeI = value.GetLength(0);
                SpatialLattice.OriginalLattice.SizeJ = value.GetLength(1);
            }
        }

        public IEnumerable<RegularHeightFieldSample> Samples
        {
            get
            {
                for (var j = 0; j < _values.GetLength(1); j++)
                    for (var i = 0; i < _values.GetLength(0); i++)
                        if (!double.IsNaN(_values[i, j]))
                            yield return new RegularHeightFieldSample(i, j, _values[i, j]);
            }
        }
    }

    public class StructuredSurfaceSample
    {
        public StructuredSurfaceSample(Index2 index, Point3 position)
        {
            Index = index;
            Position = position;
        }

        public Index2 Index { get; }
        public Point3 Position { get; }
    }

    public class StructuredSurface : DomainObjectBase
    {
        public Index2 Size { get; set; }
        public IList<StructuredSurfaceSample> Samples { get; set; } = new List<StructuredSurfaceSample>();
    }

    public class GeoReferencedImage : DomainObjectBase
    {
        public ICoordinateReferenceSystem CoordinateReferenceSystem { get; set; }
        public List<Point3> Corners { get; set; }
    }

    public interface IGeoReferencedImageService
    {
    }
}

namespace Slb.Ocean.Petrel.DomainObject.Seismic
{
    public class Vintage
    {
        public string Name { get; set; } = "";
    }

    public interface ITrace
    {
        int I { get; }
        int J { get; }
        int Length { get; }
        float this[int k] { get; }
    }

    internal class Trace : ITrace
    {
        private readonly float[] _samples;

        public Trace(int i, int j, float[] samples)
        {
            I = i;
            J = j;
            _samples = samples;
        }

        public int I { get; }
        public int J { get; }
        public int Length => _samples.Length;
        public float this[int k] => _samples[k];
    }

    public class SeismicRoot
    {
        internal SeismicRoot(Project project)
        {
            SeismicProject = new SeismicProject { Name = "Seismic" };
            SeismicProject.Parent = project;
        }

        public SeismicProject SeismicProject { get; }
        public static SeismicRoot Get(Project project) => project.SeismicRoot;
    }

    public class SeismicProject : DomainObjectBase
    {
        public SeismicProject()
        {
            InterpretationCollections = new OwnedList<InterpretationCollection>(this);
            SeismicCollections = new OwnedList<SeismicCollection>(this);
            SurveyCollections = new OwnedList<SurveyCollection>(this);
        }

        public OwnedList<InterpretationCollection> InterpretationCollections { get; }
        public OwnedList<SeismicCollection> SeismicCollections { get; }
        public OwnedList<SurveyCollection> SurveyCollections { get; }
    }

    public class SurveyCollection : DomainObjectBase
    {
        public SurveyCollection()
        {
            SurveyCollections = new OwnedList<SurveyCollection>(this);
            SeismicCollections = new OwnedList<SeismicCollection>(this);
            PointSets = new OwnedList<PointSet>(this);
            PolylineSets = new OwnedList<PolylineSet>(this);
        }

        public OwnedList<SurveyCollection> SurveyCollections { get; }
        public OwnedList<SeismicCollection> SeismicCollections { get; }
        public OwnedList<PointSet> PointSets { get; }
        public OwnedList<PolylineSet> PolylineSets { get; }
    }

    public class SeismicCollection : DomainObjectBase
    {
        public SeismicCollection()
        {
            SeismicCollections = new OwnedList<SeismicCollection>(this);
            SeismicCubes = new OwnedList<SeismicCube>(this);
            SeismicLine2DCollections = new OwnedList<SeismicLine2DCollection>(this);
        }

        public OwnedList<SeismicCollection> SeismicCollections { get; }
        public OwnedList<SeismicCube> SeismicCubes { get; }
        public OwnedList<SeismicLine2DCollection> SeismicLine2DCollections { get; }
    }

    /// <summary>A 2D survey: its lines, their domain, template and vintage.</summary>
    public class SeismicLine2DCollection : DomainObjectBase, IEnumerable<SeismicLine2D>
    {
        public SeismicLine2DCollection()
        {
            Lines = new OwnedList<SeismicLine2D>(this);
            SeismicLine2DCollections = new OwnedList<SeismicLine2DCollection>(this);
        }

        public OwnedList<SeismicLine2D> Lines { get; }
        public OwnedList<SeismicLine2DCollection> SeismicLine2DCollections { get; }
        public bool IsStorageGood { get; set; } = true;
        public bool HistogramSupported { get; set; }
        public Domain Domain { get; set; } = Domain.ELEVATION_TIME;
        public Template Template { get; set; } = new Template("Seismic (default)", "SeismicColor", new Units.UnitMeasurement("Amplitude", ""));
        public Vintage Vintage { get; } = new Vintage();
        public Type StorageType { get; set; } = typeof(float);

        internal IEnumerable<float> AllSamples() => Lines.SelectMany(l => l.Samples.SelectMany(t => t));

        /// <summary>The smallest and largest of the samples that are numbers.</summary>
        internal static Range1<double> RangeOf(IEnumerable<float> samples)
        {
            var values = samples.Where(v => !float.IsNaN(v)).ToList();
            return values.Count == 0 ? new Range1<double>(0, 0) : new Range1<double>(values.Min(), values.Max());
        }

        public Range1<double> ActualRange => RangeOf(AllSamples());

        public IEnumerator<SeismicLine2D> GetEnumerator() => Lines.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A line's path and the shot point of each of its vertices.</summary>
    public class LineGeometry
    {
        private readonly List<Point3> _points;
        private readonly List<double> _shotPoints;

        public LineGeometry(IEnumerable<Point3> points, IEnumerable<double> shotPoints)
        {
            _points = points.ToList();
            _shotPoints = shotPoints.ToList();
        }

        public IEnumerable<Point3> GetPolyline() => _points;
        public double GetShotPoint(int index) => _shotPoints[index];
    }

    /// <summary>A 2D line: Samples[t] holds the samples of trace t.</summary>
    public class SeismicLine2D : DomainObjectBase
    {
        public float[][] Samples { get; set; } = new float[0][];
        public LineGeometry LineGeometry { get; set; }
        public double SamplingRate { get; set; } = 4;
        public double FirstSampleAt { get; set; }

        public SeismicLine2DCollection SeismicLine2DCollection => Parent as SeismicLine2DCollection;
        public int TraceCount => Samples.Length;
        public Index2 NumSamplesJK => new Index2(Samples.Length, Samples.Length == 0 ? 0 : Samples[0].Length);
        public IEnumerable<ITrace> Traces => Samples.Select((s, t) => (ITrace)new Trace(0, t, s));
        public double GetShotPoint(int trace) => LineGeometry.GetShotPoint(trace);
    }

    /// <summary>A 3D cube: Values[i, j, k] is sample k of the trace at inline index i, crossline index j.</summary>
    public class SeismicCube : DomainObjectBase
    {
        private float[,,] _values = new float[1, 1, 1];

        public SpatialLattice SpatialLattice { get; } = new SpatialLattice();
        public Domain Domain { get; set; } = Domain.ELEVATION_TIME;
        public double SampleInterval { get; set; } = 4;
        public double FirstSampleZ { get; set; }
        public Type StorageType { get; set; } = typeof(float);
        public Vintage Vintage { get; } = new Vintage();
        public bool IsStorageGood { get; set; } = true;
        public bool HistogramSupported { get; set; }
        public string FilePath { get; set; }

        public float[,,] Values
        {
            get => _values;
            set
            {
                _values = value;
                SpatialLattice.OriginalLattice.SizeI = value.GetLength(0);
                SpatialLattice.OriginalLattice.SizeJ = value.GetLength(1);
            }
        }

        public Index3 NumSamplesIJK => new Index3(_values.GetLength(0), _values.GetLength(1), _values.GetLength(2));
        public Point3 SampleSpacingIJK => new Point3(SpatialLattice.OriginalLattice.SpacingI, SpatialLattice.OriginalLattice.SpacingJ, SampleInterval);
        public Point3 Origin => new Point3(SpatialLattice.OriginalLattice.OriginX, SpatialLattice.OriginalLattice.OriginY, FirstSampleZ);

        internal IEnumerable<float> AllSamples() => _values.Cast<float>();

        public Range1<double> ActualRange => SeismicLine2DCollection.RangeOf(AllSamples());

        public void GetTraceData(int i, int j, float[] data)
        {
            for (var k = 0; k < data.Length; k++)
                data[k] = _values[i, j, k];
        }
    }

    public class InterpretationCollection : DomainObjectBase
    {
        public InterpretationCollection()
        {
            Collections = new OwnedList<Collection>(this);
            InterpretationCollections = new OwnedList<InterpretationCollection>(this);
            PointSets = new OwnedList<PointSet>(this);
            PolylineSets = new OwnedList<PolylineSet>(this);
            RegularHeightFieldSurfaces = new OwnedList<RegularHeightFieldSurface>(this);
            HorizonInterpretations = new OwnedList<HorizonInterpretation>(this);
        }

        public OwnedList<Collection> Collections { get; }
        public OwnedList<InterpretationCollection> InterpretationCollections { get; }
        public OwnedList<PointSet> PointSets { get; }
        public OwnedList<PolylineSet> PolylineSets { get; }
        public OwnedList<RegularHeightFieldSurface> RegularHeightFieldSurfaces { get; }
        public OwnedList<HorizonInterpretation> HorizonInterpretations { get; }
    }

    public class HorizonInterpretation : DomainObjectBase
    {
        public HorizonInterpretation()
        {
            HorizonInterpretation2Ds = new OwnedList<HorizonInterpretation2D>(this);
            HorizonInterpretation3Ds = new OwnedList<HorizonInterpretation3D>(this);
        }

        public Domain Domain { get; set; } = Domain.ELEVATION_TIME;
        public OwnedList<HorizonInterpretation2D> HorizonInterpretation2Ds { get; }
        public OwnedList<HorizonInterpretation3D> HorizonInterpretation3Ds { get; }
    }

    /// <summary>Picks along 2D lines: for each line geometry, its sample points.</summary>
    public class HorizonInterpretation2D : DomainObjectBase
    {
        public List<LineGeometry> LineGeometries { get; } = new List<LineGeometry>();
        public Dictionary<LineGeometry, IPoint3Set> SamplesByLine { get; } = new Dictionary<LineGeometry, IPoint3Set>();
        public HorizonInterpretation HorizonInterpretation => Parent as HorizonInterpretation;

        public IPoint3Set GetSamplesAsPointSet(LineGeometry line) => SamplesByLine.TryGetValue(line, out var points) ? points : null;
    }

    public class HorizonInterpretation3D : DomainObjectBase
    {
        public IPoint3Set SamplesAsPointSet { get; set; }
        public HorizonInterpretation HorizonInterpretation => Parent as HorizonInterpretation;
    }
}

namespace Slb.Ocean.Petrel.DomainObject.Well
{
    public class WellRoot
    {
        internal WellRoot(Project project)
        {
            BoreholeCollection = new BoreholeCollection { Name = "Wells" };
            BoreholeCollection.Parent = project;
            MarkerCollections = new OwnedList<MarkerCollection>(project);
        }

        public BoreholeCollection BoreholeCollection { get; }
        public OwnedList<MarkerCollection> MarkerCollections { get; }
        public static WellRoot Get(Project project) => project.WellRoot;
    }

    public class BoreholePropertyType
    {
        internal BoreholePropertyType(string name, Type dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }
        public Type DataType { get; }
    }

    public static class WellKnownBoreholePropertyTypes
    {
        public static BoreholePropertyType MaxInc { get; } = new BoreholePropertyType("Max inclination", typeof(double));
        public static BoreholePropertyType SimulationExportDate { get; } = new BoreholePropertyType("Simulation export date", typeof(DateTime));
    }

    public class BoreholeProperty : PropertyBase
    {
        public BoreholeProperty(BoreholePropertyType type) : base(type.Name, type.DataType)
        {
            PropertyType = type;
        }

        public BoreholePropertyType PropertyType { get; }
    }

    public class BoreholePropertyCollection
    {
        public BoreholeProperty GetWellKnownProperty(BoreholePropertyType type) => new BoreholeProperty(type);
    }

    public class BoreholeCollection : DomainObjectBase, IEnumerable<Borehole>
    {
        public BoreholeCollection()
        {
            Boreholes = new OwnedList<Borehole>(this);
            BoreholeCollections = new OwnedList<BoreholeCollection>(this);
        }

        public OwnedList<Borehole> Boreholes { get; }
        public OwnedList<BoreholeCollection> BoreholeCollections { get; }
        public BoreholePropertyCollection BoreholePropertyCollection { get; } = new BoreholePropertyCollection();

        internal IEnumerable<Borehole> AllBoreholes() => Boreholes.Concat(BoreholeCollections.SelectMany(c => c.AllBoreholes()));

        public IEnumerator<Borehole> GetEnumerator() => Boreholes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ReferenceLevel
    {
        public string Name { get; set; } = "KB";
        public double Offset { get; set; }
    }

    public class TrajectoryPolylineRecord
    {
        public TrajectoryPolylineRecord(Point3 point, double md)
        {
            Point = point;
            MD = md;
        }

        public Point3 Point { get; }
        public double MD { get; }
    }

    public class Trajectory
    {
        public List<TrajectoryPolylineRecord> TrajectoryPolylineRecords { get; } = new List<TrajectoryPolylineRecord>();
        public int TrajectoryPolylineRecordCount => TrajectoryPolylineRecords.Count;

        /// <summary>The point at a measured depth, along the record between the nearest two records.</summary>
        internal Point3 PointAt(double md)
        {
            var r = TrajectoryPolylineRecords;
            for (var k = 1; k < r.Count; k++)
                if (md <= r[k].MD || k == r.Count - 1)
                {
                    var f = r[k].MD == r[k - 1].MD ? 0 : (md - r[k - 1].MD) / (r[k].MD - r[k - 1].MD);
                    return new Point3(r[k - 1].Point.X + f * (r[k].Point.X - r[k - 1].Point.X),
                        r[k - 1].Point.Y + f * (r[k].Point.Y - r[k - 1].Point.Y), r[k - 1].Point.Z + f * (r[k].Point.Z - r[k - 1].Point.Z));
                }
            return r.Count == 1 ? r[0].Point : null;
        }
    }

    public class UncertaintySettings
    {
        public double GroundLevel { get; set; }
        public double Radius { get; set; }
        public double StandardDeviationFactor { get; set; }
    }

    public class TimeDepthRelation : DomainObjectBase
    {
    }

    public class BoreholeLogs
    {
        public BoreholeLogs(Borehole borehole)
        {
            WellLogs = new OwnedList<WellLog>(borehole);
            DictionaryWellLogs = new OwnedList<DictionaryWellLog>(borehole);
        }

        public OwnedList<WellLog> WellLogs { get; }
        public OwnedList<DictionaryWellLog> DictionaryWellLogs { get; }
    }

    /// <summary>A borehole; a lateral names its tie-in borehole, a main borehole has none.</summary>
    public class Borehole : DomainObjectBase, IPropertyAccess
    {
        private readonly TimeDepthRelation _timeDepthRelation = new TimeDepthRelation();

        public Borehole()
        {
            Logs = new BoreholeLogs(this);
        }

        public string UWI { get; set; }
        public Point2 WellHead { get; set; } = new Point2(0, 0);
        public ReferenceLevel WorkingReferenceLevel { get; } = new ReferenceLevel();
        public Trajectory Trajectory { get; } = new Trajectory();
        public DateTime SpudDate { get; set; }
        public string Operator { get; set; }
        public double Cost { get; set; }
        public string SimulationName { get; set; }
        public DateTime SimulationExportDate { get; set; }
        public int ObservedDataSetCount { get; set; }
        public Borehole TieInBorehole { get; set; }
        public UncertaintySettings UncertaintySettings { get; } = new UncertaintySettings();
        public BoreholeLogs Logs { get; }
        public BoreholeSettings Settings { get; } = new BoreholeSettings();

        public bool IsMainBorehole => TieInBorehole == null;

        public int LateralBoreholeCount =>
            PetrelProject.PrimaryProject.WellRoot.BoreholeCollection.AllBoreholes().Count(b => b.TieInBorehole == this);

        public Range1<double> MDRange =>
            Trajectory.TrajectoryPolylineRecordCount == 0 ? new Range1<double>(0, 0)
                : new Range1<double>(Trajectory.TrajectoryPolylineRecords.Min(r => r.MD), Trajectory.TrajectoryPolylineRecords.Max(r => r.MD));

        public TimeDepthRelation GetActiveTimeDepthRelation() => _timeDepthRelation;

        public IPropertyAccess PropertyAccess => this;

        /// <summary>The largest angle from vertical, in degrees, of a trajectory segment.</summary>
        private double MaxInclination()
        {
            var r = Trajectory.TrajectoryPolylineRecords;
            var max = 0.0;
            for (var k = 1; k < r.Count; k++)
            {
                var dx = r[k].Point.X - r[k - 1].Point.X;
                var dy = r[k].Point.Y - r[k - 1].Point.Y;
                var dz = Math.Abs(r[k].Point.Z - r[k - 1].Point.Z);
                max = Math.Max(max, Math.Atan2(Math.Sqrt(dx * dx + dy * dy), dz) * 180 / Math.PI);
            }
            return max;
        }

        /// <summary>
        /// In this stub only two property types give a value, the maximum inclination computed from
        /// the trajectory and the simulation export date; any other property, including one that is
        /// not a BoreholeProperty, throws ArgumentException, whereas Petrel returns the borehole's
        /// value for the property asked for.
        /// </summary>
        public T GetPropertyValue<T>(PropertyBase property)
        {
            var type = (property as BoreholeProperty)?.PropertyType;
            object value = type == WellKnownBoreholePropertyTypes.MaxInc ? MaxInclination()
                : type == WellKnownBoreholePropertyTypes.SimulationExportDate ? (object)SimulationExportDate
                : throw new ArgumentException("No value for " + property.Name);
            return (T)value;
        }
    }

    public class MarkerSurface : DomainObjectBase
    {
    }

    /// <summary>A well top: where a surface meets a borehole, at a measured depth.</summary>
    public class Marker : DomainObjectBase
    {
        public Borehole Borehole { get; set; }
        public MarkerSurface Surface { get; set; }
        public double MD { get; set; }
        public double TWT { get; set; }
        public Point3 Point => Borehole.Trajectory.PointAt(MD);
    }

    public class MarkerCollection : DomainObjectBase
    {
        public MarkerCollection()
        {
            Markers = new OwnedList<Marker>(this);
        }

        public OwnedList<Marker> Markers { get; }
        public IEnumerable<Marker> GetMarkers(Borehole borehole) => Markers.Where(m => m.Borehole == borehole);
    }

    public class WellLogVersion
    {
        public Template Template { get; set; } = new Template("Gamma ray", "GammaRay", new Units.UnitMeasurement("Gamma ray", "gAPI"));
    }

    public class DictionaryWellLogVersion
    {
        public Template DictionaryTemplate { get; set; } = new Template("Facies", "Facies", new Units.UnitMeasurement("Dimensionless", ""));
    }

    public class WellLogSample
    {
        public WellLogSample(double md, float value)
        {
            MD = md;
            Value = value;
        }

        public double MD { get; }
        public float Value { get; }
    }

    public class DictionaryWellLogSample
    {
        public DictionaryWellLogSample(double md, int value)
        {
            MD = md;
            Value = value;
        }

        public double MD { get; }
        public int Value { get; }

        public static bool IsUndefinedValue(int value) => value == int.MaxValue;
    }

    public class WellLog : DomainObjectBase
    {
        public List<WellLogSample> Samples { get; } = new List<WellLogSample>();
        public int SampleCount => Samples.Count;
        public WellLogVersion WellLogVersion { get; } = new WellLogVersion();
        public bool IsSynthetic { get; set; }
        public bool IsWritable { get; set; } = true;
    }

    public class DictionaryWellLog : DomainObjectBase
    {
        public List<DictionaryWellLogSample> Samples { get; } = new List<DictionaryWellLogSample>();
        public int SampleCount => Samples.Count;
        public DictionaryWellLogVersion DictionaryWellLogVersion { get; } = new DictionaryWellLogVersion();
        public bool IsSynthetic { get; set; }
        public bool IsWritable { get; set; } = true;
    }
}

namespace Slb.Ocean.Petrel.DomainObject.ColorTables
{
    public enum Pattern
    {
        None,
        Dots,
        Stripes
    }

    public class DictionaryColorTableEntry
    {
        public string Name { get; set; }
        public int CodeValue { get; set; }
        public Color Color { get; set; }
        public Pattern Pattern { get; set; }
        public Color PatternColor { get; set; }
        public int Parent { get; set; } = int.MaxValue;
    }

    public class DictionaryColorTable : DomainObjectBase
    {
        public List<DictionaryColorTableEntry> Entries { get; } = new List<DictionaryColorTableEntry>();
    }

    public class DictionaryColorTableAccess
    {
        public DictionaryColorTableAccess(DictionaryColorTable table)
        {
            SharedDictionaryColorTable = table;
        }

        public DictionaryColorTable SharedDictionaryColorTable { get; }
        public int Size => SharedDictionaryColorTable.Entries.Count;
        public DictionaryColorTableEntry GetEntryAt(int index) => SharedDictionaryColorTable.Entries[index];
    }

    /// <summary>Colour tables come with the dictionary template of a log.</summary>
    public class ColorTableRoot
    {
        public static ColorTableRoot Get(Project project) => project.ColorTableRoot;

        public DictionaryColorTableAccess GetDictionaryColorTableAccess(DictionaryWellLog log)
        {
            var table = log.DictionaryWellLogVersion.DictionaryTemplate.ColorTable;
            return table == null ? null : new DictionaryColorTableAccess(table);
        }
    }
}
