/*
 * Exports the selected Petrel data to ArcGIS. Invoke fetches the data adapter and the export
 * arguments from the CoreSystem services and checks them. It then writes each selected surface to
 * its own TIFF file. Only after that, and only when a database is required, does it set up a file
 * geodatabase writer and run seven stages in a fixed order. Each stage asks the shared adapter for
 * rows and passes them to the shared writer. The writer is closed whether or not the stages
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvelio.ArcGis.Data.Model.Interfaces;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.Petrel.ArcGis.Exporter.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.Utils;
using Cyvelio.Petrel.ArcGis.Exporter.ViewModels;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.IO;

namespace Cyvelio.Petrel.ArcGis.Exporter
{
    /// <summary>
    /// Stateless: the adapter, arguments and writer are passed into each stage, so any state
    /// between stages lives in those objects.
    /// </summary>
    public static class Export
    {
        #region Private Methods

        private static void ExportHorizonInterpretation2D(
            IArcGisDataAdapter arcGisDataAdapter,
            IArcGisDataWriter arcGisDataWriter)
        {
            var horizonInterpretation2DRows = arcGisDataAdapter.HorizonInterpretation2DRows();

            // `?.Any()` gives a nullable bool, so a null result and an empty one both differ from
            // true and skip the write; the writer is never called with nothing to write.
            if ((horizonInterpretation2DRows?.Any()) != true) return;

            Logging.ExportLog("writing 2D horizon interpretations to feature class: HorizonInterpretation2Ds");
            arcGisDataWriter.WriteHorizonInterpretation2DRows(horizonInterpretation2DRows);
        }

        private static void ExportHorizonInterpretation3D(
            IArcGisDataAdapter arcGisDataAdapter,
            IArcGisDataWriter arcGisDataWriter)
        {
            var horizonInterpretation3DRows = arcGisDataAdapter.HorizonInterpretation3DRows();

            // Same null-or-empty guard as the 2D stage; only non-empty results reach the writer.
            if ((horizonInterpretation3DRows?.Any()) != true) return;
            Logging.ExportLog("writing 3D horizon interpretations to feature class: HorizonInterpretation3Ds");
            arcGisDataWriter.WriteHorizonInterpretation3DRows(horizonInterpretation3DRows);
        }

        private static void ExportPointSets(IArcGisDataAdapter arcGisDataAdapter, IArcGisDataWriter arcGisDataWriter)
        {
            var pointRows = arcGisDataAdapter.PointRows();

            if ((pointRows?.Any()) != true) return;

            Logging.ExportLog("writing point sets to feature class: Points");
            arcGisDataWriter.WritePointRows(pointRows);
        }

        private static void ExportPolylineSets(
            IArcGisDataAdapter arcGisDataAdapter, 
            IArcGisDataWriter arcGisDataWriter, 
            ExportArguments exportArguments)
        {
            // The ConvertPolygonToGeopolygon flag is only forwarded to the adapter, so any polygon
            // handling happens there; this stage just writes what comes back.
            var polylineRows = arcGisDataAdapter.PolylineRows(exportArguments.ConvertPolygonToGeopolygon);

            if ((polylineRows?.Any()) != true) return;

            Logging.ExportLog("writing polyline sets to feature class: Polylines/Polygons");
            arcGisDataWriter.WritePolylineRows(polylineRows);
        }

        private static void ExportSeismicCubes(
            IArcGisDataAdapter arcGisDataAdapter,
            IArcGisDataWriter arcGisDataWriter, 
            ExportArguments exportArguments)
        {
            // Full trace is the inverse of the live-trace option. The same value goes to both the
            // adapter and WriteSeismicCubeRows, so rows and writer agree on the mode.
            var createFullTrace = !exportArguments.CreateLiveTrace;
            var seismicCubes = arcGisDataAdapter.SeismicCubeRows(
                createFullTrace, exportArguments.StartPercentage, exportArguments.EndPercentage);

            if ((seismicCubes?.Any()) != true) return;

            Logging.ExportLog("writing seismic cubes to feature class: SeismicCubes");
            arcGisDataWriter.WriteSeismicCubeRows(seismicCubes, createFullTrace);
        }

        private static void ExportSeismicLines(
            IArcGisDataAdapter arcGisDataAdapter,
            IArcGisDataWriter arcGisDataWriter, 
            ExportArguments exportArguments)
        {
            var seismicDataFolder = exportArguments.SeismicDatasetFolder;
            // The dataset folder and the navigation-only flag are forwarded unchanged; the folder
            // is not checked here.
            var seismicLines = arcGisDataAdapter.SeismicLineRows(seismicDataFolder, exportArguments.OnlyNavigation);

            if ((seismicLines?.Any()) != true) return;
            // The count in the log comes from enumerating the result again after the Any check.
            Logging.ExportLog($"writing {seismicLines.Count()} seismic lines to feature class: SeismicLines");
            arcGisDataWriter.WriteSeismicLineRows(seismicLines);
        }

        private static void ExportSurfaces(ExportArguments exportArguments)
        {
            // A null or empty raster folder turns off surface export completely, whatever the
            // database settings.
            if (string.IsNullOrEmpty(exportArguments.RasterDatasetFolder)) return;


            // One TiffFormat is reused for every surface. The progress range spans all selected
            // ids, not only the ones that turn out to be surfaces.
            using (var tiffFormat = new TiffFormat())
            using (var progress = PetrelLogger.NewProgress(0, exportArguments.ExportDataIds.Count))
            {
                var i = 0;
                foreach (var uuidStr in exportArguments.ExportDataIds)
                {
                    // Ids that don't resolve, or that resolve to something other than a
                    // RegularHeightFieldSurface, give null through `as` and are skipped below.
                    var surface =
                        Slb.Ocean.Core.DataManager.Resolve(Droid.TryParse(uuidStr)) as
                            RegularHeightFieldSurface;
                    // Progress moves before the null check, so skipped ids still advance the bar.
                    // The post-increment posts the old value, so the first id shows 0.
                    progress.ProgressStatus = i++;
                    if (surface == null) continue;

                    // The file name is the value from GetValidName with ".tiff" appended, joined
                    // to the raster folder.
                    var name = Utilities.GetValidName(surface.Name);
                    name += ".tiff";
                    var fileName = Path.Combine(exportArguments.RasterDatasetFolder, name);
                    Logging.ExportLog($"converting surface {surface.Name} to {fileName}.");

                    // Only an Ok result counts as success. Any other result is logged as a
                    // failure, and the loop goes on with the next id.
                    if (tiffFormat.ExportSurface(fileName, surface).Result ==
                        FileFormatResult.ResultType.Ok)
                    {
                        Logging.ExportLog($"finish converting surface {surface.Name} to {fileName}");
                    }
                    else
                    {
                        Logging.ExportLog($"failed converting surface {surface.Name} to {fileName}");
                    }
                }
            }
        }

        /// <summary>
        /// The order here is required. The well-head write returns an id map that the borehole
        /// write needs, and the borehole map in turn feeds well logs and well tops. If there are no
        /// well heads, nothing depending on them is written.
        /// </summary>
        private static void ExportWells(IArcGisDataAdapter arcGisDataAdapter, IArcGisDataWriter arcGisDataWriter)
        {
            // All Wells
            var wellHeadRows = arcGisDataAdapter.WellHeadRows();
            // Stays null unless well heads are written. Boreholes check for that through
            // wellHeadRows, which is non-null whenever this map was assigned.
            Dictionary<string, int> mapOfWellHeadUuidToWellHeadId = null;
            if (wellHeadRows != null)
            {
                mapOfWellHeadUuidToWellHeadId = arcGisDataWriter.WriteWellHeadRows(wellHeadRows);
                Logging.ExportLog("writing well heads to feature class: Wellheads.");
            }

            var boreholeRows = arcGisDataAdapter.BoreholeRows();
            Dictionary<string, int> mapOfBoreholeUuidToBoreholeId = null;
            // These well stages only test for null, not emptiness, so an empty non-null sequence
            // is still passed to the writer.
            if (boreholeRows != null && wellHeadRows != null)
            {
                Logging.ExportLog("writing boreholes to feature class: Boreholes.");
                mapOfBoreholeUuidToBoreholeId = arcGisDataWriter.WriteBoreholeRows(
                    boreholeRows,
                    mapOfWellHeadUuidToWellHeadId);
            }

            var wellLogRows = arcGisDataAdapter.WellLogRows();
            // A null borehole map, caused by missing well heads or boreholes, suppresses the well
            // logs and, below, the well tops.
            if (wellLogRows != null && mapOfBoreholeUuidToBoreholeId != null)
            {
                Logging.ExportLog("writing well logs to feature class: WellLogs.");
                arcGisDataWriter.WriteWellLogRows(wellLogRows, mapOfBoreholeUuidToBoreholeId);
            }

            var wellTopRows = arcGisDataAdapter.WellTopRows();
            if (wellTopRows != null && mapOfBoreholeUuidToBoreholeId != null)
            {
                Logging.ExportLog("writing well tops to feature class: WellTops.");
                arcGisDataWriter.WriteWellTopRows(wellTopRows, mapOfBoreholeUuidToBoreholeId);
            }

            // The color table does not depend on the id maps and is written even when no well
            // heads exist.
            var dictionaryColorTableRows = arcGisDataAdapter.DictionaryColorTableRows();
            if (dictionaryColorTableRows != null && dictionaryColorTableRows.Any())
            {
                Logging.ExportLog("writing dictionary color table to feature class: DictionaryColorTables.");
                arcGisDataWriter.WriteDictionaryColorTableRows(dictionaryColorTableRows);
            }
        }

        #endregion

        /// <summary>
        /// Checks run in order: adapter type, then arguments, then WKID, then selection. The first
        /// two failures go only to the core log. The last two show a message box. Any failure stops
        /// before anything is written.
        /// </summary>
        public static void Invoke()
        {
            var arcGisDataAdapter = CoreSystem.GetService<IArcGisDataAdapter>();
            // The concrete PetrelArcGisDataAdapter type is needed because ValidIds is set on it
            // later. Other IArcGisDataAdapter implementations are rejected.
            var petrelArcGisDataAdapter = arcGisDataAdapter as PetrelArcGisDataAdapter;

            if (petrelArcGisDataAdapter == null)
            {
                CoreLogger.Error("No valid data adapter.");
                return;
            }

            var exportArguments = CoreSystem.GetService<ExportArguments>();

            if (exportArguments == null)
            {
                CoreLogger.Error("No valid arguments.");
                return;
            }

            // WKID is stored as text and must parse as a plain integer: "4326" gives 4326, while
            // "EPSG:4326" fails and stops the export.
            if (!int.TryParse(exportArguments.WKID, out var wkid))
            {
                PetrelLogger.ErrorBox("Please specify an integer for WKID.");
                return;
            }

            if (exportArguments.ExportDataIds == null ||
                !exportArguments.ExportDataIds.Any())
            {
                PetrelLogger.WarnBox("Please specify data to export.");
                return;
            }


            Logging.ExportLog($"Start exporting to filegdb {exportArguments.ArcGisDatabaseName}");

            // Surfaces are written before the DatabaseRequired check, so they are exported even
            // when no database is built.
            ExportSurfaces(exportArguments);

            // Export surfaces is handled differently from the rest due to exportArguments.DatabaseRequired flag should not
            // influence on this export.
            var message = $"Surface exported to: {exportArguments.RasterDatasetFolder}.";

            // Without a database, the method ends here after the surface export.
            if (!exportArguments.DatabaseRequired) return;

            var dataWriter = new FileGdb.Writer.ArcGisDataFileGdbWriter();
            dataWriter.SetPrefix(exportArguments.FeatureClassPrefix);
            // The adapter gets the selected ids before any stage requests rows.
            petrelArcGisDataAdapter.ValidIds = exportArguments.ExportDataIds;

            // Combined storage joins the directory and name, for example dir "C:\out" with name
            // "x.gdb" gives "C:\out\x.gdb". Otherwise ArcGisDatabase is used as it stands.
            var gdbName = exportArguments.StorageOption == StorageOptions.Combined ? Path.Combine(exportArguments.ArcGisDatabaseDir, exportArguments.ArcGisDatabaseName) : exportArguments.ArcGisDatabase;

            dataWriter.DatabaseName = gdbName;
            // The parsed WKID becomes the writer's spatial reference code.
            dataWriter.Wkid = wkid;

            // The maximum of 7 matches the seven export stages below. The last stage leaves the
            // status at 6.
            // Close runs in finally, so the database is released also when a stage throws; the
            // completion log is then skipped.
            try
            {
                using (var progress = PetrelLogger.NewProgress(0, 7))
                {
                    progress.ProgressStatus = 0;
                    message = "Exporting Wells";
                    progress.SetProgressText(message);
                    ExportWells(arcGisDataAdapter, dataWriter);
                    progress.ProgressStatus = 1;

                    message = "Exporting SeismicLines";
                    progress.SetProgressText(message);
                    ExportSeismicLines(arcGisDataAdapter, dataWriter, exportArguments);
                    progress.ProgressStatus = 2;

                    message = "Exporting SeismicCubes";
                    progress.SetProgressText(message);
                    ExportSeismicCubes(arcGisDataAdapter, dataWriter, exportArguments);
                    progress.ProgressStatus = 3;

                    message = "Exporting PolylineSets";
                    progress.SetProgressText(message);
                    ExportPolylineSets(arcGisDataAdapter, dataWriter, exportArguments);
                    progress.ProgressStatus = 4;

                    message = "Exporting PointSets";
                    progress.SetProgressText(message);
                    ExportPointSets(arcGisDataAdapter, dataWriter);
                    progress.ProgressStatus = 5;

                    message = "Exporting HorizonInterpretation2D";
                    progress.SetProgressText(message);
                    ExportHorizonInterpretation2D(arcGisDataAdapter, dataWriter);
                    progress.ProgressStatus = 6;

                    message = "Exporting HorizonInterpretation3D";
                    progress.SetProgressText(message);
                    ExportHorizonInterpretation3D(arcGisDataAdapter, dataWriter);
                }
            }
            finally
            {
                dataWriter.Close();
            }

            // This logs the resolved gdbName, which in Combined mode is the full path rather than
            // the bare name logged at the start.
            Logging.ExportLog($"Complete exporting to filegdb {gdbName}");
        }
    }
}
