// Stand-in for the Petrel host (Slb.Ocean.Petrel): the registries the plug-in adds to (kept so they can be
// looked at), console logging, the primary project, identity unit conversion, and the statistics and
// histogram services computed from the objects' own data. A licence server always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Slb.Ocean.Basics;
using Slb.Ocean.Coordinates;
using Slb.Ocean.Core;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel.Commands;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Petrel.IO;
using Slb.Ocean.Petrel.Seismic;
using Slb.Ocean.Petrel.UI.Tools;
using Slb.Ocean.Petrel.Workflow;
using Slb.Ocean.Units;

namespace Slb.Ocean.Petrel
{
    /// <summary>Stands in for a licence server, and so always refuses.</summary>
    public class LicensingService
    {
        public bool HasPluginLicense(Type pluginType) => false;
    }

    public class ProcessDiagram
    {
        public List<Process> Processes { get; } = new List<Process>();
        /// <summary>
        /// The group argument is ignored, so every process lands in one flat list; Petrel files the
        /// process under the named group of its process diagram.
        /// </summary>
        public void Add(Process process, string group) => Processes.Add(process);
        public bool Remove(Process process) => Processes.Remove(process);
    }

    public class FileFormatRegistry
    {
        public List<FileFormat> Formats { get; } = new List<FileFormat>();
        public void Add(FileFormat format) => Formats.Add(format);
    }

    public class WorkstepFolders
    {
        public WorkstepFolder Processes { get; } = new WorkstepFolder("Processes");
    }

    public class WorkstepFolder
    {
        public WorkstepFolder(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public WorkstepFolder OceanPlugins => this.oceanPlugins ?? (this.oceanPlugins = new WorkstepFolder(Name + "/Ocean plug-ins"));
        private WorkstepFolder oceanPlugins;
        public List<Workstep> Worksteps { get; } = new List<Workstep>();
    }

    public class WorkflowEditor
    {
        public WorkstepFolders RegisteredWorksteps { get; } = new WorkstepFolders();
        public void Add(Workstep workstep, WorkstepFolder folder) => folder.Worksteps.Add(workstep);
    }

    public class CommandManager
    {
        public Dictionary<string, SimpleCommandHandler> Commands { get; } = new Dictionary<string, SimpleCommandHandler>();
        public void CreateCommand(string id, SimpleCommandHandler handler) => Commands[id] = handler;
    }

    public class PluginHelpManifest
    {
        public PluginHelpManifest(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
        public string Text { get; set; }
    }

    public class HelpService
    {
        public List<PluginHelpManifest> Manifests { get; } = new List<PluginHelpManifest>();
        public void Add(PluginHelpManifest manifest) => Manifests.Add(manifest);
    }

    public class ToolService
    {
        public List<object> ContextMenuHandlers { get; } = new List<object>();
        public void AddCommandContextMenuHandler<T>(SimpleCommandContextMenuHandler<T> handler) => ContextMenuHandlers.Add(handler);
    }

    public class ConfigurationService
    {
        public List<string> Configurations { get; } = new List<string>();
        public void AddConfiguration(string configuration) => Configurations.Add(configuration);
    }

    public class HistogramArgs
    {
        public HistogramArgs(int binCount, double min, double max)
        {
            BinCount = binCount;
            Min = min;
            Max = max;
        }

        public int BinCount { get; }
        public double Min { get; }
        public double Max { get; }
    }

    public class HistogramInfo
    {
        private readonly long[] _bins;

        public HistogramInfo(long[] bins)
        {
            _bins = bins;
        }

        public int BinCount => _bins.Length;
        public long GetBin(int i) => _bins[i];
    }

    public static class PetrelSystem
    {
        public static LicensingService LicensingService { get; } = new LicensingService();
        public static ProcessDiagram ProcessDiagram { get; } = new ProcessDiagram();
        public static FileFormatRegistry FileFormats { get; } = new FileFormatRegistry();
        public static WorkflowEditor WorkflowEditor { get; } = new WorkflowEditor();
        public static CommandManager CommandManager { get; } = new CommandManager();
        public static HelpService HelpService { get; } = new HelpService();
        public static ToolService ToolService { get; } = new ToolService();
        public static ConfigurationService ConfigurationService { get; } = new ConfigurationService();
        public static HistogramService HistogramService { get; } = new HistogramService();
    }

