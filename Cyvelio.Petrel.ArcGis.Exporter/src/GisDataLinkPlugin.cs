/*
 * Describes the plugin to the Ocean host: display metadata, its identity, its trust and the
 * modules it contributes. The License attribute ties the plugin to a license feature, and the
 * command handler checks HasPluginLicense against this type before it enables or runs the TIFF
 * export. Modules yields exactly one ModuleReference, to GisDataLinkModule.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Slb.Ocean.Petrel;
using Slb.Ocean.Petrel.Basics;
using Slb.Ocean.Petrel.DomainObject;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Petrel.UI;
using Slb.Ocean.Petrel.UI.Visualization3D;
using Slb.Ocean.Petrel.Workflow;
using Slb.Ocean.Core;
using Slb.Ocean.Geometry;
using Slb.Ocean.Petrel.Contexts;

namespace Cyvelio.Petrel.ArcGis.Exporter
{
    [License("OCEAN_GCP_GDL")]
    public class GisDataLinkPlugin : Slb.Ocean.Core.Plugin
    {
        public override string AppVersion
        {
            get
            {
                return "2024.1";
            }
        }

        public override string Author
        {
            get
            {
                return "Cyvelio";
            }
        }

        public override string Contact
        {
            get
            {
                return "support@gisdatalink.example";
            }
        }

        public override IEnumerable<PluginIdentifier> Dependencies
        {
            get
            {
                // No dependencies are declared, and callers receive null rather than an empty
                // sequence.
                return null;
            }
        }

        public override string Description
        {
            get
            {
                return "Transfer data from Petrel to ArcGIS";
            }
        }

        public override string ImageResourceName
        {
            get
            {
                return "Cyvelio.Petrel.ArcGis.Exporter.Resources.logo.png";
            }
        }

        public override Uri PluginUri
        {
            get
            {
                return new Uri("https://www.gisdatalink.example");
            }
        }

        public override IEnumerable<ModuleReference> Modules
        {
            get
            {
                // Because this is an iterator, Modules is evaluated lazily and builds a new
                // one-element sequence on each enumeration.
                yield return new ModuleReference(typeof(GisDataLinkModule));
            }
        }

        public override PluginIdentifier PluginId
        {
            get
            {
                // The identifier pairs the type's full name with the assembly version, so a new
                // assembly version gives a new PluginId.
                return new PluginIdentifier(typeof(GisDataLinkPlugin).FullName, typeof(GisDataLinkPlugin).Assembly.GetName().Version);
            }
        }

        public override ModuleTrust Trust
        {
            get
            {
                // A new ModuleTrust with the same fixed publisher name and token string is
                // constructed on every read.
                return new ModuleTrust("Cyvelio", "90f10ff7145f074c");
            }
        }

        public override string Name
        {
            get
            {
                return "GIS Data Link";
            }
        }
    }
}
