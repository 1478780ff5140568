/*
 * Turns the domain objects found by Traverse into a two-level tree grouped by kind, and seeds each
 * export option from the workstep arguments when they are given, falling back per option to the
 * registered ExportArguments service or to a fresh ExportArguments. The view binds to the tree and
 * the options, and ApplyCommand calls Apply. Apply either copies the options back into the
 * arguments, or writes them and the DROIDs of the nodes from Root.GetAllChildren(true) into the
 * ExportArguments service and calls Export.Invoke. The tree is built once, in the constructor, so
 * objects added to the project afterwards appear only in a new model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Cyvelio.Petrel.ArcGis.Exporter.PetrelUi;
using Cyvelio.Petrel.ArcGis.Exporter.Utils;
using Cyvelio.Petrel.ArcGis.Exporter.Views;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;

namespace Cyvelio.Petrel.ArcGis.Exporter.ViewModels
{
    /// <summary>
    /// The exporter window's model: the tree of exportable data and the export options. Apply runs the
    /// export in Process mode and writes the options into the workstep's Args in Workflow mode.
    /// </summary>
    public class WellsExportViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction; it decides whether StorageOption is forced to Combined and where
        /// Apply writes the options.
        /// </summary>
        public enum WindowMode
        {
            Process,
            Workflow
        }

        private readonly WindowMode _mode;
        /// <summary>
        /// Null when the public constructor is used. Apply writes into it without a null check in
        /// Workflow mode, so a Workflow model needs the internal constructor with non-null args.
        /// </summary>
        private readonly ArcGisExportWorkstep.Args _args;
        private ICommand _close;
        private string _featureClassPrefix;

        /// <summary>
        /// With no args, every option comes from the ExportArguments service or its defaults.
        /// </summary>
        public WellsExportViewModel(WindowMode mode) : this(mode, null)
        {
        }

        internal WellsExportViewModel(WindowMode mode, ArcGisExportWorkstep.Args args)
        {
            _mode = mode;
            _args = args;
            Root = BuildTree();
            ApplyCommand = new DelegateCommand(p => Apply());

            // When no service is registered, a fresh instance only supplies defaults and is not
            // registered, so a later Apply in Process mode then exports nothing.
            var exportArguments = CoreSystem.GetService<ExportArguments>() ?? new ExportArguments();
            // Workflow always starts at Combined whatever the service holds, and Apply never
            // copies StorageOption into Args.
            StorageOption = mode == WindowMode.Workflow ? StorageOptions.Combined : exportArguments.StorageOption;
            // A null args, or a null value in it, falls back to the service's value, e.g. args
            // with ArcGisDatabaseDir null takes the directory last used in Process mode.
            ArcGisDatabase = args?.ArcGisDatabase ?? exportArguments.ArcGisDatabase;
            ArcGisDatabaseDir = args?.ArcGisDatabaseDir ?? exportArguments.ArcGisDatabaseDir;
            ArcGisDatabaseName = args?.ArcGisDatabaseName ?? exportArguments.ArcGisDatabaseName;
            // Assigned to the field, not the property, so a stored prefix is kept even when
            // NameValidator would refuse it.
            _featureClassPrefix = args?.FeatureClassPrefix ?? exportArguments.FeatureClassPrefix;
            RasterDatasetFolder = args?.RasterDatasetDir ?? exportArguments.RasterDatasetFolder;
            SeismicDatasetFolder = args?.SeismicDatasetDir ?? exportArguments.SeismicDatasetFolder;
            WKID = args?.WKID ?? exportArguments.WKID;
            OnlyNavigation = args?.OnlyNavigation ?? exportArguments.OnlyNavigation;
            CreateLiveTrace = args?.CreateLiveTrace ?? exportArguments.CreateLiveTrace;
            ConvertPolygonToGeopolygon = args?.ConvertPolygonToGeopolygon ?? exportArguments.ConvertPolygonToGeopolygon;
        }

        public ExportDataViewModel Root { get; }

        /// <summary>
        /// The same list object as Root.Children, not a copy: adding to one adds to the other.
        /// </summary>
        public List<ExportDataViewModel> Items => Root.Children;

        public ICommand ApplyCommand { get; }

        public ICommand Close
        {
            get => _close;
            set
            {
                _close = value;
                OnPropertyChanged("Close");
            }
        }

        /// <summary>
        /// Plain auto properties raise no change notification, so setting them from code does not
        /// refresh a bound view; only Close and FeatureClassPrefix notify.
        /// </summary>
        public StorageOptions StorageOption { get; set; }
        public string ArcGisDatabase { get; set; }
        public string ArcGisDatabaseDir { get; set; }
        public string ArcGisDatabaseName { get; set; }
        public string RasterDatasetFolder { get; set; }
        public string SeismicDatasetFolder { get; set; }
        public string WKID { get; set; }
        public bool OnlyNavigation { get; set; }
        public bool CreateLiveTrace { get; set; }
        public bool ConvertPolygonToGeopolygon { get; set; }

        /// <summary>
        /// A prefix that is not a valid feature class name is refused and the old one kept.
        /// </summary>
        public string FeatureClassPrefix
        {
            get => _featureClassPrefix;
            set
            {
                // Notifies even when the value is refused, so a bound box is told to re-read and
                // shows the kept prefix again, e.g. it goes back to "Wells" after an invalid
                // entry.
                if (NameValidator.ValidateFeatureClassName(value))
                {
                    _featureClassPrefix = value;
                }

                OnPropertyChanged("FeatureClassPrefix");
            }
        }

        /// <summary>
        /// The first matching case wins; any other kind of object gives null and BuildTree drops
        /// it.
        /// </summary>
        private static ExportDataViewModel.ItemType? TypeOf(object domainObject)
        {
            switch (domainObject)
            {
                case Borehole _: return ExportDataViewModel.ItemType.Well;
                case SeismicLine2D _: return ExportDataViewModel.ItemType.Seismic2D;
                case SeismicCube _: return ExportDataViewModel.ItemType.Seismic3D;
                case HorizonInterpretation2D _: return ExportDataViewModel.ItemType.HorizonInterpretation2D;
                case HorizonInterpretation3D _: return ExportDataViewModel.ItemType.HorizonInterpretation3D;
                case RegularHeightFieldSurface _: return ExportDataViewModel.ItemType.Surface;
                case PointSet _: return ExportDataViewModel.ItemType.PointSet;
                case PolylineSet _: return ExportDataViewModel.ItemType.PolylineSet;
                case GeopolygonSet _: return ExportDataViewModel.ItemType.GeopolygonSet;
                default: return null;
            }
        }

        /// <summary>
        /// One node a kind of data, holding one node an object of that kind.
        /// </summary>
        private static ExportDataViewModel BuildTree()
        {
            var root = new ExportDataViewModel("Data");
            // Nothing removes duplicates, so an object returned by both traversals gets two leaves
            // under its kind.
            var items = Traverse.traverse().Concat(Traverse.TraverseWells())
                .Select(item => new { item, type = TypeOf(item.domainObject) })
                .Where(typed => typed.type != null);
            // Kind nodes follow the ItemType declaration order, not discovery order, and a kind
            // with no objects gets no node; within a group, GroupBy keeps traversal order.
            foreach (var group in items.GroupBy(typed => typed.type.Value, typed => typed.item).OrderBy(group => group.Key))
            {
                // The label is the enum name, e.g. "Seismic3D".
                var node = new ExportDataViewModel(group.Key.ToString()) { Type = group.Key };
                node.Children.AddRange(group.Select(item => new ExportDataViewModel(item.name)
                {
                    Droid = item.droid, Type = group.Key, FullPath = item.path
                }));
                root.Children.Add(node);
            }

            root.Initialize();
            return root;
        }

        private void Apply()
        {
            // Workflow only records the options for the workstep and returns: nothing is exported,
            // and neither the tree selection nor StorageOption is saved.
            if (_mode == WindowMode.Workflow)
            {
                _args.ArcGisDatabase = ArcGisDatabase;
                _args.ArcGisDatabaseDir = ArcGisDatabaseDir;
                _args.ArcGisDatabaseName = ArcGisDatabaseName;
                _args.FeatureClassPrefix = FeatureClassPrefix;
                _args.RasterDatasetDir = RasterDatasetFolder;
                _args.SeismicDatasetDir = SeismicDatasetFolder;
                _args.WKID = WKID;
                _args.OnlyNavigation = OnlyNavigation;
                _args.CreateLiveTrace = CreateLiveTrace;
                _args.ConvertPolygonToGeopolygon = ConvertPolygonToGeopolygon;
                return;
            }

            // No fallback instance here, so without a registered service Apply does nothing.
            var exportArguments = CoreSystem.GetService<ExportArguments>();
            if (exportArguments == null)
            {
                return;
            }

            var selected = Root.GetAllChildren(true);
            exportArguments.StorageOption = StorageOption;
            exportArguments.ArcGisDatabase = ArcGisDatabase;
            exportArguments.ArcGisDatabaseDir = ArcGisDatabaseDir;
            exportArguments.ArcGisDatabaseName = ArcGisDatabaseName;
            exportArguments.FeatureClassPrefix = FeatureClassPrefix;
            exportArguments.RasterDatasetFolder = RasterDatasetFolder;
            exportArguments.SeismicDatasetFolder = SeismicDatasetFolder;
            exportArguments.WKID = WKID;
            exportArguments.OnlyNavigation = OnlyNavigation;
            exportArguments.CreateLiveTrace = CreateLiveTrace;
            exportArguments.ConvertPolygonToGeopolygon = ConvertPolygonToGeopolygon;
            // The set collapses repeated DROIDs, such as an object that appears under two leaves.
            exportArguments.ExportDataIds = new HashSet<string>(selected.Select(node => node.Droid));
            // True as soon as one node is not a Surface: only surfaces gives false, a well plus a
            // surface gives true, and nothing at all gives false.
            exportArguments.DatabaseRequired = selected.Any(node => node.Type != ExportDataViewModel.ItemType.Surface);
            // Reached only in Process mode with a registered service, after every field above has
            // been written.
            Export.Invoke();
        }
    }
}
