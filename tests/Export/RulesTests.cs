using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Cyvelio.Petrel.ArcGis.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.PetrelUi;
using Cyvelio.Petrel.ArcGis.Exporter.Utils;
using Slb.Ocean.Petrel.Workflow;
using Xunit;

namespace Cyvelio.Tests.Export
{
    /// <summary>The rules the export run rests on, and the workstep as far as it runs here.</summary>
    [Collection("Petrel")]
    public class RulesTests
    {
        [Fact]
        public void Slice_copies_from_start_to_before_end_and_counts_a_negative_end_from_the_back()
        {
            var source = new float[] { 0, 1, 2, 3, 4, 5 };
            Assert.Equal(new float[] { 1, 2, 3 }, PetrelArcGisDataAdapter.Slice(source, 1, 4));
            Assert.Equal(new float[] { 2, 3, 4 }, PetrelArcGisDataAdapter.Slice(source, 2, -1));
            Assert.Empty(PetrelArcGisDataAdapter.Slice(source, 3, 3));
        }

        [Fact]
        public void Valid_names_replace_invalid_file_name_characters_and_spaces()
        {
            Assert.Equal("Top_A_B", Utilities.GetValidName("Top A/B"));
            Assert.Equal("a_b", Utilities.GetValidName("a\0b"));
        }

        [Fact]
        public void Bounding_box_comes_from_the_statistics_axes_or_is_null()
        {
            using (var p = new TestProject())
            {
                var box = Utilities.GetBoundingBoxFromStatistics(p.Main);
                Assert.Equal(new[] { 500000.0, 6700000, -1075 }, new[] { box.Min.X, box.Min.Y, box.Min.Z });
                Assert.Equal(new[] { 500100.0, 6700000, 25 }, new[] { box.Max.X, box.Max.Y, box.Max.Z });
                Assert.Null(Utilities.GetBoundingBoxFromStatistics(p.Points));
            }
        }

        private static ArcGisExportWorkstep.Args FullArgs() => new ArcGisExportWorkstep.Args
        {
            ArcGisDatabaseDir = "dir", ArcGisDatabaseName = "name.gdb", ArcGisDatabase = "db", FeatureClassPrefix = "P",
            RasterDatasetDir = "raster", SeismicDatasetDir = "seismic", WKID = "23031",
            OnlyNavigation = true, CreateLiveTrace = true, ConvertPolygonToGeopolygon = true
        };

        private static string[] Values(ArcGisExportWorkstep.Args a) => typeof(ArcGisExportWorkstep.Args).GetProperties()
            .Select(prop => prop.Name + "=" + prop.GetValue(a)).ToArray();

        [Fact]
        public void Workstep_validation_reports_an_empty_directory_and_name()
        {
            var step = new ArcGisExportWorkstep();
            var errors = step.ValidateArgumentPackage(new ArcGisExportWorkstep.Args { ArcGisDatabaseName = "" }, new WorkflowContext());
            Assert.Equal(new[] { "Invalid geodatabase storage.", "Invalid geodatabase name." }, errors.Select(e => e.Message));
            Assert.Empty(step.ValidateArgumentPackage(FullArgs(), new WorkflowContext()));
        }

        [Fact]
        public void Workstep_copy_keeps_every_property()
        {
            var copy = new ArcGisExportWorkstep.Args();
            new ArcGisExportWorkstep().CopyArgumentPackage(FullArgs(), copy);
            Assert.Equal(Values(FullArgs()), Values(copy));
        }

        [Fact]
        public void Workstep_args_survive_serialization()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, FullArgs());
            stream.Position = 0;
            var read = (ArcGisExportWorkstep.Args)new BinaryFormatter().Deserialize(stream);
            Assert.Equal(Values(FullArgs()), Values(read));
        }

        [Fact]
        public void Workstep_without_a_licence_throws_and_writes_nothing()
        {
            using (var p = new TestProject())
            {
                var args = FullArgs();
                args.ArcGisDatabaseDir = p.Dir;
                var error = Assert.Throws<WorkstepException>(() => new ArcGisExportWorkstep().InvokeSimple(args));
                Assert.Equal("License missing", error.Message);
                Assert.Empty(Directory.GetFileSystemEntries(p.Dir));
            }
        }
    }
}
