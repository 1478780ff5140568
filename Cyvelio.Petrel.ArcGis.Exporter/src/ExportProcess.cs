/*
 * Registers the ArcGIS export as a named workflow process with fixed display text and the plugin
 * logo as its image. It implements IAppearance through constant Text and Image values and two
 * change events with protected raise helpers. Its user interface is not built here but is taken
 * from the exporter window context.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Petrel.Workflow;

namespace Cyvelio.Petrel.ArcGis.Exporter
{
    class ExportProcess : Process, IAppearance
    {
        /// <summary>
        /// The base Process is named from ProcessName, so the registered name always matches that
        /// static property.
        /// </summary>
        public ExportProcess() : base(ProcessName)
        {

        }

        public static string ProcessName
        {
            get
            {
                return "ArcGIS exporter";
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        protected void RaiseTextChanged()
        {
            this.TextChanged?.Invoke(this, new TextChangedEventArgs(this));
        }

        public string Text
        {
            get
            {
                return "Export data to ArcGIS geodatabase";
            }
        }

        public event EventHandler<ImageChangedEventArgs> ImageChanged;

        protected void RaiseImageChanged()
        {
            this.ImageChanged?.Invoke(this, new ImageChangedEventArgs(this));
        }

        public System.Drawing.Bitmap Image
        {
            get
            {
                return Resources.Resource.logo;
            }
        }

        /// <summary>
        /// The process panel comes from PetrelUi.ArcGisExporterWindowContext.
        /// </summary>
        protected override Control CreateUICore()
        {
            return PetrelUi.ArcGisExporterWindowContext.CreateProcessWindow();
        }
    }
}
