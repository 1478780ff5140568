using System.IO;
using System.Linq;
using System.Xml.Linq;
using Cyvelio.ArcGis.Data.Model.Interfaces;
using Cyvelio.Petrel.ArcGis.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.Commands;
using Cyvelio.Petrel.ArcGis.Exporter.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.PetrelUi;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Petrel.UI.Tools;
using Slb.Ocean.Petrel.Workflow;
using Xunit;

namespace Cyvelio.Tests.Plugin
{
    /// <summary>The module's part of loading, behind the licence check that the host makes first.</summary>
    [Collection("Petrel")]
    public class ModuleTests
    {
        [Fact]
        public void Module_registers_services_integrates_and_disintegrates()
        {
            var module = new GisDataLinkModule();
            module.Initialize();
            Assert.NotNull(CoreSystem.GetService<ExportArguments>());
            Assert.IsType<PetrelArcGisDataAdapter>(CoreSystem.GetService<IArcGisDataAdapter>());

            module.Integrate();
            var process = PetrelSystem.ProcessDiagram.Processes.OfType<ExportProcess>().Last();
            Assert.Equal("ArcGIS exporter", process.Name);
            Assert.Equal(16, process.Image.Width);
            Assert.NotNull(typeof(GisDataLinkPlugin).Assembly.GetManifestResourceStream(new GisDataLinkPlugin().ImageResourceName));
            var format = PetrelSystem.FileFormats.Formats.OfType<TiffFormat>().Last();
            Assert.Equal("Geo Tiff", format.Name);
            Assert.Equal("tif,tiff", format.Extensions);
            Assert.Contains(PetrelSystem.WorkflowEditor.RegisteredWorksteps.Processes.OceanPlugins.Worksteps, w => w is ArcGisExportWorkstep);
            Assert.IsType<ArcGisExportWorkstepUIFactory>(CoreSystem.GetService(new ArcGisExportWorkstep.Args(), typeof(WorkflowEditorUIFactory)));
            Assert.IsType<Window2DTiffExportCommandHandler>(PetrelSystem.CommandManager.Commands[Window2DTiffExportCommandHandler.Id]);
            var manifest = PetrelSystem.HelpService.Manifests.Last();
            Assert.True(File.Exists(manifest.FileName), manifest.FileName);
            Assert.StartsWith("%PDF", File.ReadAllText(manifest.FileName));

            module.IntegratePresentation();
            var menu = Assert.IsType<SimpleCommandContextMenuHandler<Window3D>>(PetrelSystem.ToolService.ContextMenuHandlers.Last());
            Assert.Equal(Window2DTiffExportCommandHandler.Id, menu.Items.Single().CommandId);
            var configuration = XDocument.Parse(PetrelSystem.ConfigurationService.Configurations.Last());
            Assert.Contains(configuration.Descendants(), e => (string)e.Attribute("Id") == Window2DTiffExportCommandHandler.Id);

            module.Disintegrate();
            Assert.DoesNotContain(process, PetrelSystem.ProcessDiagram.Processes);
            module.Dispose();
        }
    }
}
