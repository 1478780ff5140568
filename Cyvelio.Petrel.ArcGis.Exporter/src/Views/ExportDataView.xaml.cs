using System.Windows.Controls;

namespace Cyvelio.Petrel.ArcGis.Exporter.Views
{
    /// <summary>
    /// The exporter window: the data tree, the export options and Apply, OK and Cancel.
    /// </summary>
    public partial class ExportDataView : UserControl
    {
        public ExportDataView()
        {
            this.InitializeComponent();
        }
    }
}
