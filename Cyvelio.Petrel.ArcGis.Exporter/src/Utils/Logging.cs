/*
 * Writes a message to Petrel's output window with the local time appended, e.g. "Export done on
 * 3:05:09 PM."
 */
using System;
using Slb.Ocean.Petrel;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
    public static class Logging
    {
        public static void ExportLog(string msg)
        {
            var now = DateTime.Now;
            var time = now.ToString("h:mm:ss tt");
            PetrelLogger.InfoOutputWindow(msg + " on " + time + ".");
        }
    }
}
