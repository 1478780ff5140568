using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the WellTop table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class WellTopRow : TableRow
    {
        /// <summary>
        /// Description
        /// </summary>
        [LengthAttr(4096)]
        public string Description;

        /// <summary>
        /// Comments
        /// </summary>
        [LengthAttr(4096)]
        public string Comments;

        /// <summary>
        /// Borehole OID
        /// </summary>
        public int BoreholeOID;

        /// <summary>
        /// Name of the surface
        /// </summary>
        public string SurfaceName;

        /// <summary>
        /// Unique surface reference
        /// </summary>
        public string SurfaceDroid;

        /// <summary>
        /// X position
        /// </summary>
        public double X;

        /// <summary>
        /// Y Position
        /// </summary>
        public double Y;

        /// <summary>
        /// Z Position
        /// </summary>
        public double Z;

        /// <summary>
        /// Measured depth in well datum
        /// </summary>
        public double MD;

        /// <summary>
        /// TWT
        /// </summary>
        public double TWT;

        /// <summary>
        /// Unique Droid
        /// </summary>
        [JsonIgnore]
        public string BoreholeDroid;
    }
}
