using System;
using System.IO;
using System.Linq;
using Cyvelio.Petrel.ArcGis.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.ViewModels;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Cyvelio.Tests.Export
{
    /// <summary>Export.Invoke on a small project, read back through GDAL.</summary>
    [Collection("Petrel")]
    public class ExportTests
    {
        [Fact]
        public void Wells_export_with_their_oids_joined()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Main, p.Lateral);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();

                var heads = p.Read("Wellheads").Features;
                Assert.Equal(new[] { "W1", "W1 L" }, heads.Select(f => f.Fields["Name"]));
                Assert.Equal("POINT Z (500000 6700000 -25)", heads[0].Wkt);
                Assert.Equal("EPSG:23031", heads[0].Fields["OriginalCrs"]);
                Assert.InRange(double.Parse(heads[0].Fields["Latitude"], System.Globalization.CultureInfo.InvariantCulture), 60.3, 60.5);
                Assert.InRange(double.Parse(heads[0].Fields["Longitude"], System.Globalization.CultureInfo.InvariantCulture), 2.99, 3.01);

                var boreholes = p.Read("Boreholes").Features;
                var main = boreholes.Single(f => f.Fields["Name"] == "W1");
                var lateral = boreholes.Single(f => f.Fields["Name"] == "W1 L");
                Assert.Equal(heads[0].Fid.ToString(), main.Fields["WellheadOID"]);
                // A lateral joins the wellhead of its tie-in borehole.
                Assert.Equal(heads[0].Fid.ToString(), lateral.Fields["WellheadOID"]);
                Assert.Equal("true", main.Fields["IsMainBorehole"]);
                Assert.Equal("1", main.Fields["LateralBoreholeCount"]);
                Assert.Equal("/Wells/W1", main.Fields["ProjectPath"]);
                Assert.Equal("Demo.pet", main.Fields["Project"]);
                Assert.Equal(45, double.Parse(main.Fields["MaxInc"]), 6);
                Assert.Equal("MULTILINESTRING ZM ((500000 6700000 25 0,500000 6700000 -975 1000,500100 6700000 -1075 1141.42))", main.Wkt);
                // TVD is taken from the datum 25 above the first point, TVDSS from sea level.
                Assert.Equal(new[] { "0", "-1100", "25", "-1075" }, new[] { "TVDAtFirstPoint", "TVDAtLastPoint", "TVDSSAtFirstPoint", "TVDSSAtLastPoint" }.Select(k => main.Fields[k]));

                var logs = p.Read("WellLogs").Features;
                Assert.All(logs, f => Assert.Equal(main.Fid.ToString(), f.Fields["BoreholeOID"]));
                var facies = logs.Single(f => f.Fields["LogType"] == "DictionaryWellLog");
                Assert.Equal("MULTILINESTRING ZM ((500000 6700000 100 1,500000 6700000 110 2))", facies.Wkt);
                var gr = logs.Single(f => f.Fields["LogType"] == "WellLog");
                Assert.Equal("10", gr.Fields["AverageMDIncrement"]);
                // A NaN value cannot be stored as a measure through GDAL: that line keeps no measures.
                Assert.Equal("MULTILINESTRING Z ((500000 6700000 100,500000 6700000 110,500000 6700000 120))", gr.Wkt);

                var top = p.Read("WellTops").Features.Single();
                Assert.Equal(main.Fid.ToString(), top.Fields["BoreholeOID"]);
                Assert.Equal("Top Sand", top.Fields["SurfaceName"]);
                Assert.Equal("POINT ZM (500000 6700000 -475 500)", top.Wkt);

                var colors = p.Read("DictionaryColorTables").Features;
                Assert.Equal(new[] { "Sand", "Shale" }, colors.Select(f => f.Fields["CodeName"]));
                Assert.Equal(facies.Fields["DictionaryColorTableDroid"], colors[0].Fields["Droid"]);
                Assert.Equal("{\"r\":255,\"g\":255,\"b\":0,\"a\":255}", colors[0].Fields["BackgroundColor"]);
                Assert.Equal("1", colors[1].Fields["Parent"]);
                Assert.False(colors[0].Fields.ContainsKey("Parent"));
            }
        }

        [Fact]
        public void A_lateral_selected_alone_joins_the_wellhead_of_its_tie_in()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Lateral);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var heads = p.Read("Wellheads").Features;
                Assert.Equal(new[] { "W1", "W1 L" }, heads.Select(f => f.Fields["Name"]));
                var lateral = p.Read("Boreholes").Features.Single();
                Assert.Equal("W1 L", lateral.Fields["Name"]);
                Assert.Equal(heads[0].Fid.ToString(), lateral.Fields["WellheadOID"]);
            }
        }

        [Fact]
        public void Seismic_lines_export_navigation_and_line_tiffs()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Line);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var navigation = p.Read("SeismicLines").Features.Single();
                Assert.Equal("MULTILINESTRING ZM ((500000 6700000 0 101,500025 6700000 0 102,500050 6700000 0 103,500075 6700000 0 104))", navigation.Wkt);
                Assert.False(navigation.Fields.ContainsKey("URL"));
                Assert.Empty(Directory.GetFiles(p.Dir));

                var arguments = p.Select(p.Line);
                arguments.OnlyNavigation = false;
                arguments.SeismicDatasetFolder = p.Dir;
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var line = p.Read("SeismicLines").Features.Last();
                var tiff = Path.Combine(p.Dir, "Line_A.tiff");
                Assert.Equal(new Uri(tiff).AbsoluteUri, new Uri(line.Fields["URL"]).AbsoluteUri);
                var raster = GdalRead.ReadRaster(tiff);
                Assert.Equal(4, raster.Width);
                Assert.Equal(3, raster.Height);
                // One column a trace.
                Assert.Equal(new[] { 1f, 4f, 7f, 10f, 2f, 5f, 8f, 11f, 3f, 6f, 9f, 12f }, raster.Values[0]);
            }
        }

        [Fact]
        public void Seismic_cubes_export_corner_or_live_trace_outlines_and_histograms()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Cube);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var arguments = p.Select(p.Cube);
                arguments.CreateLiveTrace = true;
                arguments.StartPercentage = 10;
                arguments.EndPercentage = 90;
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();

                var cubes = p.Read("SeismicCubes").Features;
                Assert.Equal("MULTIPOLYGON ZM (((500000 6700000 0 0,500000 6700050 0 0,500075 6700050 0 0,500075 6700000 0 0,500000 6700000 0 0)))", cubes[0].Wkt);
                Assert.Equal("100", cubes[0].Fields["InlMin"]);
                Assert.Equal("12", cubes[0].Fields["CrlMax"]);
                Assert.Equal("{\"wkid\": 23031}", cubes[0].Fields["OriginalCRS"]);
                Assert.Equal("file:///data/cube.zgy", cubes[0].Fields["URL"]);
                // The live traces' bins, half a trace beyond the outer traces, less the dead far corner.
                Assert.Contains("500087.5 6700037.5", cubes[1].Wkt);
                Assert.Contains("500062.5 6700062.5", cubes[1].Wkt);
                Assert.DoesNotContain("500087.5 6700062.5", cubes[1].Wkt);
                Assert.Equal(7, cubes[1].Wkt.Split(',').Length);

                var histogram = JArray.Parse(cubes[0].Fields["Histogram"]);
                Assert.Equal(256, histogram.Count);
                Assert.Equal(120L, histogram.Sum(bin => (long)bin["count"]));
                Assert.Equal(-5, (double)histogram[0]["lower"]);
                Assert.Equal("-5", cubes[0].Fields["SampleMin"]);
            }
        }

        [Fact]
        public void Polyline_and_geopolygon_sets_export_to_polylines_and_polygons()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Polylines, p.Geopolygons);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var lines = p.Read("Polylines").Features;
                var polygons = p.Read("Polygons").Features;
                Assert.Equal("MULTILINESTRING Z ((0 0 -100,10 0 -100,10 10 -100))", lines.Single().Wkt);
                Assert.Equal(new[] { "GeopolygonSet", "Faults" }, polygons.Select(f => f.Fields["LineType"] == "GeopolygonSet" ? "GeopolygonSet" : f.Fields["Name"]));
                // The outer ring with its inner ring as a hole.
                Assert.Equal("MULTIPOLYGON Z (((0 0 0,0 100 0,100 100 0,100 0 0,0 0 0),(40 40 0,60 40 0,60 60 0,40 40 0)))", polygons[0].Wkt);
                Assert.Equal("MULTIPOLYGON Z (((20 20 -200,30 30 -200,30 20 -200,20 20 -200)))", polygons[1].Wkt);

                var arguments = p.Select(p.Polylines);
                arguments.ConvertPolygonToGeopolygon = true;
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.Single(p.Read("Polylines").Features);
                var converted = p.Read("Polygons").Features.Last();
                Assert.Contains("0 0 -100", converted.Wkt);
                Assert.Contains("20 20 -200", converted.Wkt);
            }
        }

        [Fact]
        public void Point_sets_and_horizon_interpretations_export()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Points, p.Horizon2D, p.Horizon3D);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var points = p.Read("Points").Features.Single();
                Assert.Equal("MULTIPOINT Z ((1 2 3),(4 5 6))", points.Wkt);
                Assert.Equal("/Shapes/Shots", points.Fields["ProjectPath"]);
                Assert.Equal("Depth", points.Fields["Domain"]);
                var h3 = p.Read("HorizonInterpretation3Ds").Features.Single();
                Assert.Equal("MULTIPOINT Z ((500000 6700000 1500),(500025 6700025 1520))", h3.Wkt);
                Assert.Equal("Top Chalk", h3.Fields["Name"]);
                Assert.Equal("Time", h3.Fields["Domain"]);
                // The second line geometry has no picks and is left out.
                Assert.Equal("MULTILINESTRING Z ((500000 6700000 1500,500025 6700000 1510))", p.Read("HorizonInterpretation2Ds").Features.Single().Wkt);
            }
        }

        [Fact]
        public void Surfaces_export_to_tiffs_also_without_a_database()
        {
            using (var p = new TestProject())
            {
                var arguments = p.Select(p.Surface, p.Points);
                arguments.RasterDatasetFolder = p.Dir;
                arguments.DatabaseRequired = false;
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.False(Directory.Exists(p.Gdb));
                var raster = GdalRead.ReadRaster(Path.Combine(p.Dir, "Top_Reservoir.tiff"));
                Assert.Equal(3, raster.Width);
                Assert.Equal(new[] { 1000f, 1020f, 1040f, 1010f, float.MaxValue, 1050f }, raster.Values[0]);
            }
        }

        [Fact]
        public void Only_the_selected_ids_are_exported()
        {
            using (var p = new TestProject())
            {
                // The ids go into the set that new arguments start with.
                var arguments = p.Arguments();
                arguments.ExportDataIds = new ExportArguments().ExportDataIds;
                arguments.ExportDataIds.Add(p.Main.Droid.ToString());
                arguments.ExportDataIds.Add(p.Points.Droid.ToString());
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.Equal(new[] { "Boreholes", "DictionaryColorTables", "Points", "WellLogs", "WellTops", "Wellheads" }, GdalRead.LayerNames(p.Gdb));
                Assert.Equal("W1", p.Read("Boreholes").Features.Single().Fields["Name"]);
            }
        }

        [Fact]
        public void A_wkid_that_is_no_integer_or_an_empty_selection_ends_the_run_before_writing()
        {
            using (var p = new TestProject())
            {
                var arguments = p.Arguments();
                arguments.RasterDatasetFolder = p.Dir;
                arguments.WKID = "ED50";
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.Empty(Directory.GetFileSystemEntries(p.Dir));

                arguments = p.Arguments();
                arguments.RasterDatasetFolder = p.Dir;
                arguments.ExportDataIds.Clear();
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.Empty(Directory.GetFileSystemEntries(p.Dir));
            }
        }

        [Fact]
        public void A_stage_that_throws_still_closes_the_database_with_the_tables_written_before()
        {
            using (var p = new TestProject())
            {
                // Three traces for four navigation points make the seismic line stage throw.
                p.Line.Samples = p.Line.Samples.Take(3).ToArray();
                p.Select(p.Main, p.Line);
                Assert.Throws<IndexOutOfRangeException>(Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke);
                Assert.Equal("W1", p.Read("Wellheads").Features.Single().Fields["Name"]);
            }
        }

        [Fact]
        public void A_wkid_unknown_to_the_writer_shows_a_box_a_table_and_the_run_goes_on()
        {
            using (var p = new TestProject())
            {
                var arguments = p.Select(p.Polylines, p.Points);
                arguments.WKID = "990099";
                var boxes = TestProject.ClosingDialogs(Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke);
                // One box a table: the four well tables, made even without rows, Polylines, Polygons and then Points.
                Assert.Equal(7, boxes);
                Assert.Empty(GdalRead.LayerNames(p.Gdb));
            }
        }

        [Fact]
        public void Combined_storage_builds_the_path_and_other_options_take_the_database_and_append()
        {
            using (var p = new TestProject())
            {
                var arguments = p.Select(p.Points);
                arguments.ArcGisDatabase = Path.Combine(p.Dir, "full.gdb");
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.True(Directory.Exists(p.Gdb));
                Assert.False(Directory.Exists(arguments.ArcGisDatabase));

                arguments.StorageOption = StorageOptions.Append;
                arguments.FeatureClassPrefix = "P";
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                Assert.Equal(2, GdalRead.Read(arguments.ArcGisDatabase, "P_Points").Features.Count);
            }
        }

        [Fact]
        public void Seismic_line_statistics_come_from_the_traces_without_a_histogram()
        {
            using (var p = new TestProject())
            {
                p.Select(p.Line);
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                var line = p.Read("SeismicLines").Features.Single().Fields;
                Assert.Equal("1", line["SampleMin"]);
                Assert.Equal("12", line["SampleMax"]);
                Assert.Equal(6.5, double.Parse(line["SampleAvg"]), 5);
                Assert.Equal(3.6056, double.Parse(line["SampleStdDev"]), 3);
                var histogram = JArray.Parse(line["Histogram"]);
                Assert.Equal(256, histogram.Count);
                Assert.Equal(1L, (long)histogram[255]["count"]);
                Assert.Equal("101", line["SpMin"]);
                Assert.Equal("104", line["SpMax"]);

                // One value throughout: every sample falls in the first bin.
                p.Line.Samples = Enumerable.Repeat(new[] { 7f, 7f, 7f }, 4).ToArray();
                Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke();
                line = p.Read("SeismicLines").Features.Last().Fields;
                Assert.Equal(new[] { "7", "7", "0" }, new[] { line["SampleMin"], line["SampleMax"], line["SampleStdDev"] });
                Assert.Equal(12L, (long)JArray.Parse(line["Histogram"])[0]["count"]);
            }
        }

        [Fact]
        public void Seismic_histograms_stay_json_under_a_decimal_comma()
        {
            using (var p = new TestProject())
            {
                p.Line.SeismicLine2DCollection.HistogramSupported = true;
                p.Select(p.Line, p.Cube);
                TestProject.UnderCulture("de-DE", Cyvelio.Petrel.ArcGis.Exporter.Export.Invoke);
                var line = JArray.Parse(p.Read("SeismicLines").Features.Single().Fields["Histogram"]);
                Assert.Equal(1 + 11.0 / 255, (double)line[1]["lower"], 9);
                var cube = JArray.Parse(p.Read("SeismicCubes").Features.Single().Fields["Histogram"]);
                Assert.Equal(-5 + 10.0 / 255, (double)cube[1]["lower"], 9);
            }
        }
    }
}