    public static class WellKnownProcessGroups
    {
        public static class Plugins
        {
            public const string Group = "Plug-ins";
        }
    }

    public enum ProgressType
    {
        Default,
        Cancelable
    }

    public interface IProgress : IDisposable
    {
        int ProgressStatus { get; set; }
        void SetProgressText(string text);
    }

    public class Progress : IProgress
    {
        public Progress(int min, int max)
        {
            Minimum = min;
            Maximum = max;
        }

        public int Minimum { get; }
        public int Maximum { get; }
        public int ProgressStatus { get; set; }
        public string Text { get; private set; }
        public void SetProgressText(string text) => Text = text;

        /// <summary>
        /// Disposing does nothing here and no progress bar is ever shown; in Petrel, the progress
        /// object displays its status and disposing it closes that display.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Writes to the console; its boxes too, for no one is there to close them.</summary>
    public static class PetrelLogger
    {
        public static void InfoOutputWindow(string message) => Console.WriteLine("INFO  " + message);
        public static void WarnStatus(string message) => Console.WriteLine("WARN  " + message);
        public static void WarnBox(string message) => Console.WriteLine("WARN  [box] " + message);
        public static void ErrorBox(string message) => Console.WriteLine("ERROR [box] " + message);
        public static IProgress NewProgress(int min, int max) => new Progress(min, max);
        /// <summary>
        /// The progress type and cursor are ignored, so a cancelable progress gets no cancel option
        /// and the cursor does not change, unlike in Petrel.
        /// </summary>
        public static IProgress NewProgress(int min, int max, ProgressType type, Cursor cursor) => new Progress(min, max);
    }

    public class ProjectInfo
    {
        public System.IO.FileInfo ProjectFile { get; set; }
    }

    public class TemplateCatalog
    {
        public GeometricalTemplates GeometricalGroup { get; } = new GeometricalTemplates();
    }

    public class GeometricalTemplates
    {
        public Template TimeOneWay { get; } = new Template("One-way time", "TimeOneWay", new UnitMeasurement("Time", "ms"));
        public Template TimeTwoWay { get; } = new Template("Two-way time", "TimeTwoWay", new UnitMeasurement("Time", "ms"));
    }

    public static class PetrelProject
    {
        public static Project PrimaryProject { get; set; } = new Project();

        public static TemplateCatalog WellKnownTemplates { get; } = new TemplateCatalog();

        /// <summary>The objects at the root of the input tree.</summary>
        public static IEnumerable Inputs =>
            PrimaryProject.Collections.Cast<object>().Concat(PrimaryProject.InterpretationCollections).Concat(PrimaryProject.PointSets)
                .Concat(PrimaryProject.PolylineSets).Concat(PrimaryProject.GeopolygonSets).Concat(PrimaryProject.RegularHeightFieldSurfaces);

        public static ProjectInfo GetProjectInfo(object dataSourceManager) =>
            new ProjectInfo { ProjectFile = new System.IO.FileInfo(PrimaryProject.FileName) };
    }

    public enum PrePostUnitConversions
    {
        None
    }

    /// <summary>Unit conversion between storage and display units: here they are the same.</summary>
    public static class PetrelUnitSystem
    {
        public static double ConvertToUI(Domain domain, double value) => value;
        public static double ConvertToUI(IUnitMeasurement measurement, double value) => value;
        public static float ConvertToUI(IUnitMeasurement measurement, float value) => value;
        public static Point2 ConvertToUI(Point2 point) => point;
        public static Point3 ConvertToUI(Domain domain, Point3 point) => point;
        public static IEnumerable<Point3> ConvertToUI(Domain domain, IEnumerable<Point3> points) => points.ToList();
        public static double ConvertFromUI(Domain domain, double value) => value;
        public static Point3 ConvertFromUI(Domain domain, Point3 point) => point;

        public static string GetLatitudeString(Project project, Point2 point, PrePostUnitConversions conversions) =>
            Wgs84(project, point).Y.ToString("0.000000", CultureInfo.InvariantCulture);

