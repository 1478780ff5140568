using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cyvelio.Petrel.ArcGis.Exporter.Commands;
using Cyvelio.Petrel.ArcGis.Exporter.Exporter;
using Cyvelio.Tests.Export;
using OIV.Inventor;
using Slb.Ocean.Petrel.Contexts;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.IO;
using Slb.Ocean.Petrel.UI;
using Xunit;

namespace Cyvelio.Tests.Tiff
{
    /// <summary>The Geo Tiff file format and the 2D-window command, their TIFFs read back through GDAL.</summary>
    [Collection("Petrel")]
    public class TiffTests
    {
        [Fact]
        public void Import_makes_a_surface_of_each_single_band_file_and_skips_the_others()
        {
            using (var p = new TestProject())
            {
                var good = Path.Combine(p.Dir, "Top Chalk.tif");
                var threeBands = Path.Combine(p.Dir, "rgb.tif");
                GdalRead.WriteRaster(good, 3, 2, new double[] { 1000, 25, 0, 5000, 0, -25 }, new double[] { 1, 5 }, new float[] { 1, 2, 3, 4, 5, 6 });
                GdalRead.WriteRaster(threeBands, 1, 1, new double[] { 0, 1, 0, 0, 0, -1 }, new double[] { 0, 1 }, new[] { 0f }, new[] { 0f }, new[] { 0f });
                var target = new Collection { Name = "Imported" };

                var format = new TiffFormat();
                Assert.True(format.CanImportFiles(target));
                FileFormatResult result = null;
                var boxes = TestProject.ClosingDialogs(() => result = format.ImportFiles(new[] { Path.Combine(p.Dir, "missing.tif"), threeBands, good }, target));

                Assert.Equal(2, boxes);
                Assert.Same(FileFormatResult.Successful, result);
                var surface = target.StructuredSurfaces.Single();
                Assert.Equal("Top Chalk", surface.Name);
                var sample = surface.Samples.Single(s => s.Index.I == 1 && s.Index.J == 1);
                Assert.Equal(new[] { 1025.0, 4975, 5 }, new[] { sample.Position.X, sample.Position.Y, sample.Position.Z });
                // 6 lies beyond the band's maximum.
                var beyond = surface.Samples.Single(s => s.Index.I == 2 && s.Index.J == 1);
                Assert.Equal(new[] { 1050.0, 4975 }, new[] { beyond.Position.X, beyond.Position.Y });
                Assert.True(double.IsNaN(beyond.Position.Z));
                Assert.Equal(6, surface.Samples.Count);
                Assert.Equal(5, surface.Samples.Count(s => !double.IsNaN(s.Position.Z)));

                // Without stored statistics the file's own no-data cells are still left out.
                var plain = Path.Combine(p.Dir, "plain.tif");
                GdalRead.WriteRaster(plain, 2, 1, new double[] { 0, 1, 0, 0, 0, -1 }, null, new[] { 3f, -9999f });
                GdalRead.SetNoData(plain, -9999);
                format.ImportFiles(new[] { plain }, target);
                Assert.Equal(new[] { false, true }, target.StructuredSurfaces.Last().Samples.Select(s => double.IsNaN(s.Position.Z)));
            }
        }

        [Fact]
        public void Surface_exports_to_a_georeferenced_float_tiff_with_statistics()
        {
            using (var p = new TestProject())
            {
                var file = Path.Combine(p.Dir, "surface.tif");
                Assert.Same(FileFormatResult.Successful, new TiffFormat().ExportFile(file, p.Surface));

                var raster = GdalRead.ReadRaster(file);
                Assert.Equal(new[] { 3, 2, 1 }, new[] { raster.Width, raster.Height, raster.Bands });
                Assert.Equal(new[] { 500000.0, 50, 0, 6700000, 0, 25 }, raster.GeoTransform.Select(v => Math.Round(v, 9)));
                Assert.Contains("ED50 / UTM zone 31N", raster.Projection);
                Assert.Equal(float.MaxValue, raster.NoData);
                Assert.Equal(new[] { 1000f, 1020f, 1040f, 1010f, float.MaxValue, 1050f }, raster.Values[0]);
                Assert.Equal(new[] { 1000.0, 1050, 1024, Math.Round(Math.Sqrt(344), 9) },
                    new[] { "MINIMUM", "MAXIMUM", "MEAN", "STDDEV" }.Select(k => Math.Round(double.Parse(raster.Statistics[k], CultureInfo.InvariantCulture), 9)));
            }
        }

