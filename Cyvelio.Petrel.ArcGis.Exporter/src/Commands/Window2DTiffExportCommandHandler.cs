/*
 * Exports the active 2D view to a TIFF file, but only when the plugin's license is present.
 * CanExecute enables the command only for licensed sessions whose active window is a Window3D in
 * 2D mode. Execute checks the license again, asks for a file name, and passes the window to a
 * disposable TiffFormat exporter.
 */
using System.Windows.Forms;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Commands;
using Slb.Ocean.Petrel.Contexts;
using Slb.Ocean.Petrel.UI;


namespace Cyvelio.Petrel.ArcGis.Exporter.Commands
{
    class Window2DTiffExportCommandHandler : SimpleCommandHandler
    {
        public const string Id = "Cyvelio.Petrel.Arcgis.Window2DTiffExportCommandHandler";

        public override bool CanExecute(Context context)
        {
            if (!PetrelSystem.LicensingService.HasPluginLicense(typeof(GisDataLinkPlugin)))
            {
                return false;
            }

            var window = context.GetActiveWindow() as Window3D;

            return window != null && window.Is2D;
        }

        public override void Execute(Context context)
        {
            // Execute repeats the license check instead of relying on CanExecute, and returns
            // without any output when no license is found.
            if (!PetrelSystem.LicensingService.HasPluginLicense(typeof(GisDataLinkPlugin)))
            {
                return;
            }

            PetrelLogger.InfoOutputWindow("Window2D tiff export.");

            var window = context.GetActiveWindow() as Window3D;

            // Unlike CanExecute, this path does not test Is2D, so any active Window3D gets
            // exported.
            if (window == null)
            {
                return;
            }

            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Tiff files (*.tiff)|*.tiff|All files (*.*)|*.*",
                FilterIndex = 1,
                RestoreDirectory = true
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The using block disposes the exporter after the single export, even if
                // ExportWindow3D throws; a cancelled dialog skips the export entirely.
                using (var exporter = new Exporter.TiffFormat())
                {
                    exporter.ExportWindow3D(saveFileDialog.FileName, window);
                }
            }
        }
    }
}