        public static string GetLongitudeString(Project project, Point2 point, PrePostUnitConversions conversions) =>
            Wgs84(project, point).X.ToString("0.000000", CultureInfo.InvariantCulture);

        private static Point2 Wgs84(Project project, Point2 point) =>
            ((CoordinateReferenceSystem)project.GetCoordinateReferenceSystem()).ToWgs84(point.X, point.Y);
    }

    public class AxisInfoItem
    {
        public AxisInfoItem(string name, double min, double max)
        {
            Name = name;
            Min = min;
            Max = max;
        }

        public string Name { get; }
        public double Min { get; }
        public double Max { get; }
    }

    public class Statistics
    {
        public List<KeyValuePair<string, string>> Attributes { get; } = new List<KeyValuePair<string, string>>();
        public List<AxisInfoItem> AxisInfo { get; } = new List<AxisInfoItem>();
    }

    /// <summary>Statistics computed from an object's own data.</summary>
    public static class StatisticsService
    {
        public static Statistics GetStatistics(object domainObject)
        {
            var statistics = new Statistics();
            var points = new List<Point3>();
            switch (domainObject)
            {
                case RegularHeightFieldSurface surface:
                    var samples = surface.Samples.ToList();
                    points.AddRange(samples.Select(s => surface.SpatialLattice.OriginalLattice.World(s.I, s.J, s.Value)));
                    var values = samples.Select(s => s.Value).ToList();
                    if (values.Count > 0)
                    {
                        var mean = values.Average();
                        var std = Math.Sqrt(values.Sum(v => (v - mean) * (v - mean)) / values.Count);
                        Add(statistics, "Min", values.Min());
                        Add(statistics, "Max", values.Max());
                        Add(statistics, "Mean", mean);
                        Add(statistics, "Std. dev.", std);
                    }
                    break;
                case Borehole borehole:
                    points.AddRange(borehole.Trajectory.TrajectoryPolylineRecords.Select(r => r.Point));
                    break;
                case SeismicCube cube:
                    statistics.Attributes.Add(new KeyValuePair<string, string>("File path", cube.FilePath ?? ""));
                    break;
            }

            if (points.Count > 0)
            {
                statistics.AxisInfo.Add(new AxisInfoItem("X", points.Min(p => p.X), points.Max(p => p.X)));
                statistics.AxisInfo.Add(new AxisInfoItem("Y", points.Min(p => p.Y), points.Max(p => p.Y)));
                statistics.AxisInfo.Add(new AxisInfoItem("Z", points.Min(p => p.Z), points.Max(p => p.Z)));
            }

            return statistics;
        }

        private static void Add(Statistics statistics, string key, double value) =>
            statistics.Attributes.Add(new KeyValuePair<string, string>(key, value.ToString("R", CultureInfo.InvariantCulture)));
    }
}

namespace Slb.Ocean.Petrel.Basics
{
    public class ParentSource
    {
        public object Parent { get; set; }
    }

    public interface IParentSourceFactory
    {
        ParentSource GetParentSource(object domainObject);
    }
}

namespace Slb.Ocean.Petrel.Seismic
{
    /// <summary>Histograms of the seismic objects that say they support one, from their samples.</summary>
    public class HistogramService
    {
        public bool IsHistogramSupported(object seismic) =>
            (seismic as SeismicCube)?.HistogramSupported ?? (seismic as SeismicLine2DCollection)?.HistogramSupported ?? false;

        public HistogramInfo GetHistogram(object seismic, HistogramArgs args)
        {
            var bins = new long[args.BinCount];
            var samples = seismic is SeismicCube cube ? cube.AllSamples() : ((SeismicLine2DCollection)seismic).AllSamples();
            foreach (var v in samples.Where(v => !float.IsNaN(v)))
            {
                var bin = args.Max > args.Min ? (int)((v - args.Min) / (args.Max - args.Min) * (args.BinCount - 1) + 0.5) : 0;
                bins[Math.Max(0, Math.Min(args.BinCount - 1, bin))]++;
            }

            return new HistogramInfo(bins);
        }
    }
}