        [Fact]
        public void Seismic_line_exports_one_column_a_trace_and_anything_else_fails()
        {
            using (var p = new TestProject())
            {
                var format = new TiffFormat();
                var file = Path.Combine(p.Dir, "line.tif");
                Assert.Same(FileFormatResult.Successful, format.ExportFile(file, p.Line));
                var raster = GdalRead.ReadRaster(file);
                Assert.Equal(new[] { 4, 3, 1 }, new[] { raster.Width, raster.Height, raster.Bands });
                Assert.Equal(new[] { 1f, 4f, 7f, 10f }, raster.Values[0].Take(4));

                Assert.Same(FileFormatResult.Failed, format.ExportFile(Path.Combine(p.Dir, "points.tif"), p.Points));
                p.Line.SeismicLine2DCollection.IsStorageGood = false;
                Assert.Same(FileFormatResult.Failed, format.ExportFile(Path.Combine(p.Dir, "bad.tif"), p.Line));
                Assert.False(File.Exists(Path.Combine(p.Dir, "bad.tif")));
            }
        }

        private static Window3D Window()
        {
            var snapshot = new Bitmap(40, 20);
            using (var g = Graphics.FromImage(snapshot))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, 40, 10);
            }

            var window = new Window3D { Is2D = true, Snapshot = snapshot };
            window.Camera3D.position.Value = new SbVec3f(500000, 6700000, 0);
            window.Camera3D.ViewVolume = new SbViewVolume { Width = 100, Height = 50 };
            return window;
        }

        [Fact]
        public void Window_command_needs_a_licence()
        {
            using (var p = new TestProject())
            {
                var command = new Window2DTiffExportCommandHandler();
                var context = new Context { ActiveWindow = Window() };
                Assert.False(command.CanExecute(context));
                Assert.Equal(0, TestProject.ClosingDialogs(() => command.Execute(context)));
                Assert.Empty(Directory.GetFileSystemEntries(p.Dir));
            }
        }

        [Fact]
        public void Window_snapshot_exports_to_a_three_band_tiff_spanning_the_view()
        {
            using (var p = new TestProject())
            {
                var file = Path.Combine(p.Dir, "window.tiff");
                using (var format = new TiffFormat())
                    Assert.Same(FileFormatResult.Successful, format.ExportWindow3D(file, Window()));

                var raster = GdalRead.ReadRaster(file);
                Assert.Equal(new[] { 40, 20, 3 }, new[] { raster.Width, raster.Height, raster.Bands });
                Assert.Equal(new[] { 499900.0, 200.0 / 39, 0, 6700025, 0, -50.0 / 19 }, raster.GeoTransform.Select(v => Math.Round(v, 9)), new RoundedComparer());
                // Row 0 is the top of the snapshot: red there, blue at the bottom.
                Assert.Equal(new[] { 255f, 0f, 0f }, raster.Values.Select(band => band[0]));
                Assert.Equal(new[] { 0f, 0f, 255f }, raster.Values.Select(band => band[40 * 19]));
                Assert.Contains("ED50 / UTM zone 31N", raster.Projection);

                // A view of negative coordinates keeps its signs.
                var west = Window();
                west.Camera3D.position.Value = new SbVec3f(-1000, -2000, 0);
                using (var format = new TiffFormat())
                    Assert.Same(FileFormatResult.Successful, format.ExportWindow3D(file, west));
                var transform = GdalRead.ReadRaster(file).GeoTransform;
                Assert.Equal(new[] { -1100.0, -1975 }, new[] { transform[0], transform[3] });
            }
        }

        private class RoundedComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
            public int GetHashCode(double obj) => 0;
        }
    }
}
