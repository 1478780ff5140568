/*
 * A Petrel module that wires the exporter into the application. Initialize registers a shared
 * ExportArguments instance and the Petrel data adapter as CoreSystem services, which Export.Invoke
 * later reads back. Integrate adds the export process, the TIFF file format, the workflow workstep
 * with its UI factory, a command, and a help manifest. IntegratePresentation puts that command on
 * the 3D window context menu and loads the configuration. Disintegrate removes the process.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Cyvelio.ArcGis.Data.Model.Interfaces;
using Cyvelio.Petrel.ArcGis.Exporter.Commands;
using Cyvelio.Petrel.ArcGis.Exporter.Exporter;
using Cyvelio.Petrel.ArcGis.Exporter.PetrelUi;
using Cyvelio.Petrel.ArcGis.Exporter.Resources;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Commands;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Petrel.UI.Tools;
using Slb.Ocean.Petrel.Workflow;

namespace Cyvelio.Petrel.ArcGis.Exporter
{
    [ModuleAppearance(typeof(GisDataLinkModuleApperance))]
    public class GisDataLinkModule : IModule
    {
        /// <summary>
        /// Kept so that Disintegrate removes the same instance that Integrate added.
        /// </summary>
        private Process _wellsExportProcess;

        public void Initialize()
        {
             var dataFolder = Application.UserAppDataPath;
            
            var exportArguments = new ExportArguments();
            // Export.Invoke looks both services up by type, so they must be registered before any
            // export runs.
            CoreSystem.Services.AddService(typeof(ExportArguments), exportArguments);
            CoreSystem.Services.AddService(typeof(IArcGisDataAdapter), new PetrelArcGisDataAdapter());
        }

        public void Integrate()
        {
            _wellsExportProcess = new ExportProcess();
            PetrelSystem.ProcessDiagram.Add(_wellsExportProcess, WellKnownProcessGroups.Plugins.Group);

            PetrelSystem.FileFormats.Add(new TiffFormat());

            var interaction = new ArcGisExportWorkstepUIFactory();
            // Registers the UI factory against the workstep's Args type so the workflow editor can
            // build its editor.
            CoreSystem.Services.AddService(typeof(ArcGisExportWorkstep.Args), typeof(WorkflowEditorUIFactory),
                interaction);
            var editorworkstep = new ArcGisExportWorkstep();
            PetrelSystem.WorkflowEditor.Add(editorworkstep, PetrelSystem.WorkflowEditor.RegisteredWorksteps.Processes.OceanPlugins);


            var commandHandler = new Window2DTiffExportCommandHandler();
            // The command id registered here is the one the 3D window context menu item refers to.
            PetrelSystem.CommandManager.CreateCommand(Window2DTiffExportCommandHandler.Id, commandHandler);
            
            // The help PDF is expected next to the executing assembly.
            var helpFileName = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                "GisDataLinkPluginHelp.pdf");

            var manifest = new PluginHelpManifest(helpFileName) {Text = @"Gis Data Link User Guide"};
            PetrelSystem.HelpService.Add(manifest);
        }

        public void IntegratePresentation()
        {
            // The command appears on the context menu of Window3D.
            var contextHandlers = new SimpleCommandContextMenuHandler<Window3D>(
                false,
                new CommandItem(Window2DTiffExportCommandHandler.Id));

            PetrelSystem.ToolService.AddCommandContextMenuHandler(contextHandlers);
            PetrelSystem.ConfigurationService.AddConfiguration(Resource.Gis_Data_link);
        }

        public void Disintegrate()
        {
            PetrelSystem.ProcessDiagram.Remove(_wellsExportProcess);
        }


        public void Dispose()
        {
        }
    }
}
