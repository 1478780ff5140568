using System;
using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in a table of a project.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class TableRow
    {
        /// <summary>
        /// The Droid unique GUID for the row
        /// </summary>
        public string Droid;

        /// <summary>
        /// The name of the project the row belongs to
        /// </summary>
        public string Project;

        /// <summary>
        /// The full path to the project
        /// </summary>
        public string ProjectPath;

        /// <summary>
        /// The DateTime the row was last modified
        /// </summary>
        public DateTime LastModified;
    }
}
