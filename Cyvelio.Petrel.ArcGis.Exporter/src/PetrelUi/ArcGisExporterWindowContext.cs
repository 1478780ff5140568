/*
 * Builds the exporter window, in process or workflow mode, as a WPF ExportDataView hosted inside a
 * Windows Forms ElementHost. The view model's Close command closes whichever form holds that host.
 */
using Cyvelio.Petrel.ArcGis.Exporter.Views;
using Cyvelio.Petrel.ArcGis.Exporter.ViewModels;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace Cyvelio.Petrel.ArcGis.Exporter.PetrelUi
{
	internal class ArcGisExporterWindowContext
	{
		public static Control CreateProcessWindow()
		{
			return CreateMainWindowCore(new WellsExportViewModel(WellsExportViewModel.WindowMode.Process));
		}

		public static Control CreateWorkstepWindow(ArcGisExportWorkstep.Args args)
		{
			return CreateMainWindowCore(new WellsExportViewModel(WellsExportViewModel.WindowMode.Workflow, args));
		}

		private static Control CreateMainWindowCore(WellsExportViewModel wpfViewModel)
		{
			var view = new ExportDataView { DataContext = wpfViewModel };
			// The 800 by 550 minimum size keeps the WPF view from being shrunk below that by the
			// form.
			ElementHost modelHost = new ElementHost { Child  = view, MinimumSize =  new System.Drawing.Size(800, 550)};

			wpfViewModel.Close = new DelegateCommand((object p) =>
			{
				// Finds the form when the command runs, not when the window is built. If the host
				// has no parent form, Close does nothing.
				Form parentForm = modelHost.FindForm();
				if (parentForm != null)
				{
					parentForm.Close();
				}
			});

			modelHost.BackColorTransparent = true;

			return modelHost;
		}
	}
}
