/*
 * Supplies the display name, description, embedded logo resource and module address that describe
 * the plugin to Petrel.
 */
namespace Cyvelio.Petrel.ArcGis.Exporter
{
    using System;
    using Slb.Ocean.Core;

    internal class GisDataLinkModuleApperance : IModuleAppearance
    {
        public string DisplayName => "Gis Data Link";

        public string Description => "Gis Data Link";

        public string ImageResourceName => "Cyvelio.Petrel.ArcGis.Exporter.Resources.logo.png";

        public Uri ModuleUri => new Uri("https://www.gisdatalink.example");
    }
}
