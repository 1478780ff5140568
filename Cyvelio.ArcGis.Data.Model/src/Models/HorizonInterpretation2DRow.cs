using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the HorizonInterpretation2D table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class HorizonInterpretation2DRow : TableRow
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
        /// The number of lines in the interpretation.
        /// </summary>
        [JsonIgnore]
        public int NLines;

        /// <summary>
        /// The number of points in the interpretation.
        /// </summary>
        [JsonIgnore]
        public int NPoints;

        /// <summary>
        /// A list of 3d polylines for each polyline
        /// </summary>
        public IEnumerable<Geometry.Polyline3D> Line { get; set; }
    }
}
