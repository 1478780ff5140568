using Cyvelio.ArcGis.Data.Model.Geometry;
using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Seismic Lines table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class SeismicLineRow : SeismicRow
    {
        /// <summary>
        /// Number of traces in the segy file.
        /// </summary>
        public int NoOfTraces;

        /// <summary>
        /// Number of Invalid traces
        /// </summary>
        public int NoOfInvalidTraces;

        /// <summary>
        /// Minimum Sp No
        /// </summary>
        public double SpMin;

        /// <summary>
        /// Maximum SP No
        /// </summary>
        public double SpMax;

        /// <summary>
        /// Spacing between shot point numbers, stored as a double like SpMin and SpMax.
        /// </summary>
        public double SpStep;

        /// <summary>
        /// The geometry (X,Y,Z,Measurement) of the line
        /// </summary>
        public Polyline3D Line { get; set; }

        /// <summary>
        /// List of ShotPoints (vertices)
        /// </summary>
        public double[] ShotPoints { get; set; }

    }
}
