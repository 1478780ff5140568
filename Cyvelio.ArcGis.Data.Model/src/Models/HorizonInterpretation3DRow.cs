using System.Collections.Generic;
using Cyvelio.ArcGis.Data.Model.Geometry;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the HorizonInterpretation3D table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class HorizonInterpretation3DRow : TableRow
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
        /// a list of vertices
        /// </summary>
        public List<Point3D> Points { get; set; }
    }
}
