using System.Collections.Generic;
using Cyvelio.ArcGis.Data.Model.Geometry;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Polylines table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class PolylinesRow : TableRow
    {
        /// <summary>
        /// The name of the project 
        /// </summary>
        public string Name;

        /// <summary>
        /// The domain name of the project (time or depth)
        /// </summary>
        public string Domain;

        /// <summary>
        /// LineType. Can be eg: SeismicNavigation, Horizon, SeismicRegional
        /// </summary>
        public string LineType;

        /// <summary>
        /// a list of a list of lines (poly lines)
        /// </summary>
        public List<List<Point3D>> Lines { get; set; }
    }
}
