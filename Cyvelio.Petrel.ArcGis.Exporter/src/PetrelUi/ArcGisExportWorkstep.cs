/*
 * Runs an ArcGIS export as a Petrel workflow step. Its serializable Args hold the geodatabase
 * location, dataset folders, WKID and three flags. These are copied between packages, checked for
 * a non-empty directory and name, and saved or restored by key through ISerializable. On
 * invocation the step checks the plugin licence and copies the args onto the shared
 * ExportArguments service. It then fills ExportDataIds with the droid values gathered by the two
 * Traverse helpers and calls Export.Invoke. The appearance members return a fixed text and image.
 */
using Slb.Ocean.Petrel.Workflow;
using Slb.Ocean.Petrel.UI;
using System;
using System.Drawing;
using System.Linq;
using Slb.Ocean.Petrel;
using System.Runtime.Serialization;

namespace Cyvelio.Petrel.ArcGis.Exporter.PetrelUi
{
    class ArcGisExportWorkstep : Workstep<ArcGisExportWorkstep.Args>, IAppearance
    {
	    /// <summary>
	    /// Copies each Args property by hand. A property added to Args must also be added here, or
	    /// any copy of the package loses its value.
	    /// </summary>
	    protected override void CopyArgumentPackageCore(Args fromArgumentPackage, Args toArgumentPackage)
        {
	        toArgumentPackage.ArcGisDatabaseDir = fromArgumentPackage.ArcGisDatabaseDir;
            toArgumentPackage.ArcGisDatabaseName = fromArgumentPackage.ArcGisDatabaseName;
	        toArgumentPackage.ArcGisDatabase = fromArgumentPackage.ArcGisDatabase;
	        toArgumentPackage.FeatureClassPrefix = fromArgumentPackage.FeatureClassPrefix;
            toArgumentPackage.RasterDatasetDir = fromArgumentPackage.RasterDatasetDir;
            toArgumentPackage.SeismicDatasetDir = fromArgumentPackage.SeismicDatasetDir;
			toArgumentPackage.WKID = fromArgumentPackage.WKID;
			toArgumentPackage.OnlyNavigation = fromArgumentPackage.OnlyNavigation;
	        toArgumentPackage.CreateLiveTrace = fromArgumentPackage.CreateLiveTrace;
	        toArgumentPackage.ConvertPolygonToGeopolygon = fromArgumentPackage.ConvertPolygonToGeopolygon;
        }

        /// <summary>
        /// Adds errors to the base result instead of replacing it. Only the directory and name are
        /// checked, so empty dataset folders or an empty WKID still pass.
        /// </summary>
        protected override ArgumentPackageValidationResult ValidateArgumentPackageCore(Args arguments, WorkflowContext context)
        {
	        var validationResult = base.ValidateArgumentPackageCore(arguments, context);
	        if (String.IsNullOrEmpty(arguments.ArcGisDatabaseDir))
		        validationResult.Add(new ArgumentPackageValidationError("Invalid geodatabase storage."));
			if (String.IsNullOrEmpty(arguments.ArcGisDatabaseName))
                validationResult.Add(new ArgumentPackageValidationError("Invalid geodatabase name."));
	        return validationResult;
        }

        protected override void InvokeSimpleCore(Args args)
        {
            // The licence check comes first, so without a licence the step throws before the
            // shared ExportArguments service is changed.
            if (!PetrelSystem.LicensingService.HasPluginLicense(typeof (GisDataLinkPlugin)))
            {
                throw new WorkstepException("License missing");
            }
            var exportArguments = Slb.Ocean.Core.CoreSystem.GetService<ExportArguments>();
            // When no ExportArguments service is registered, the step returns quietly, with no
            // export and no error.
            if (exportArguments == null)
                return;
            exportArguments.ArcGisDatabaseDir = args.ArcGisDatabaseDir;
            exportArguments.ArcGisDatabaseName = args.ArcGisDatabaseName;
            exportArguments.ArcGisDatabase = args.ArcGisDatabase;
            exportArguments.FeatureClassPrefix = args.FeatureClassPrefix;
            // The step asks for a directory and a name, so the path is built from them.
            exportArguments.StorageOption = ViewModels.StorageOptions.Combined;
            exportArguments.DatabaseRequired = true;
            exportArguments.RasterDatasetFolder = args.RasterDatasetDir;
            exportArguments.SeismicDatasetFolder = args.SeismicDatasetDir;
			exportArguments.WKID = args.WKID;
	        exportArguments.OnlyNavigation = args.OnlyNavigation;
	        exportArguments.CreateLiveTrace = args.CreateLiveTrace;
	        exportArguments.ConvertPolygonToGeopolygon = args.ConvertPolygonToGeopolygon;
			// Both traversals feed one list of droid values.
			var boundaryIds = Cyvelio.Petrel.ArcGis.Exporter.Utils.Traverse.traverse().Select(item => item.droid).ToList();
            boundaryIds.AddRange(Cyvelio.Petrel.ArcGis.Exporter.Utils.Traverse.TraverseWells().Select(item => item.droid));
            // The HashSet drops duplicates. For example, ["a","b"] from the first traversal and
            // ["b","c"] from the second give the set {a,b,c}.
            exportArguments.ExportDataIds = new System.Collections.Generic.HashSet<string>(boundaryIds);
            // Export.Invoke takes no arguments, so every field of the shared service is set before
            // it runs.
            Export.Invoke(); 
        }

