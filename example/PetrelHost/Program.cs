/*
 * Runs the plug-in outside Petrel: it prints its name and versions, checks its licence, then
 * creates and starts each listed module in list order, and it returns 0 whether or not the licence
 * is granted.
 */
using System;
using System.Linq;
using Cyvelio.Petrel.ArcGis.Exporter;
using Slb.Ocean.Core;
using Slb.Ocean.Petrel;

namespace PetrelHost
{
    /// <summary>
    /// Loads the plug-in as Petrel does: its licence first, and only when granted its modules'
    /// Initialize, Integrate and IntegratePresentation.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var plugin = new GisDataLinkPlugin();
            Console.WriteLine($"{plugin.Name} {plugin.AppVersion} ({plugin.PluginId.Version})");

            // Single throws unless the plug-in class itself carries exactly one LicenseAttribute;
            // it is read only for the refusal message.
            var license = plugin.GetType().GetCustomAttributes(typeof(LicenseAttribute), false).Cast<LicenseAttribute>().Single();
            if (!PetrelSystem.LicensingService.HasPluginLicense(plugin.GetType()))
            {
                Console.WriteLine($"No licence {license.FeatureName} for {plugin.Name}: the plug-in is not loaded.");
                return 0;
            }

            foreach (var reference in plugin.Modules)
            {
                // Made through its parameterless constructor; one module gets all three calls
                // before the next module is created.
                var module = (IModule)Activator.CreateInstance(reference.ModuleType);
                module.Initialize();
                module.Integrate();
                module.IntegratePresentation();
                Console.WriteLine($"Loaded module {reference.ModuleType.Name}.");
            }

            return 0;
        }
    }
}
