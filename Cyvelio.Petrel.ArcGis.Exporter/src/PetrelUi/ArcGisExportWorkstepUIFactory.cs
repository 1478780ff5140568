/*
 * Gives the workflow editor its dialog by casting the argument package to
 * ArcGisExportWorkstep.Args and building a workstep window from it.
 */
using Slb.Ocean.Petrel.Workflow;
using System.Windows.Forms;

namespace Cyvelio.Petrel.ArcGis.Exporter.PetrelUi
{
    class ArcGisExportWorkstepUIFactory : WorkflowEditorUIFactory
    {
        protected override Control CreateDialogUICore(Workstep workstep, object argumentPackage, WorkflowContext context)
        {
            return ArcGisExporterWindowContext.CreateWorkstepWindow((ArcGisExportWorkstep.Args) argumentPackage);
        }
    }
}