        /// <summary>
        /// Returns a constant, so every instance of this step reports the same id.
        /// </summary>
        protected override string UniqueIdCore
        {
            get { return "012e9304-05ab-460b-99e2-3321220c82ff"; }
        }

        public string Text
        {
            get { return "Export wells to ArcGIS database"; }
        }

        public Bitmap Image
        {
            get
            {
                return Resources.Resource.logo;
            }
        }

        /// <summary>
        /// Both event accessors are empty, so handlers are dropped and never called. Text and Image
        /// are constants, so they never change.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> TextChanged
        {
            add { }
            remove { }
        }

        public event EventHandler<ImageChangedEventArgs> ImageChanged
        {
            add { }
            remove { }
        }

		/// <summary>
		/// Holds the step's settings. Saving and loading go through GetObjectData and the
		/// serialization constructor.
		/// </summary>
		[Serializable]
        public class Args : DescribedArgumentsByReflection, ISerializable
        {
	        public string ArcGisDatabaseDir { get; set; }
            public string ArcGisDatabaseName { get; set; }
	        /// <summary>
	        /// Although marked IgnoreInWorkflow, this property is still copied, serialized and
	        /// passed to the export like the others.
	        /// </summary>
	        [IgnoreInWorkflow]
	        public string ArcGisDatabase { get; set; }
	        [IgnoreInWorkflow]
	        public string FeatureClassPrefix { get; set; }
            public string RasterDatasetDir { get; set; }
            public string SeismicDatasetDir { get; set; }
			public string WKID { get; set; }
            /// <summary>
            /// The three flags have internal setters, so only this assembly can set them, for
            /// example DeserializeInfo.
            /// </summary>
            public bool OnlyNavigation { get; internal set; }
	        public bool CreateLiveTrace { get; internal set; }
	        public bool ConvertPolygonToGeopolygon { get; internal set; }

	        /// <summary>
	        /// Writes each property under its own name, so null strings are stored as null.
	        /// DeserializeInfo reads the same keys back, so a key renamed here must be renamed
	        /// there too.
	        /// </summary>
	        public void GetObjectData(SerializationInfo info, StreamingContext context)
	        {
				if (info == null)
					throw new ArgumentNullException("info");

				info.AddValue("Version", 20241);
				info.AddValue("ArcGisDatabaseDir", ArcGisDatabaseDir);
		        info.AddValue("ArcGisDatabaseName", ArcGisDatabaseName);
				info.AddValue("ArcGisDatabase", ArcGisDatabase);
				info.AddValue("FeatureClassPrefix", FeatureClassPrefix);
				info.AddValue("RasterDatasetDir", RasterDatasetDir);
				info.AddValue("SeismicDatasetDir", SeismicDatasetDir);
				info.AddValue("WKID", WKID);
				info.AddValue("OnlyNavigation", OnlyNavigation);
				info.AddValue("CreateLiveTrace", CreateLiveTrace);
				info.AddValue("ConvertPolygonToGeopolygon", ConvertPolygonToGeopolygon);
	        }

	        /// <summary>
	        /// Leaves every string null and every flag false. Validation then reports both the
	        /// directory and the name as missing.
	        /// </summary>
	        public Args()
	        {

	        }

	        /// <summary>
	        /// Called by the formatter when it restores a saved package. A null info is rejected
	        /// before any property is read.
	        /// </summary>
	        public Args(SerializationInfo info, StreamingContext context)
	        {
		        if (info == null)
			        throw new ArgumentNullException("info");
		        DeserializeInfo(info);
	        }

	        /// <summary>
	        /// Reads each key with a typed getter. A stream that lacks any one of these keys makes
	        /// reading throw, and GetBoolean fails on a value that cannot convert to bool.
	        /// </summary>
	        private void DeserializeInfo(SerializationInfo info)
	        {
		        ArcGisDatabaseDir = info.GetString("ArcGisDatabaseDir");
		        ArcGisDatabaseName = info.GetString("ArcGisDatabaseName");
		        ArcGisDatabase = info.GetString("ArcGisDatabase");
		        FeatureClassPrefix = info.GetString("FeatureClassPrefix");
		        RasterDatasetDir = info.GetString("RasterDatasetDir");
		        SeismicDatasetDir = info.GetString("SeismicDatasetDir");
		        WKID = info.GetString("WKID");
		        OnlyNavigation = info.GetBoolean("OnlyNavigation");
		        CreateLiveTrace = info.GetBoolean("CreateLiveTrace");
		        ConvertPolygonToGeopolygon = info.GetBoolean("ConvertPolygonToGeopolygon");
	        }

        }
    }
}
