using System.Collections.Generic;
using Cyvelio.Petrel.ArcGis.Exporter.ViewModels;

namespace Cyvelio.Petrel.ArcGis.Exporter
{
    /// <summary>
    /// Arguments for export
    /// </summary>
    [System.Serializable]
    public class ExportArguments 
    {

        /// <summary>
        /// Skipped by binary serialization, so after a round trip this field is null and
        /// ExportDataIds returns null rather than an empty set.
        /// </summary>
        [System.NonSerialized]
        private HashSet<string> _exportDataIds;

        /// <summary>
        /// Initializes a new instance of the ExportArguments class.
        /// </summary>
        public ExportArguments()
        {
            // A new store is the default, so reusing an existing one must be chosen explicitly.
            StorageOption = StorageOptions.New;
            ConvertPolygonToGeopolygon = false;
            // By default only navigation is exported, so a caller must clear this to get more.
            OnlyNavigation = true;
            // Well live trace links are off unless a caller turns them on.
            CreateLiveTrace = false;
            // StartPercentage and EndPercentage bound the slice of the progress bar this export
            // may fill; 0 to 100 claims the whole bar, while a caller running it as one step of a
            // larger job can narrow the range.
            StartPercentage = 0;
            EndPercentage = 100;
            // New arguments start with an empty set, so ids can be added without assigning one.
            _exportDataIds = new HashSet<string>();
        }

        /// <summary>
        /// Gets or sets storage options
        /// </summary>
        public StorageOptions StorageOption { get; set; }

        /// <summary>
        /// Gets or sets the directory for the ArcGIS database
        /// </summary>
        public string ArcGisDatabaseDir { get; set; }

        /// <summary>
        /// Gets or sets the name of the ArcGIS database
        /// </summary>
        public string ArcGisDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the full path to the ArcGIS database
        /// </summary>
        public string ArcGisDatabase { get; set; }

        /// <summary>
        /// Gets or sets the prefix for feature classes
        /// </summary>
        public string FeatureClassPrefix { get; set; }

        /// <summary>
        /// Gets or sets the folder for raster datasets
        /// </summary>
        public string RasterDatasetFolder { get; set; }

        /// <summary>
        /// Gets or sets the folder for seismic lines
        /// </summary>
        public string SeismicDatasetFolder { get; set; }

        /// <summary>
        /// Gets or sets the WellKnownID of the coordinate reference system
        /// </summary>
        public string WKID { get; set; }

        /// <summary>
        /// Gets or sets ExportDataIds
        /// </summary>
        public HashSet<string> ExportDataIds
        {
            get
            {
                return this._exportDataIds;
            }

            set
            {
                // The set passed in is stored by reference, so the caller and these arguments
                // share one set and later changes on either side show up in both.
                this._exportDataIds = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to only export navigation
        /// </summary>
        public bool OnlyNavigation { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create link from well live trace to feature class
        /// </summary>
        public bool CreateLiveTrace { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether to convert all polygons to geopolygons
        /// </summary>
        public bool ConvertPolygonToGeopolygon { get; internal set; }

        /// <summary>
        /// Gets or sets a value indicating whether export requires a database
        /// </summary>
        public bool DatabaseRequired { get; internal set; }

        /// <summary>
        /// Gets or sets percentage where export that has reached so far
        /// </summary>
        public int StartPercentage { get; internal set; }

        /// <summary>
        /// Gets or sets percentage where export that will end up
        /// </summary>
        public int EndPercentage { get; internal set; }
    }
}
