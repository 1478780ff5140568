/*
 * Reads wells, logs, well tops, colour tables, seismic lines and cubes, horizon interpretations,
 * point sets, polylines and geopolygons from the primary project and turns each into a GIS row
 * object, converting coordinates and depths to the current UI unit system. Each public method
 * finds its objects, either through PetrelWellHelper.GetAllBoreholes or by walking the project
 * tree with Traverse and filtering by type. It skips objects that are not IsGood, applies the
 * ValidIds selection and hands each survivor to a private Create or Convert method that fills one
 * row. Borehole, well head, well top, horizon, polyline and well log rows come from lazy
 * iterators, so nothing runs and ValidIds is not read until the caller enumerates. Seismic line,
 * seismic cube, point set and colour table rows are built into lists before returning, and seismic
 * lines can also write TIFF files as a side effect.
 */
using Cyvelio.ArcGis.Data.Model.Geometry;
using Cyvelio.ArcGis.Data.Model.Interfaces;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.Petrel.ArcGis.Exporter.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.Utils;
using Slb.Ocean.Basics;
using Slb.Ocean.Core;
using Slb.Ocean.Coordinates;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.DomainObject.Basics;
using Slb.Ocean.Petrel.DomainObject.ColorTables;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.DomainObject.Shapes;
using Slb.Ocean.Petrel.DomainObject.Well;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Units;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Cyvelio.Petrel.ArcGis.Exporter
{   
    /// <summary>
    /// Adapter that turns project objects into GIS table rows. Every public row method applies the
    /// same filter: an empty ValidIds exports everything, otherwise only objects whose Droid string
    /// is in the set (WellHeadRows adds the tie-ins of selected laterals).
    /// </summary>
    public class PetrelArcGisDataAdapter : IArcGisDataAdapter
    {        
        /// <summary>
        /// Checked against Droid.ToString() text, so entries must be in that exact form. Because
        /// several row methods are iterators, the set's contents at the moment enumeration starts
        /// decide the selection, not its contents when the method is called.
        /// </summary>
        public HashSet<string> ValidIds { get; set; }
        
        public PetrelArcGisDataAdapter()
        {
            // Starts empty, which the filters treat as "no selection", so a new adapter exports
            // every object until a caller fills the set.
            ValidIds = new HashSet<string>();
        }
        /// <summary>
        /// Iterator: the borehole list, the progress bar and every row are produced only while the
        /// caller enumerates. The progress object is disposed when the enumeration ends, including
        /// when the caller stops early and disposes the enumerator.
        /// </summary>
        public IEnumerable<BoreholeRow> BoreholeRows()
        {           
            
            IEnumerable<Borehole> boreholes = PetrelWellHelper.GetAllBoreholes();
            // Count() sets the progress maximum to every borehole, good or not, before the loop
            // walks the same sequence.
            using (IProgress progress = PetrelLogger.NewProgress(0, boreholes.Count()))
            {              

                int counter = 0;
                
                foreach (Borehole borehole in boreholes)
                {
                    
                    if (borehole.IsGood)
                    {
                        // The status shows how many rows have been yielded so far, because counter
                        // advances only after a row is handed out, not for each borehole visited.
                        progress.ProgressStatus = counter;                        
                        if (!ValidIds.Any() || ValidIds.Contains(borehole.Droid.ToString()))
                        {                            
                            progress.SetProgressText("Converting " + borehole.Name);
                            BoreholeRow row = CreateBoreholeRow(borehole);

                            if (row != null)
                            {
                                // Only rows that CreateBoreholeRow actually built are logged and
                                // yielded; a null result is skipped without a message.
                                Logging.ExportLog("converting borehole " + row.Name);
                                yield return row;
                                
                                // Runs only when the caller asks for the next row, since execution
                                // pauses at the yield above.
                                counter++;
                            }
                        }                       
                    }
                }                
            }
        }

        /// <summary>
        /// Takes object and casts with "as", so any non-Borehole argument gives null, which
        /// BoreholeRows then drops. Fields come from the borehole, its settings and its trajectory;
        /// depths go through the ELEVATION_DEPTH domain and XY values through the plain Point2
        /// conversion.
        /// </summary>
        private static BoreholeRow CreateBoreholeRow(object obj)
        {
            Borehole borehole = obj as Borehole;

            if (borehole == null)
            {
                return null;
            }

            // The well symbol name stored in the row comes from these settings, not from the
            // borehole itself.
            IBoreholeSettings boreholeSettings = Utilities.GetBoreholeSettings(borehole);

            // WellDatumValue keeps the raw reference level offset while MD values are converted to
            // UI units. IsMainBorehole is written as the text "true" or "false". Geometry starts
            // empty and is filled from the trajectory at the end of this method.
            BoreholeRow boreholeRow = new BoreholeRow
            {
                Name = borehole.Name,
                Droid = borehole.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(borehole),
                UWI = borehole.UWI,
                WellSymbol = boreholeSettings.WellSymbol.Name,
                WellDatumName = borehole.WorkingReferenceLevel.Name,
                WellDatumValue = borehole.WorkingReferenceLevel.Offset,
                SampleCount = borehole.Trajectory.TrajectoryPolylineRecordCount,
                MDAtFirstPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, borehole.MDRange.Min),
                MDAtLastPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, borehole.MDRange.Max),

                SpudDate = borehole.SpudDate,
                Operator = borehole.Operator,
                Cost = borehole.Cost,
                ActiveTimeDepthRelationDroid = borehole.GetActiveTimeDepthRelation().Droid.ToString(),

                SimulationName = borehole.SimulationName,
                IsMainBorehole = borehole.IsMainBorehole ? "true" : "false",
                LateralBoreholeCount = borehole.LateralBoreholeCount,
                ObservedDataSetCount = borehole.ObservedDataSetCount,                

                Comments = borehole.Comments,
                Description = borehole.Description.Description,
                LastModified = Utilities.GetLastUpdateInfo(borehole).DateTimeOffset.DateTime,

                Geometry = new List<BoreholeRow.BoreholePoint>()
            };           

            //main or lateral borehole
            if (borehole.IsMainBorehole)
            {
                // A main borehole points at itself, so every row carries a main borehole id and
                // laterals can be grouped with their main well by this value.
                boreholeRow.MainBoreholeDroid = borehole.Droid.ToString();
            }
            else
            {
                // A lateral takes the id of the borehole it ties into.
                boreholeRow.MainBoreholeDroid = borehole.TieInBorehole.Droid.ToString();
            }

            //trajectory
            IEnumerable<TrajectoryPolylineRecord> trajectoryRecords = borehole.Trajectory.TrajectoryPolylineRecords;
            // First() and Last() would throw on an empty sequence, so the TVD and TVDSS fields are
            // set only when records exist and otherwise keep their default values.
            if (trajectoryRecords != null)
            {
                if (trajectoryRecords.Count() > 0)
                {
                    // TVDSS uses the raw trajectory Z. For example a first point at Z = -1500 with
                    // a reference offset of 25 gives TVDSS from -1500 and TVD from -1500 - 25 =
                    // -1525, each then converted to UI units.
                    boreholeRow.TVDSSAtFirstPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, trajectoryRecords.First().Point.Z);
                    boreholeRow.TVDSSAtLastPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, trajectoryRecords.Last().Point.Z);
                    // TVD is taken from the well datum, so its offset is subtracted from the elevation.
                    boreholeRow.TVDAtFirstPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, trajectoryRecords.First().Point.Z - borehole.WorkingReferenceLevel.Offset);
                    boreholeRow.TVDAtLastPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, trajectoryRecords.Last().Point.Z - borehole.WorkingReferenceLevel.Offset);
                }
            }            

            //bounding box
            Box3 box3 = Utilities.GetBoundingBoxFromStatistics(borehole);

            // The box comes from the borehole statistics, not from the trajectory points. Its XY
            // corners are converted as plane points and its Z limits separately through the
            // elevation depth domain.
            Point2 min2 = new Point2(box3.Min.X, box3.Min.Y);
            Point2 max2 = new Point2(box3.Max.X, box3.Max.Y);

            Point2 uiMin2 = PetrelUnitSystem.ConvertToUI(min2);
            Point2 uiMax2 = PetrelUnitSystem.ConvertToUI(max2);

            boreholeRow.MinX = uiMin2.X;
            boreholeRow.MaxX = uiMax2.X;
            boreholeRow.MinY = uiMin2.Y;
            boreholeRow.MaxY = uiMax2.Y;

            boreholeRow.MinZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, box3.Min.Z);
            boreholeRow.MaxZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, box3.Max.Z);

            //general properties
            IPropertyAccess propertyAccess = borehole.PropertyAccess;
            // Well-known properties are looked up in the root borehole collection and then read
            // from this borehole's property accessor.
            BoreholePropertyCollection boreholePropertyCollection = Utilities.GetRootBoreholeCollection().BoreholePropertyCollection;

            BoreholeProperty maxIncProp = boreholePropertyCollection.GetWellKnownProperty(WellKnownBoreholePropertyTypes.MaxInc);
            object maxIncValue = Utilities.GetPropertyValueFromAccessor(propertyAccess, maxIncProp);
            // The unboxing cast needs the accessor to return a boxed double; any other boxed type
            // throws InvalidCastException and a null value throws NullReferenceException.
            boreholeRow.MaxInc = (double)maxIncValue;

            BoreholeProperty simulationExportProp = boreholePropertyCollection.GetWellKnownProperty(WellKnownBoreholePropertyTypes.SimulationExportDate);
            object simulationExportValue = Utilities.GetPropertyValueFromAccessor(propertyAccess, simulationExportProp);
            // Convert.ToDateTime turns a null value into DateTime.MinValue instead of throwing.
            boreholeRow.SimulationExportDate = Convert.ToDateTime(simulationExportValue);

            //geometry
            foreach (TrajectoryPolylineRecord item in borehole.Trajectory.TrajectoryPolylineRecords)
            {
                // Each trajectory record becomes one geometry point in record order; XY go through
                // the plane conversion while Z and MD both go through the elevation depth domain.
                Point3 point3 = item.Point;
                Point2 uiPoint2 = PetrelUnitSystem.ConvertToUI(new Point2(point3.X, point3.Y));

                BoreholeRow.BoreholePoint boreholepoint = new BoreholeRow.BoreholePoint
                {
                    X = uiPoint2.X,
                    Y = uiPoint2.Y,
                    Z = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, point3.Z),
                    MD = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, item.MD)
                };                

                boreholeRow.Geometry.Add(boreholepoint);
            }

            return boreholeRow;
        }

        /// <summary>
        /// Builds all rows into a list before returning, so every TIFF file has been written by the
        /// time the caller sees the first row. One TiffFormat instance serves all lines and is
        /// disposed after the last export.
        /// </summary>
        public IEnumerable<SeismicLineRow> SeismicLineRows(string dir, bool onlyNavigation)
        {
            // Walks the whole project tree and keeps the items whose domain object is a 2D seismic
            // line.
            List<Item> list = Traverse.filter(Traverse.traverse(), typeof(SeismicLine2D));

            List<SeismicLineRow> rowsList = new List<SeismicLineRow>();
            using (Exporter.TiffFormat formatter = new Exporter.TiffFormat())
            {
                using (IProgress progress = PetrelLogger.NewProgress(0, list.Count))
                {
                    int counter = 0;

                    foreach (var item in list)
                    {
                        if (item.domainObject is SeismicLine2D seismicLine2D)
                        {
                            if (seismicLine2D.IsGood)
                            {
                                // Unlike BoreholeRows, the counter advances for every good line,
                                // selected or not.
                                progress.ProgressStatus = counter++;
                                if (!ValidIds.Any() || ValidIds.Contains(seismicLine2D.Droid.ToString()))
                                {
                                    progress.SetProgressText("Converting " + seismicLine2D.Name);
                                    SeismicLineRow row = CreateSeismicLineRow(seismicLine2D, dir, onlyNavigation);
                                    if (row != null)
                                    {
                                        Logging.ExportLog("converting seismic line " + row.Name + " to feature");
                                        rowsList.Add(row);

                                        // The file name is derived from row.Name, the collection
                                        // name, in the same way CreateSeismicLineRow derives the
                                        // URL, so the written file and the row's URL point at the
                                        // same path.
                                        if (!onlyNavigation)
                                        {
                                            String fileName = Utilities.GetValidName(row.Name);
                                            fileName += ".tiff";

                                            string filePath = System.IO.Path.Combine(dir, fileName);
                                            formatter.ExportFile(filePath, seismicLine2D);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return rowsList;
        }

        //This method is split into two so the elements can be converted one by one.
        private SeismicLineRow CreateSeismicLineRow(SeismicLine2D seismicLine2D, string dir, bool onlyNavigation)
        {
            // A null line is logged and skipped; the caller drops the null row.
            if (seismicLine2D == null)
            {
                CoreLogger.Info("seismicLine2D == null!");
                return null;
            }
            CoreLogger.Info(String.Format("seismicLine2D: {0}.", ProjectGenericHelper.GetFolderInfo(seismicLine2D)));

            SeismicLineRow seismicLine2DRow = null;

            // A line without geometry cannot give a polyline or shot points, so it is reported to
            // both Trace and the core log and skipped.
            if (seismicLine2D.LineGeometry == null)
            {
                String warningMessage = "Cropped line. Skipping this line.";

                Trace.WriteLine(warningMessage);
                CoreLogger.Warn(warningMessage);

                return null;
            }

            // Storage is checked on the parent collection, and a line whose storage is not good is
            // skipped.
            if (!seismicLine2D.SeismicLine2DCollection.IsStorageGood)
            {
                CoreLogger.Warn("Storage not good. Skipping this line.");
                return null;
            }

            // The row is named after the parent collection rather than the line. SeismicZUnit is
            // first set to the template unit name and later replaced by the UI unit symbol.
            seismicLine2DRow = new SeismicLineRow
            {
                Name = seismicLine2D.SeismicLine2DCollection.Name,
                Dimension = "2",
                SchemaVersion = 4,
                NoOfInvalidTraces = 0,
                Droid = seismicLine2D.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(seismicLine2D),
                LastModified = Utilities.GetLastUpdateInfo(seismicLine2D).DateTimeOffset.DateTime,
                Comments = seismicLine2D.Comments,
                SeismicZDomain = Utilities.DomainToString(seismicLine2D.SeismicLine2DCollection.Domain),
                SeismicZUnit = seismicLine2D.SeismicLine2DCollection.Template.UnitMeasurement.Name.ToString(),
                Vintage = seismicLine2D.SeismicLine2DCollection.Vintage.Name,
                
                DataSampleFormatCode = "Float"
            };

            // With onlyNavigation the row has no URL, matching SeismicLineRows, which then writes
            // no TIFF.
            if (!onlyNavigation)
            {
                String fileName = Utilities.GetValidName(seismicLine2DRow.Name) + ".tiff";

                string filePath = System.IO.Path.Combine(dir, fileName);

                // Builds a file-scheme URI with an empty host from the local output path.
                UriBuilder uriBuilder = new UriBuilder
                {
                    Scheme = Uri.UriSchemeFile,
                    Host = "",
                    Path = filePath
                };
                seismicLine2DRow.URL = uriBuilder.ToString();
            }

            IUnitServiceSettings unitService = CoreSystem.GetService<IUnitServiceSettings>();
            IUnitMeasurementWithPreferredUnits unitMeasurementWithPreferredUnits = seismicLine2D.SeismicLine2DCollection.Domain.UnitMeasurement as IUnitMeasurementWithPreferredUnits;
            // Picks the unit the current UI system uses for the collection domain's measurement,
            // so the Z unit matches the converted sample values below.
            IUnit unit = unitService.CurrentUISystem.GetUnit(unitMeasurementWithPreferredUnits);

            seismicLine2DRow.SeismicZUnit = unit.DisplaySymbol;


            // The sampling rate is converted in the collection's domain and stored both as the
            // current and the original interval.
            double converted = PetrelUnitSystem.ConvertToUI(seismicLine2D.SeismicLine2DCollection.Domain, seismicLine2D.SamplingRate);
            seismicLine2DRow.SampleInterval = converted;
            seismicLine2DRow.OrigSampleInterval = converted;

            seismicLine2DRow.NoOfTraces = seismicLine2D.TraceCount;

            // J of NumSamplesJK is used as the number of samples per trace and also feeds the file
            // size below.
            int nrOfSamples = seismicLine2D.NumSamplesJK.J;
            seismicLine2DRow.NoOfSamplesPerTrace = nrOfSamples;

            // Shot points are rounded to two decimals. Numbering can run in either direction, so
            // min and max are chosen by comparison: first 1200 and last 1000 give SpMin 1000 and
            // SpMax 1200. The step comes from the first two traces, e.g. 1199.5 - 1200 = -0.5,
            // stored as 0.5.
            double start = Math.Round(seismicLine2D.GetShotPoint(0), 2);
            double last = Math.Round(seismicLine2D.GetShotPoint(seismicLine2D.TraceCount - 1), 2);
            double step = Math.Round((seismicLine2D.GetShotPoint(1) - start), 2);

            seismicLine2DRow.SpMin = start < last ? start : last;
            seismicLine2DRow.SpMax = last > start ? last : start;
            seismicLine2DRow.SpStep = Math.Abs(step);

            // The first sample position is converted and negated, so a first sample at 100 in UI
            // units gives a DelayRecTime of -100.
            seismicLine2DRow.DelayRecTime = -1 * PetrelUnitSystem.ConvertToUI(seismicLine2D.SeismicLine2DCollection.Domain, seismicLine2D.FirstSampleAt);

            // Multiplies traces by samples by 8 and divides by 1024 twice: 1000 traces of 2000
            // samples give 16,000,000 / 1,048,576, about 15.26 MB.
            seismicLine2DRow.Filesize_MB = (8 * seismicLine2D.TraceCount * seismicLine2D.NumSamplesJK.J) / 1024.0 / 1024.0;
                                    
            // Uses the histogram service when the collection supports it; otherwise statistics
            // come from reading every trace twice.
            if (PetrelSystem.HistogramService.IsHistogramSupported(seismicLine2D.SeismicLine2DCollection))
            {
                // Asks for 256 bins spanning the collection's actual value range.
                HistogramInfo histogram = PetrelSystem.HistogramService.GetHistogram(
                    seismicLine2D.SeismicLine2DCollection,
                    new HistogramArgs(256, seismicLine2D.SeismicLine2DCollection.ActualRange.Min, seismicLine2D.SeismicLine2DCollection.ActualRange.Max));

                // The range used for bin bounds and the stored SampleMin and SampleMax is clamped
                // for 8-bit and 16-bit storage, while OrigSampleMin and OrigSampleMax keep the
                // unclamped actual range.
                Range1<double> valueRange = GetHistogramValueRange(
                seismicLine2D.SeismicLine2DCollection.ActualRange,
                seismicLine2D.SeismicLine2DCollection.StorageType);

                double sampleAvg = 0.0;
                long nTotalSamples = 0L;

                // Bin width is the range divided by BinCount - 1. For a range of -100 to 100 with
                // 256 bins the width is 200 / 255, about 0.784.
                double binVal = (valueRange.Max - valueRange.Min) / (histogram.BinCount - 1);
                double binMidVal;
                for (int i = 0; i < histogram.BinCount; i++)
                {
                    // The midpoint of bin i is min + (i + 0.5) times the width, so bin 0 of the
                    // example range sits near -99.61. The mean is the count-weighted sum of these
                    // midpoints.
                    binMidVal = ((valueRange.Min + (i * binVal)) + (valueRange.Min + ((i + 1) * binVal))) * 0.5;
                    sampleAvg += histogram.GetBin(i) * binMidVal;
                    nTotalSamples += histogram.GetBin(i);                    
                }

                seismicLine2DRow.SampleMin = valueRange.Min;
                seismicLine2DRow.SampleMax = valueRange.Max;
                seismicLine2DRow.OrigSampleMin = seismicLine2D.SeismicLine2DCollection.ActualRange.Min;
                seismicLine2DRow.OrigSampleMax = seismicLine2D.SeismicLine2DCollection.ActualRange.Max;

                seismicLine2DRow.Histogram = ConvertToHistogram(histogram, valueRange);

                // Divides the weighted sum by the total count; with an empty histogram both are
                // zero and the result is NaN.
                sampleAvg /= nTotalSamples;

                double stddev = 0.0;
                for (int i = 0; i < histogram.BinCount; i++)
                {
                    // Uses the same midpoint formula as the first loop, written in its shorter
                    // form.
                    stddev += histogram.GetBin(i) * Math.Pow(((valueRange.Min + ((i + 0.5) * binVal)) - sampleAvg), 2);
                }
                // Divides by the total count rather than count minus one, giving the population
                // standard deviation of the binned values.
                stddev = Math.Sqrt(stddev / nTotalSamples);

                seismicLine2DRow.SampleAvg = sampleAvg;
                seismicLine2DRow.SampleStdDev = stddev;
            }
            else
            {
                // Every trace goes through ProcessTrace1stPass before any trace reaches
                // ProcessTrace2ndPass, so the second pass runs only after the first has seen the
                // whole line.
                TraceStatistics stats = new TraceStatistics();
                foreach (var trace in seismicLine2D.Traces)
                {                    
                    stats.ProcessTrace1stPass(trace);
                }

                foreach (var trace in seismicLine2D.Traces)
                {
                    stats.ProcessTrace2ndPass(trace);
                }

                // Without a histogram the clamped and original ranges are the same, since both
                // come from the trace statistics.
                seismicLine2DRow.SampleMin = stats.sampleMin;
                seismicLine2DRow.SampleMax = stats.sampleMax;
                seismicLine2DRow.OrigSampleMin = stats.sampleMin;
                seismicLine2DRow.OrigSampleMax = stats.sampleMax;

                seismicLine2DRow.SampleStdDev = stats.stdDev();
                seismicLine2DRow.SampleAvg = stats.average();
                seismicLine2DRow.SetHistogram(stats.count);
            }

            List<Point3D> line = new List<Point3D>();
            // The shot point array has NumSamplesJK.I slots and is indexed by the polyline point
            // counter, so the polyline may hold at most that many points.
            double[] shotPoints = new double[seismicLine2D.NumSamplesJK.I];

            int c = 0;
            foreach (var point in seismicLine2D.LineGeometry.GetPolyline())
            {
                // Points are taken as GetPolyline returns them, with Z fixed at 0.0 to make a flat
                // 2D track.
                line.Add(new Point3D(point.X, point.Y, 0.0));

                double shotPoint = seismicLine2D.LineGeometry.GetShotPoint(c);

                // The shot point number is a label, not a measurement, so it is kept as it is.
                shotPoints[c] = shotPoint;
                ++c;
            }

            seismicLine2DRow.Line = new Polyline3D(line);
            seismicLine2DRow.ShotPoints = shotPoints;

            return seismicLine2DRow;
        }

        /// <summary>
        /// Limits the range to what 8-bit signed or 16-bit signed storage can hold; other storage
        /// types pass through unchanged. For short storage an actual range of -40000 to 50000
        /// becomes -32768 to 32767.
        /// </summary>
        private Range1<double> GetHistogramValueRange
        (
            Range1<double> valueRange,
            Type storageType
        )
        {
            double min = valueRange.Min;
            double max = valueRange.Max;

            if (storageType == typeof(sbyte))
            {
                min = Math.Max(-128.0f, min);
                max = Math.Min(127.0f, max);
            }

            if (storageType == typeof(short))
            {
                min = Math.Max(-32768.0f, min);
                max = Math.Min(32767.0f, max);
            }

            return new Range1<double>(min, max);
        }

        /// <summary>
        /// Writes the histogram as a JSON array by string concatenation, one object per bin with
        /// bin, count, lower and upper fields and commas only between objects. InvariantCulture
        /// keeps the decimal separator a point in every locale.
        /// </summary>
        private string ConvertToHistogram(HistogramInfo histogram, Range1<double> valueRange)
        {                                               
            double min = valueRange.Min;
            double max = valueRange.Max;

            string histogramJson = "[";
            int bin_count = histogram.BinCount;            
            // Bin i covers min + i*inc to min + (i+1)*inc. With min 0, max 255 and 256 bins the
            // width is 1, so bin 0 runs from 0 to 1 and the last bin from 255 to 256.
            double inc = (max - min) / (bin_count - 1);

            long nTotalSamples = 0L;

            for (int i = 0; i < bin_count; i++)
            {
                double low = min + (i * inc);
                double upp = min + ((i + 1) * inc);

                nTotalSamples += histogram.GetBin(i);

                // Gives text such as {"bin": 0,  "count": 12, "lower": 0, "upper": 1}, with the
                // count taken straight from the service bin.
                String bin = string.Format(CultureInfo.InvariantCulture, "\"bin\": {0},  \"count\": {1}, \"lower\": {2}, \"upper\": {3}", i, histogram.GetBin(i), low, upp);
                bin = "{" + bin + "}";
                if (i < bin_count - 1)
                {
                    bin += ",";
                }
                histogramJson += bin;
            }                        

            histogramJson += "]";

            return histogramJson;
        }

        /// <summary>
        /// Builds all cube rows into a list before returning. CreateSeismicCubeRow fills the
        /// geometry and metadata, and this loop then adds the dimension, file size and histogram
        /// statistics. withNullTraces false asks for a live-trace map limited to the start to end
        /// percentage window.
        /// </summary>
        public IEnumerable<SeismicCubeRow> SeismicCubeRows(bool withNullTraces, int start, int end)
        {
            List<Item> list = Traverse.filter(Traverse.traverse(), typeof(SeismicCube));                       

            List<SeismicCubeRow> rowsList = new List<SeismicCubeRow>();

            using (IProgress progress = PetrelLogger.NewProgress(0, list.Count))
            {
                int counter = 0;
                foreach (var item in list)
                {
                    if (item.domainObject is SeismicCube cube)
                    {
                        if (cube.IsGood)
                        {
                            progress.ProgressStatus = counter++;
                            if (!ValidIds.Any() || ValidIds.Contains(cube.Droid.ToString()))
                            {

                                progress.SetProgressText("Exporting " + cube.Name);
                                Logging.ExportLog("converting siesmic cube " + cube.Name + " to feature");
                                // The Create call runs before the checks below, so a cube with bad
                                // storage is skipped without a size or histogram being computed.
                                SeismicCubeRow seismicCubeRow = CreateSeismicCubeRow(cube, withNullTraces, start, end);
                                if (seismicCubeRow != null)
                                {
                                    seismicCubeRow.Dimension = "3";
                                    // All factors are widened to long before multiplying, so a
                                    // 1000 by 1000 by 1000 float cube gives 4 * 10^9 bytes, about
                                    // 3814.7 MB, without passing the int limit.
                                    var size =
                                        Convert.ToInt64(
                                            System.Runtime.InteropServices.Marshal.SizeOf(cube.StorageType)) *
                                        Convert.ToInt64(cube.NumSamplesIJK.I) *
                                        Convert.ToInt64(cube.NumSamplesIJK.J) * Convert.ToInt64(cube.NumSamplesIJK.K);
                                    seismicCubeRow.Filesize_MB = Convert.ToDouble(size) / 1024.0 / 1024.0;

                                    // Repeats the seismic line histogram calculation inline,
                                    // filling the JSON and the mean in one loop. SampleMin and
                                    // SampleMax set by CreateSeismicCubeRow are replaced here by
                                    // the clamped values.
                                    if (PetrelSystem.HistogramService.IsHistogramSupported(cube))
                                    {
                                        HistogramInfo histogram = PetrelSystem.HistogramService.GetHistogram(
                                            cube,
                                            new HistogramArgs(256, cube.ActualRange.Min, cube.ActualRange.Max));

                                        double min = cube.ActualRange.Min;
                                        double max = cube.ActualRange.Max;

                                        // These clamps match GetHistogramValueRange for sbyte and
                                        // short storage.
                                        if (cube.StorageType == typeof(sbyte))
                                        {
                                            min = Math.Max(-128.0f, min);
                                            max = Math.Min(127.0f, max);
                                        }

                                        if (cube.StorageType == typeof(short))
                                        {
                                            min = Math.Max(-32768.0f, min);
                                            max = Math.Min(32767.0f, max);
                                        }

                                        seismicCubeRow.SampleMin = min;
                                        seismicCubeRow.SampleMax = max;
                                        seismicCubeRow.OrigSampleMin = cube.ActualRange.Min;
                                        seismicCubeRow.OrigSampleMax = cube.ActualRange.Max;


                                        string histogramJson = "[";
                                        int bin_count = histogram.BinCount;

                                        // Width is range / (bins - 1), the same layout
                                        // ConvertToHistogram uses for seismic lines.
                                        double inc = (max - min) / (bin_count - 1);

                                        double sampleAvg = 0.0;
                                        long nTotalSamples = 0L;

                                        for (int i = 0; i < bin_count; i++)
                                        {
                                            double low = min + (i * inc);
                                            double upp = min + ((i + 1) * inc);

                                            // (low + upp) * 0.5 equals min + (i + 0.5) * inc, the
                                            // midpoint used by the deviation loop below.
                                            sampleAvg += histogram.GetBin(i) * ((low + upp) * 0.5);
                                            nTotalSamples += histogram.GetBin(i);

                                            String bin = string.Format(CultureInfo.InvariantCulture, "\"bin\": {0},  \"count\": {1}, \"lower\": {2}, \"upper\": {3}", i, histogram.GetBin(i), low, upp);
                                            bin = "{" + bin + "}";
                                            if (i < bin_count - 1)
                                            {
                                                bin += ",";
                                            }
                                            histogramJson += bin;
                                        }

                                        histogramJson += "]";

                                        seismicCubeRow.Histogram = histogramJson;

                                        // An empty histogram gives zero over zero here, so the
                                        // mean and deviation become NaN.
                                        sampleAvg /= nTotalSamples;

                                        double stddev = 0.0;
                                        for (int i = 0; i < bin_count; i++)
                                        {
                                            // Population standard deviation over the bin midpoints,
                                            // divided by the total count at the end.
                                            stddev += histogram.GetBin(i) * Math.Pow((min + ((i + 0.5) * inc) - sampleAvg), 2);
                                        }

                                        stddev = Math.Sqrt(stddev / nTotalSamples);

                                        seismicCubeRow.SampleAvg = sampleAvg;
                                        seismicCubeRow.SampleStdDev = stddev;
                                    }

                                    // Cubes without histogram support are still added, keeping the
                                    // ActualRange limits from CreateSeismicCubeRow and no average
                                    // or deviation.
                                    rowsList.Add(seismicCubeRow);
                                }
                            }
                        }
                    }
                }
            }

            return rowsList;
        }

        /// <summary>
        /// Returns null for a null cube or bad storage. Otherwise it reads the original lattice
        /// corners, the CRS, the sample layout and the file path from the cube statistics, and
        /// builds the row that SeismicCubeRows completes.
        /// </summary>
        private SeismicCubeRow CreateSeismicCubeRow(SeismicCube cube, bool withNullTraces, int start, int end)
        {
            if (cube == null)
            {
                return null;
            }

            CoreLogger.Info(String.Format("cube: {0}.", ProjectGenericHelper.GetFolderInfo(cube)));

            if (!cube.IsStorageGood)
            {
                CoreLogger.Warn("Storage not good. Skipping this cube.");
                return null;
            }

            // The four corners of the original lattice are taken with Z at 0 and converted
            // together in the cube domain. The row stores them by index: 0 as origin, 1 as end of
            // first crossline, 2 as the far corner and 3 as end of first inline.
            IGeometryCorners corners = cube.SpatialLattice.OriginalLattice.Corners;

            Point3[] points3 =
            {
                new Point3(corners.WorldX(0), corners.WorldY(0), 0.0),
                new Point3(corners.WorldX(1), corners.WorldY(1), 0.0),
                new Point3(corners.WorldX(2), corners.WorldY(2), 0.0),
                new Point3(corners.WorldX(3), corners.WorldY(3), 0.0)
            };

            List<Point3> cornerPointsUI2 = PetrelUnitSystem.ConvertToUI(cube.Domain, points3).ToList();

            // The K spacing is the sample interval, and the K origin, negated, becomes the delay,
            // so an origin of 200 UI units gives -200.
            double sampleInterval = PetrelUnitSystem.ConvertToUI(cube.Domain, cube.SampleSpacingIJK.Z);
            
            double sampleDelayRecTime = -1 * PetrelUnitSystem.ConvertToUI(cube.Domain, cube.Origin.Z);

            // Uses the cube's own original CRS when Utilities.GetESRI_CRS yields one and falls
            // back to the project CRS otherwise.
            ICoordinateReferenceSystem originalCRS = Utilities.GetESRI_CRS(cube.SpatialLattice.OriginalCRS);
            if (originalCRS == null)
            {                
                CoreLogger.Warn("cube.SpatialLattice.OriginalCRS is null. Using DstCRS instead.");

                originalCRS = GetOriginalCRS();               
            }

            String wkid = "";

            String wellKnownText = originalCRS.WellKnownText;
            AuthorityCode authorityCode = originalCRS.AuthorityCode;
            // For EPSG or ESRI codes the row stores {"wkid": N}, so a code of "32631" gives
            // {"wkid": 32631}; int.Parse throws FormatException if the code is not numeric. Any
            // other authority stores the well-known text after "wkt" as it stands.
            if (authorityCode.Authority.Equals(WellKnownAuthorities.EPSG) || authorityCode.Authority.Equals(WellKnownAuthorities.ESRI))
            {
                int wellKnownId = int.Parse(authorityCode.Code);
                wkid = "{" + string.Format("\"wkid\": {0}", wellKnownId) + "}";
            }
            else
            {
                wkid = "{" + string.Format("\"wkt\": {0}", wellKnownText) + "}";
            }            
            

                                                    
            // Only sbyte, short and float storage get a format code; any other storage type leaves
            // the code empty.
            String dataSampleFormatCode = "";
            if (cube.StorageType == typeof(sbyte))
            {
                dataSampleFormatCode = "Byte";
            }
            else if (cube.StorageType == typeof(short))
            {
                dataSampleFormatCode = "Short";
            }
            else if (cube.StorageType == typeof(float))
            {
                dataSampleFormatCode = "Float";
            }

            // Inline and crossline limits come from the annotations at corners 0 and 2. Each step
            // truncates the annotation difference to int, then divides by the lattice size minus
            // one with integer division: annotations 100 and 500 over 201 inlines give 400 / 200 =
            // 2. A size of 1 along either axis makes that division throw DivideByZeroException.
            SeismicCubeRow seismicCubeRow = new SeismicCubeRow
            {
                Droid = cube.Droid.ToString(),
                SchemaVersion = 4,
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(cube),
                InlMin = (int)corners.AnnotInline(0),
                InlMax = (int)corners.AnnotInline(2),
                CrlMin = (int)corners.AnnotCrossline(0),
                CrlMax = (int)corners.AnnotCrossline(2),
                InlStep = (int)(corners.AnnotInline(1) - corners.AnnotInline(0)) / (corners.SizeIJ.I - 1),
                CrlStep = (int)(corners.AnnotCrossline(2) - corners.AnnotCrossline(0)) / (corners.SizeIJ.J - 1),
                NInl = cube.NumSamplesIJK.I,
                NCrl = cube.NumSamplesIJK.J,
                SampleInterval = sampleInterval,
                OrigSampleInterval = sampleInterval,
                NoOfSamplesPerTrace = cube.NumSamplesIJK.K,
                Name = cube.Name,
                OriginalCRS = wkid,
                SampleMin = cube.ActualRange.Min,
                SampleMax = cube.ActualRange.Max,
                OriginX = cornerPointsUI2[0].X,
                OriginY = cornerPointsUI2[0].Y,
                EndFirstCrosslineX = cornerPointsUI2[1].X,
                EndFirstCrosslineY = cornerPointsUI2[1].Y,
                InJnX = cornerPointsUI2[2].X,
                InJnY = cornerPointsUI2[2].Y,
                EndFirstInlineX = cornerPointsUI2[3].X,
                EndFirstInlineY = cornerPointsUI2[3].Y,                
                Vintage = cube.Vintage.Name,
                SeismicZDomain = Utilities.DomainToString(cube.Domain),
                DataSampleFormatCode = dataSampleFormatCode,
                DelayRecTime = sampleDelayRecTime
            };

            if (!withNullTraces)
            {
                // Reads every trace of the cube, so this is the slow part of the export for large
                // cubes.
                seismicCubeRow.LiveTracesMap = LiveTraces(cube, start, end);
            }

            IUnitServiceSettings unitService = CoreSystem.GetService<IUnitServiceSettings>();       

            // The Z unit symbol comes from the unit the current UI system uses for the cube
            // domain.
            IUnitMeasurementWithPreferredUnits unitMeasurementWithPreferredUnits = cube.Domain.UnitMeasurement as IUnitMeasurementWithPreferredUnits;            
            IUnit unit = unitService.CurrentUISystem.GetUnit(unitMeasurementWithPreferredUnits);                        
            seismicCubeRow.SeismicZUnit = unit.DisplaySymbol;

            // The footprint polygon is the four converted corners in the same order as the corner
            // fields.
            List<Point3D> geom = new List<Point3D>();
            foreach (var item in cornerPointsUI2)
            {
                geom.Add(new Point3D(item.X, item.Y, item.Z));
            }
            seismicCubeRow.Geometry = geom;

            //url

            String url = "";
            // The URL is taken from the "File path" statistics attribute; the last match wins, and
            // with no match the path stays empty.
            var stats = StatisticsService.GetStatistics(cube);
            var attributes = stats.Attributes;
            foreach (var stat in attributes)
            {
                if (stat.Key == "File path")
                {
                    url = stat.Value;
                }
            }
            UriBuilder uriBuilder = new UriBuilder
            {
                Scheme = Uri.UriSchemeFile,
                Host = "",
                Path = url
            };
            seismicCubeRow.URL = uriBuilder.ToString();

            // LocalDateTime turns the offset into the machine's local time, while the other row
            // types take DateTimeOffset.DateTime.
            seismicCubeRow.LastModified = Utilities.GetLastUpdateInfo(cube).DateTimeOffset.LocalDateTime;

            return seismicCubeRow;
        }
        /// <summary>
        /// Returns one byte per trace, 1 for live and 0 for dead. start and end are percentages of
        /// the sample count, truncated by integer division: 1000 samples with 10 and 90 check
        /// samples 100 to 899, and 250 samples with start 33 give 8250 / 100 = 82.
        /// </summary>
        private static byte[] LiveTraces(SeismicCube cube, int start, int end)
        {
            int numInlines = cube.NumSamplesIJK.I;
            int numCrosslines = cube.NumSamplesIJK.J;
            int numSamples = cube.NumSamplesIJK.K;
            byte[] liveTraces = new byte[numInlines * numCrosslines];
            int startSample = numSamples * start / 100;
            int endSample = numSamples * end / 100;            
            for (int i = 0; i < numInlines; ++i)
            {
                for (int j = 0; j < numCrosslines; ++j)
                {
                    // Inline varies fastest, so the trace at inline i and crossline j sits at j *
                    // numInlines + i; with 3 inlines, inline 2 of crossline 1 lands at index 5.
                    int index = j * numInlines + i;
                    float[] data = new float[numSamples];
                    cube.GetTraceData(i, j, data);
                    // A trace counts as dead when every sample in the window has the same value.
                    // An empty window, where start equals end, has no distinct values and is
                    // marked live.
                    bool isDead = Slice(data, startSample, endSample).Distinct().Count() == 1;
                    liveTraces[index] = !isDead ? (byte)1 : (byte)0;
                }
            }
            return liveTraces;
        }
        /// <summary>
        /// Copies source from start up to, not including, end. A negative end counts back from the
        /// array end: length 10 with end -1 copies up to index 9. A negative start is not adjusted.
        /// </summary>
        public static float[] Slice(float[] source, int start, int end)
        {
            if (end < 0)
            {
                end = source.Length + end;
            }
            int len = end - start;
            float[] res = new float[len];
            for (int i = 0; i < len; i++)
            {
                res[i] = source[i + start];
            }
            return res;
        }                

        public IEnumerable<WellHeadRow> WellHeadRows()
        {
            // Filtering happens before Count() so the progress maximum matches the ids being
            // exported. The query runs again for the foreach. A selected lateral's row joins the
            // wellhead of its tie-in, so that wellhead is selected too.
            var tieInIds = new HashSet<string>(PetrelWellHelper.GetAllBoreholes()
                .Where(item => !item.IsMainBorehole && ValidIds.Contains(item.Droid.ToString()))
                .Select(item => item.TieInBorehole.Droid.ToString()));
            // With no selection tieInIds is empty and every borehole passes. With a selection, a
            // borehole passes if it is selected itself or is the tie-in of a selected lateral.
            IEnumerable<Borehole> boreholes = PetrelWellHelper.GetAllBoreholes().Where(item => !ValidIds.Any() || ValidIds.Contains(item.Droid.ToString()) || tieInIds.Contains(item.Droid.ToString()));
            using (IProgress progress = PetrelLogger.NewProgress(0, boreholes.Count()))
            {                

                int counter = 0;
                foreach (Borehole borehole in boreholes)
                {
                    // The IsGood check comes after Count(), so bad boreholes are counted in the
                    // progress maximum but not advanced past.
                    if (borehole.IsGood)
                    {
                        progress.ProgressStatus = counter++;
                        progress.SetProgressText("Converting " + borehole.Name);

                        WellHeadRow row = CreateWellHeadRow(borehole);

                        if (row != null)
                        {
                            Logging.ExportLog("converting well head " + row.Name + " to feature");
                            yield return row;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one well head row per borehole. Position, surface height and geographic strings
        /// come from the well head, and the CRS text is the project CRS authority code.
        /// </summary>
        private WellHeadRow CreateWellHeadRow(Borehole borehole)
        {
            if (borehole == null)
            {
                return null;
            }

            CoreLogger.Info(string.Format("borehole: {0}.", ProjectGenericHelper.GetFolderInfo(borehole)));                       

            // The well head is converted as a plain XY point into UI units.
            Point2 point = PetrelUnitSystem.ConvertToUI(borehole.WellHead);

            // SurfaceZ is the negated reference offset, so an offset of 30 gives -30 before
            // conversion. Latitude and longitude are computed from the unconverted well head with
            // no extra unit conversion.
            WellHeadRow row = new WellHeadRow
            {
                Name = borehole.Name,
                Droid = borehole.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(borehole),
                OriginalCrs = GetOriginalCRS().AuthorityCode.ToString(),
                SurfaceX = point.X,
                SurfaceY = point.Y,
                SurfaceZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, -borehole.WorkingReferenceLevel.Offset),
                Latitude = PetrelUnitSystem.GetLatitudeString(PetrelProject.PrimaryProject, borehole.WellHead, PrePostUnitConversions.None),
                Longitude = PetrelUnitSystem.GetLongitudeString(PetrelProject.PrimaryProject, borehole.WellHead, PrePostUnitConversions.None),
                UncertaintyGroundLevel = borehole.UncertaintySettings.GroundLevel,
                UncertaintyRadius = borehole.UncertaintySettings.Radius,
                UncertaintyStandardDeviationFactor = borehole.UncertaintySettings.StandardDeviationFactor,
                LastModified = Utilities.GetLastUpdateInfo(borehole).DateTimeOffset.DateTime
            };

            return row;
        }

        /// <summary>
        /// Iterator with no progress bar. The boreholes are copied to a list once, and for each
        /// selected good borehole every marker collection in the project is searched for that
        /// borehole's markers, giving one row per marker.
        /// </summary>
        public IEnumerable<WellTopRow> WellTopRows()
        {
            var boreholes = PetrelWellHelper.GetAllBoreholes().ToList();
            for (int z = 0; z < boreholes.Count; z++)
            {
                Borehole borehole = boreholes[z];
                if (borehole.IsGood)
                {
                    string boreholeId = borehole.Droid.ToString();
                    if (!ValidIds.Any() || ValidIds.Contains(boreholeId))
                    {
                        // The well root is looked up again for every selected borehole.
                        WellRoot wellRoot = WellRoot.Get(PetrelProject.PrimaryProject);
                        foreach (MarkerCollection markerCollection in wellRoot.MarkerCollections)
                        {
                            foreach (Marker marker in markerCollection.GetMarkers(boreholes[z]))
                            {
                                Logging.ExportLog("converting well top " + marker.Surface.Name + " to feature");
                                WellTopRow row = new WellTopRow();
                                Point3 point = marker.Point;
                                double md = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, marker.MD);
                                // TWT is stored as read, while MD and the point go through the
                                // elevation depth domain.
                                double twt = marker.TWT;
                                string markerName = marker.Surface.Name;
                                string markerDroid = marker.Surface.Droid.ToString();
                                row.Droid = marker.Droid.ToString();
                                row.Project = ProjectGenericHelper.ProjectName();
                                row.ProjectPath = ProjectGenericHelper.GetFolderInfo(marker);
                                row.LastModified = Utilities.GetLastUpdateInfo(marker).DateTimeOffset.DateTime;
                                // Description and comments come from the marker collection, so all
                                // markers of one collection share them.
                                row.Description = markerCollection.Description.Description;
                                row.Comments = markerCollection.Comments;
                                row.BoreholeDroid = boreholeId;
                                row.TWT = twt;
                                row.SurfaceName = markerName;
                                row.SurfaceDroid = markerDroid;

                                // X, Y and Z are converted together in the elevation depth domain.
                                Point3 uiPoint = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, point);

                                row.X = uiPoint.X;
                                row.Y = uiPoint.Y;
                                row.Z = uiPoint.Z;
                                row.MD = md;
                                yield return row;
                            }
                        }
                    }
                }
            }
        }                       

        /// <summary>
        /// Iterator; the progress counter advances for every good interpretation, and rows that
        /// CreateHorizonInterpretation2DRow rejects are dropped without being yielded.
        /// </summary>
        public IEnumerable<HorizonInterpretation2DRow> HorizonInterpretation2DRows()
        {
            List<Item> list = Traverse.filter(Traverse.traverse(), typeof(HorizonInterpretation2D));
            using (IProgress progress = PetrelLogger.NewProgress(0, list.Count))
            {
                int counter = 0;
                foreach (var item in list)
                {
                    if (item.domainObject is HorizonInterpretation2D horizonInterpretation2D)
                    {
                        if (horizonInterpretation2D.IsGood)
                        {
                            progress.ProgressStatus = counter++;
                            if (!ValidIds.Any() || ValidIds.Contains(horizonInterpretation2D.Droid.ToString()))
                            {
                                progress.SetProgressText("Exporting " + horizonInterpretation2D.Name);

                                Logging.ExportLog("converting horizon interpretation 2d " + horizonInterpretation2D.Name + " to feature");
                                HorizonInterpretation2DRow row = CreateHorizonInterpretation2DRow(horizonInterpretation2D);
                                if (row != null)
                                    yield return row;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null and logs an error when the object, its parent interpretation or the
        /// parent's domain is missing. Otherwise it builds one polyline per line geometry that
        /// yields samples.
        /// </summary>
        private HorizonInterpretation2DRow CreateHorizonInterpretation2DRow(HorizonInterpretation2D horizonInterpretation2D)
        {
            if (horizonInterpretation2D == null)
            {
                CoreLogger.Error("horizonInterpretation2D is null");
                return null;
            }

            CoreLogger.Info(string.Format("horizonInterpretation2D: {0}.", ProjectGenericHelper.GetFolderInfo(horizonInterpretation2D)));
            
            if (horizonInterpretation2D.HorizonInterpretation == null)
            {
                CoreLogger.Error("Parent of HorizonInterpretation2D is null");
                return null;
            }

            if (horizonInterpretation2D.HorizonInterpretation.Domain == null)
            {
                CoreLogger.Error("Domain of parent of HorizonInterpretation2D is null");
                return null;
            }
            
            string domain = Utilities.DomainToString(horizonInterpretation2D.HorizonInterpretation.Domain);
            CoreLogger.Info(String.Format("Domain: {0}", domain));                

            HorizonInterpretation2DRow row = new HorizonInterpretation2DRow
            {
                Name = horizonInterpretation2D.HorizonInterpretation.Name,
                Droid = horizonInterpretation2D.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(horizonInterpretation2D),
                Domain = domain
            };

            

            // nlines and npoints count only the line geometries that produced a point set, so a
            // skipped geometry is absent from Line and from both totals.
            int npoints = 0;
            int nlines = 0;

            List<Polyline3D> polylines = new List<Polyline3D>();
            foreach (LineGeometry item in horizonInterpretation2D.LineGeometries)
            {
                IPoint3Set pointset = horizonInterpretation2D.GetSamplesAsPointSet(item);

                if (pointset == null)
                {
                    // The number in this message is the count of geometries kept so far, not the
                    // position of the failed geometry.
                    CoreLogger.Info(string.Format("GetSamplesAsPointSet failed on lineGeometry: {0}, skipping this one", nlines));
                    continue;
                }

                // Points are converted in the parent interpretation's domain, so their Z is in the
                // UI unit of that domain.
                List<Point3D> point3s = ConvertPointSet(horizonInterpretation2D.HorizonInterpretation.Domain, pointset);

                polylines.Add(new Polyline3D(point3s));
                nlines++;
                npoints += point3s.Count;
            }
            row.Line = polylines;
            row.NPoints = npoints;
            row.NLines = nlines;

            return row;
        }

        /// <summary>
        /// Iterator that mirrors HorizonInterpretation2DRows for 3D interpretations.
        /// </summary>
        public IEnumerable<HorizonInterpretation3DRow> HorizonInterpretation3DRows()
        {
            List<Item> list = Traverse.filter(Traverse.traverse(), typeof(HorizonInterpretation3D));
            using (IProgress progress = PetrelLogger.NewProgress(0, list.Count))
            {
                int counter = 0;
                foreach (var item in list)
                {
                    if (item.domainObject is HorizonInterpretation3D horizonInterpretation3D)
                    {
                        if (horizonInterpretation3D.IsGood)
                        {
                            progress.ProgressStatus = counter++;
                            if (!ValidIds.Any() || ValidIds.Contains(horizonInterpretation3D.Droid.ToString()))
                            {
                                progress.SetProgressText("Exporting " + horizonInterpretation3D.Name);

                                Logging.ExportLog("converting horizon interpreation 3D " + horizonInterpretation3D.Name + " to feature");
                                HorizonInterpretation3DRow row = CreateHorizonInterpretation3DRow(horizonInterpretation3D);
                                if (row != null)
                                    yield return row;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rejects the same missing parent or domain cases as the 2D version and also rejects an
        /// interpretation whose sample point set is null.
        /// </summary>
        private HorizonInterpretation3DRow CreateHorizonInterpretation3DRow(HorizonInterpretation3D horizonInterpretation3D)
        {
            if (horizonInterpretation3D == null)
            {
                CoreLogger.Error("horizonInterpretation3D is null");
                return null;
            }

            CoreLogger.Info(string.Format("horizonInterpretation3D: {0}.", ProjectGenericHelper.GetFolderInfo(horizonInterpretation3D)));
                                    
            if (horizonInterpretation3D.HorizonInterpretation == null)
            {
                CoreLogger.Error("Parent of HorizonInterpretation3D is null");
                return null;
            }

            if (horizonInterpretation3D.HorizonInterpretation.Domain == null)
            {
                CoreLogger.Error("Domain of parent of HorizonInterpretation3D is null");
                return null;
            }
                       
            string domain = Utilities.DomainToString(horizonInterpretation3D.HorizonInterpretation.Domain);
            CoreLogger.Info(String.Format("Domain: {0}", domain));

            // SamplesAsPointSet is read once here and again for the conversion below.
            if (horizonInterpretation3D.SamplesAsPointSet == null)
            {
                CoreLogger.Error("HorizonInterpretation3D.SamplesAsPointSet is null");
                return null;
            }

            HorizonInterpretation3DRow row = new HorizonInterpretation3DRow
            {
                Name = horizonInterpretation3D.HorizonInterpretation.Name,
                Droid = horizonInterpretation3D.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(horizonInterpretation3D),
                Domain = domain,
                Points = ConvertPointSet(horizonInterpretation3D.HorizonInterpretation.Domain, horizonInterpretation3D.SamplesAsPointSet)
            };

            return row;
        }

        /// <summary>
        /// Builds every point set row into a list before returning, with all points converted in
        /// the set's own domain.
        /// </summary>
        public IEnumerable<PointsRow> PointRows()
        {
            List<Item> items = Traverse.filter(Traverse.traverse(), typeof(PointSet));
            List<PointsRow> pointsRowsList = new List<PointsRow>();

            using (IProgress progress = PetrelLogger.NewProgress(0, items.Count))
            {
                int counter = 0;
                foreach (var item in items)
                {
                    if (item.domainObject is PointSet pointSet)
                    {
                        if (pointSet.IsGood)
                        {
                            progress.ProgressStatus = counter++;
                            if (!ValidIds.Any() || ValidIds.Contains(pointSet.Droid.ToString()))
                            {
                                progress.SetProgressText("Exporting " + pointSet.Name);

                                Logging.ExportLog("converting pointset " + pointSet.Name + " to feature");
                                PointsRow row = new PointsRow
                                {
                                    Name = pointSet.Name,
                                    Droid = pointSet.Droid.ToString(),
                                    Project = ProjectGenericHelper.ProjectName(),
                                    ProjectPath = ProjectGenericHelper.GetFolderInfo(pointSet),
                                    Domain = Utilities.DomainToString(pointSet.Domain),
                                    LastModified = Utilities.GetLastUpdateInfo(pointSet).DateTimeOffset.DateTime,
                                    Points = ConvertPointSet(pointSet.Domain, pointSet.Points)
                                };

                                pointsRowsList.Add(row);
                            }
                        }
                    }
                }
            }

            return pointsRowsList;
        }

        /// <summary>
        /// Converts the whole set to UI units in the given domain with one ConvertToUI call, then
        /// copies each point into a Point3D in the same order. Used for point sets, horizon samples
        /// and polylines.
        /// </summary>
        private List<Point3D> ConvertPointSet(Domain domain, IPoint3Set pSet)
        {
            List<Point3D> geom = new List<Point3D>();

            foreach (var item in PetrelUnitSystem.ConvertToUI(domain, pSet))
            {
                geom.Add(new Point3D(item.X, item.Y, item.Z));                
            }
            
            return geom;
        }

        /// <summary>
        /// Iterator that walks the project tree once and filters it twice. All selected geopolygon
        /// sets are yielded first, then polyline sets. The progress maximum and counter cover only
        /// polyline sets.
        /// </summary>
        public IEnumerable<PolylinesRow> PolylineRows(bool convertToGeopolygon)
        {
            List<Item> items = Traverse.traverse();
            List<Item> polylines = Traverse.filter(items, typeof(PolylineSet));                        

            List<Item> geopoly = Traverse.filter(items, typeof(GeopolygonSet));
            using (IProgress progress = PetrelLogger.NewProgress(0, polylines.Count))
            {
                int counter = 0;
                foreach (var item in geopoly)
                {                   
                    // The filter above keeps only GeopolygonSet items, so the cast here gives a
                    // set.
                    GeopolygonSet geopolygonSet = item.domainObject as GeopolygonSet;
                    
                    if (geopolygonSet.IsGood)
                    {                                  
                        if (!ValidIds.Any() || ValidIds.Contains(geopolygonSet.Droid.ToString()))
                        {                            
                            // Each geopolygon adds its outer ring to the list first and then each
                            // inner ring, so a set's rings all sit in one flat list.
                            List<List<Point3D>> lines = new List<List<Point3D>>();

                            foreach (Geopolygon geopolygon in geopolygonSet.Geopolygons)
                            {
                                List<Point3D> outerLine = new List<Point3D>();
                                
                                foreach (Point2 point2 in geopolygon.OuterBoundary)
                                {                                    
                                    // Outer ring points are converted as plain XY points with Z at
                                    // 0.
                                    Point2 uiPoint2 = PetrelUnitSystem.ConvertToUI(point2);
                                    outerLine.Add(new Point3D(uiPoint2.X, uiPoint2.Y, 0));
                                }
                                lines.Add(outerLine);

                                foreach (IPolyline2 innerLine in geopolygon.InnerBoundaries)
                                {
                                    List<Point3D> innerLineData = new List<Point3D>();

                                    foreach (Point2 point2 in innerLine)
                                    {
                                        Point3 point3 = new Point3(point2.X, point2.Y, 0);
                                        // Inner ring points are converted as 3D points in the
                                        // set's domain, with Z starting at 0 before conversion.
                                        Point3 uiPoint3 = PetrelUnitSystem.ConvertToUI(geopolygonSet.Domain, point3);
                                        innerLineData.Add(new Point3D(uiPoint3.X, uiPoint3.Y, uiPoint3.Z));
                                    }

                                    lines.Add(innerLineData);
                                }
                            }
                            Logging.ExportLog("converting polygon " + geopolygonSet.Name + " to feature");
                            PolylinesRow row = new PolylinesRow()
                            {
                                Name = geopolygonSet.Name,
                                Droid = geopolygonSet.Droid.ToString(),
                                LineType = "GeopolygonSet",
                                Project = ProjectGenericHelper.ProjectName(),
                                ProjectPath = item.path,
                                Domain = Utilities.DomainToString(geopolygonSet.Domain),
                                LastModified = Utilities.GetLastUpdateInfo(geopolygonSet).DateTimeOffset.DateTime,
                                Lines = lines
                            };

                            yield return row;
                        }
                        
                    }
                }
                foreach (var item in polylines)
                {
                    // The filter guarantees a PolylineSet, so a direct cast is used. This loop
                    // reads every polyline set without an IsGood check.
                    PolylineSet polylineSet = (PolylineSet)item.domainObject;
                    Domain domain = polylineSet.Domain;

                    progress.ProgressStatus = counter++;
                    if (!ValidIds.Any() || ValidIds.Contains(polylineSet.Droid.ToString()))
                    {                        
                        progress.SetProgressText("Exporting " + polylineSet.Name);                                                

                        List<List<Point3D>> lines = new List<List<Point3D>>();
                        foreach (Polyline polyline in polylineSet.GetPolylines())
                        {
                            List<Point3D> pointset = ConvertPointSet(domain, polyline);
                            // The single | evaluates both sides. A closed polyline, or any
                            // polyline when convertToGeopolygon is set, gets its first point
                            // appended: A, B, C becomes A, B, C, A. ElementAt(0) needs at least
                            // one point.
                            if (polyline.IsClosed | convertToGeopolygon)
                            {
                                pointset.Add(pointset.ElementAt(0));
                            }
                            lines.Add(pointset);
                        }                        

                        Logging.ExportLog("converting polyline " + polylineSet.Name + " to feature");
                        PolylinesRow row = new PolylinesRow
                        {
                            Name = polylineSet.Name,
                            Droid = polylineSet.Droid.ToString(),
                            LineType = polylineSet.Type.ToString(),
                            Project = ProjectGenericHelper.ProjectName(),
                            ProjectPath = ProjectGenericHelper.GetFolderInfo(polylineSet),
                            Domain = Utilities.DomainToString(polylineSet.Domain),
                            LastModified = Utilities.GetLastUpdateInfo(polylineSet).DateTimeOffset.DateTime,
                            Lines = lines
                        };

                        yield return row;
                    }
                }
            }
        }          

        

        /// <summary>
        /// Iterator that yields one row per log with at least two samples. Dictionary logs of a
        /// borehole come before its ordinary logs. counter is the position of the selected good
        /// borehole in the walk and becomes BoreholeOID on all of that borehole's logs.
        /// </summary>
        public IEnumerable<WellLogRow> WellLogRows()
        {            
            IEnumerable<Borehole> boreholes = PetrelWellHelper.GetAllBoreholes();
            int counter = 0;            
            foreach (Borehole borehole in boreholes)
            {
                if (borehole.IsGood)
                {
                    string boreholeId = borehole.Droid.ToString();
                    if (!ValidIds.Any() || ValidIds.Contains(boreholeId))
                    {
                        // Only X and Y of this point reach the log rows; they are the well head as
                        // stored, and the Z holding the reference offset is not read by either
                        // converter.
                        Point3 wellHead = new Point3(borehole.WellHead.X, borehole.WellHead.Y, borehole.WorkingReferenceLevel.Offset);
                        borehole.GetActiveTimeDepthRelation();
                        
                        foreach (DictionaryWellLog dictionaryWellLog in borehole.Logs.DictionaryWellLogs)
                        {
                            // Logs with fewer than two samples give no start-to-base span and are
                            // skipped.
                            if (dictionaryWellLog.SampleCount < 2)
                            {
                                continue;
                            }
                            Logging.ExportLog("converting dictionary well log " + dictionaryWellLog.Name + " to feature");
                            WellLogRow row = ConvertDictionaryWellLog(counter, dictionaryWellLog, wellHead);
                            row.BoreholeDroid = boreholeId;

                            yield return row;
                        }
                        foreach (WellLog wellLog in borehole.Logs.WellLogs)
                        {
                            if (wellLog.SampleCount < 2)
                            {
                                continue;
                            }
                            Logging.ExportLog("converting well log " + wellLog.Name + " to feature");
                            WellLogRow row = ConvertWellLog(counter, wellLog, wellHead);
                            row.BoreholeDroid = boreholeId;

                            yield return row;
                        }
                        // Advances once per exported borehole, after all its logs, so BoreholeOID
                        // values run 0, 1, 2 in walk order.
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a row for a continuous log. Metadata comes from the log and its template, depths
        /// and values are converted to UI units, and every sample becomes a point at the well head
        /// XY.
        /// </summary>
        private WellLogRow ConvertWellLog(int boreholeOid, WellLog wl, Point3 point3)
        {
            CoreLogger.Info(string.Format("wellLog: {0}.", ProjectGenericHelper.GetFolderInfo(wl)));

            WellLogRow row = new WellLogRow
            {
                Droid = wl.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(wl),
                LogName = wl.Name,
                LogType = "WellLog",
                BoreholeOID = boreholeOid,
                Template = wl.WellLogVersion.Template.Name,
                Synthetic = wl.IsSynthetic ? "true" : "false",
                TimeLog = Utilities.IsTimeLog(wl) ? "true" : "false",
                SampleCount = wl.SampleCount,                
                Comments = wl.Comments,
                Description = wl.Description.ShortDescription,
                LastModified = Utilities.GetLastUpdateInfo(wl).DateTimeOffset.DateTime,
                DerivedLog = Utilities.IsDerivedWellLog(wl) ? "true" : "false",
            };

            IUnitServiceSettings unitService = CoreSystem.GetService<IUnitServiceSettings>();
            IUnitMeasurement unitMeasurement = wl.WellLogVersion.Template.UnitMeasurement;
            // The unit symbol is taken from the UI unit of the template's measurement, the same
            // measurement used to convert each value below.
            IUnit unit = unitService.CurrentUISystem.GetUnit(unitMeasurement);
            row.Unit = unit.DisplaySymbol;

            // MinZ and MaxZ hold the first and last MD, the same values as StartMD and BaseMD.
            if (wl.SampleCount > 1)
            {
                row.StartMD = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.First().MD);
                row.BaseMD = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.Last().MD);
                row.MinZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.First().MD);
                row.MaxZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.Last().MD);
                // Average spacing is the MD span over the gaps between samples: MD 0 to 1000 over
                // 201 samples gives 1000 / 200 = 5 before conversion.
                double rawMidIncrement = (wl.Samples.Last().MD - wl.Samples.First().MD) / (wl.SampleCount - 1);             
                row.AverageMDIncrement = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, rawMidIncrement);
            }

            List<WellLogRow.LogPoint> logPoints = new List<WellLogRow.LogPoint>(wl.SampleCount);
            foreach (WellLogSample item in wl.Samples)
            {
                WellLogRow.LogPoint logPoint = default(WellLogRow.LogPoint);
                double md = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, item.MD);
                float value = PetrelUnitSystem.ConvertToUI(unitMeasurement, item.Value);
                logPoint.X = point3.X;
                logPoint.Y = point3.Y;
                logPoint.MD = md;
                // A NaN value stays NaN; any other float is widened to double.
                logPoint.Value = (float.IsNaN(value) ? double.NaN : Convert.ToDouble(value));
                logPoints.Add(logPoint);
            }
            row.LogPoints = logPoints;

            return row;
        }

        /// <summary>
        /// Builds a row for a dictionary log, whose values are integer codes rather than
        /// measurements. Depth handling matches ConvertWellLog, and the row records the colour
        /// table id that DictionaryColorTableRows uses.
        /// </summary>
        private WellLogRow ConvertDictionaryWellLog(int boreholeOid, DictionaryWellLog wl, Point3 point3)
        {
            Trace.WriteLine("Entered ConvertDictionaryWellLog");
            Trace.WriteLine(string.Format("Name={0}", wl.Name));
            Trace.WriteLine(string.Format("SampleCount={0}", wl.SampleCount));

            CoreLogger.Info(string.Format("wellLog: {0}.", ProjectGenericHelper.GetFolderInfo(wl)));

            WellLogRow row = new WellLogRow
            {
                Droid = wl.Droid.ToString(),
                Project = ProjectGenericHelper.ProjectName(),
                ProjectPath = ProjectGenericHelper.GetFolderInfo(wl),
                LogName = wl.Name,
                LogType = "DictionaryWellLog",
                BoreholeOID = boreholeOid,
                Template = wl.DictionaryWellLogVersion.DictionaryTemplate.Name,
                Synthetic = wl.IsSynthetic ? "true" : "false",
                TimeLog = Utilities.IsTimeLog(wl) ? "true" : "false",
                SampleCount = wl.SampleCount,

                DictionaryColorTableDroid = Utilities.GetDictionaryColorTableDroid(wl).ToString(),
                
                Comments = wl.Comments,
                Description = wl.Description.ShortDescription,
                LastModified = Utilities.GetLastUpdateInfo(wl).DateTimeOffset.DateTime,
                DerivedLog = Utilities.IsDerivedDictionaryWellLog(wl) ? "true" : "false",
            };

            IUnitServiceSettings unitService = CoreSystem.GetService<IUnitServiceSettings>();
            IUnitMeasurement unitMeasurement = wl.DictionaryWellLogVersion.DictionaryTemplate.UnitMeasurement;
            IUnit unit = unitService.CurrentUISystem.GetUnit(unitMeasurement);
            row.Unit = unit.DisplaySymbol;                        

            if (wl.SampleCount > 1)
            {
                row.StartMD = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.First().MD);
                row.BaseMD = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.Last().MD);
                row.MinZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.First().MD);
                row.MaxZ = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, wl.Samples.Last().MD);
                double rawMidIncrement = (wl.Samples.Last().MD - wl.Samples.First().MD) / (wl.SampleCount - 1);                
                row.AverageMDIncrement = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, rawMidIncrement);                
            }

            List<WellLogRow.LogPoint> logPoints = new List<WellLogRow.LogPoint>(wl.SampleCount);
            foreach (DictionaryWellLogSample item in wl.Samples)
            {
                WellLogRow.LogPoint logPoint = default(WellLogRow.LogPoint);
                double md = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, item.MD);
                // Codes are stored as read, with no unit conversion.
                int code = item.Value;

                logPoint.X = point3.X;
                logPoint.Y = point3.Y;
                logPoint.MD = md;
                // Undefined codes become NaN, so they match the NaN used for missing values in
                // continuous logs.
                logPoint.Value = DictionaryWellLogSample.IsUndefinedValue(code) ? double.NaN : Convert.ToDouble(code);                
                logPoints.Add(logPoint);
            }
            row.LogPoints = logPoints;

            Trace.WriteLine("Leaving ConvertDictionaryWellLog");
            return row;
        }

        /// <summary>
        /// Collects the colour tables behind the dictionary logs of the selected boreholes, one
        /// entry per table id, then expands each table into one row per entry. It does not check
        /// IsGood and returns a complete list.
        /// </summary>
        public IEnumerable<DictionaryColorTableRow> DictionaryColorTableRows()
        {            
            Dictionary<string, DictionaryColorTableAccess> dictionaryColorTableData = new Dictionary<string, DictionaryColorTableAccess>();
            IEnumerable<Borehole> boreholes = PetrelWellHelper.GetAllBoreholes();
            foreach (Borehole b in boreholes)
            {
                if (!ValidIds.Any() || ValidIds.Contains(b.Droid.ToString()))
                {
                    foreach (DictionaryWellLog l in b.Logs.DictionaryWellLogs)
                    {
                        DictionaryColorTableAccess accessor = Utilities.GetDictionaryColorTableAccess(l);
                        // Logs without a colour table accessor or with an empty table id are
                        // skipped.
                        if (accessor == null)
                            continue;

                        Droid dictionaryColorTableDroid = Utilities.GetDictionaryColorTableDroid(l);
                        if (dictionaryColorTableDroid.IsEmpty)
                            continue;

                        string droid = dictionaryColorTableDroid.ToString();
                        // Several logs can share one table; only the first accessor seen for an id
                        // is kept, so each table is expanded once.
                        if (!dictionaryColorTableData.ContainsKey(droid))
                            dictionaryColorTableData.Add(droid, accessor);
                    }
                }
            }

            List<DictionaryColorTableRow> output = new List<DictionaryColorTableRow>();
            foreach (KeyValuePair<string, DictionaryColorTableAccess> item in dictionaryColorTableData)
                output.AddRange(ConvertDictionaryColorTable(item.Key, item.Value));

            return output;
        }

        /// <summary>
        /// Returns one row per table entry, in entry order. Table-level fields are filled only when
        /// a shared table is available, and are then repeated on every entry's row.
        /// </summary>
        private List<DictionaryColorTableRow> ConvertDictionaryColorTable(String droid, DictionaryColorTableAccess dictionaryColorTableAccess)
        {
            List<DictionaryColorTableRow> rows = new List<DictionaryColorTableRow>();

            // A null accessor gives an empty list.
            if (dictionaryColorTableAccess == null)
                return rows;

            int size = dictionaryColorTableAccess.Size;
            for (int i = 0; i < size; i++)
            {
                DictionaryColorTableRow row = new DictionaryColorTableRow();
                row.Droid = droid;

                DictionaryColorTable colorTable = dictionaryColorTableAccess.SharedDictionaryColorTable;
                if (colorTable != null)
                {                    
                    row.Project = ProjectGenericHelper.ProjectName();
                    row.ProjectPath = ProjectGenericHelper.GetFolderInfo(colorTable);
                    row.Comments = colorTable.Comments;
                    row.Description = colorTable.Description.Description;
                    row.LastModified = Utilities.GetLastUpdateInfo(colorTable).DateTimeOffset.DateTime;
                }
                
                // Entries are read by index from 0 to Size - 1.
                DictionaryColorTableEntry entry = dictionaryColorTableAccess.GetEntryAt(i);
                
                row.CodeName = entry.Name;
                row.CodeValue = entry.CodeValue;                
                // Background and line colours are written with Utilities.GetJsonColorString.
                row.BackgroundColor = Utilities.GetJsonColorString(entry.Color);
                row.PatternName = entry.Pattern.ToString();
                row.LineColor = Utilities.GetJsonColorString(entry.PatternColor);

                // Parent is set only when it is a defined value; otherwise the row keeps its
                // default.
                if (!Utilities.IsUndefinedValue(entry.Parent))
                {
                    row.Parent = entry.Parent.ToString();
                }

                rows.Add(row);
            }
            return rows;
        }        

        /// <summary>
        /// Returns the primary project's CRS. CreateSeismicCubeRow uses it when a cube has no
        /// original CRS, and CreateWellHeadRow uses it for every well head.
        /// </summary>
        private static ICoordinateReferenceSystem GetOriginalCRS()
        {
            return PetrelProject.PrimaryProject.GetCoordinateReferenceSystem();
        }
    }
}
