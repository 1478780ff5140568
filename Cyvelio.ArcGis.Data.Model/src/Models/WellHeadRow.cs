using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Wellhead table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class WellHeadRow : TableRow
    {
        /// <summary>
        /// The name of the wellhead
        /// </summary>
        public string Name;
        /// <summary>
        /// The original CRS of the set location
        /// </summary>
        public string OriginalCrs;
        /// <summary>
        /// The surface X point of the wellhead
        /// </summary>
        public double SurfaceX;
        /// <summary>
        /// The surface Y point of the wellhead
        /// </summary>
        public double SurfaceY;
        /// <summary>
        /// The latitude of the wellhead
        /// </summary>
        public string Latitude;
        /// <summary>
        /// The longitude of the wellhead
        /// </summary>
        public string Longitude;
        /// <summary>
        /// Ground level uncertainty
        /// </summary>
        public double UncertaintyGroundLevel;
        /// <summary>
        /// Radius uncertainty
        /// </summary>
        public double UncertaintyRadius;
        /// <summary>
        /// Factor uncertainty
        /// </summary>
        public double UncertaintyStandardDeviationFactor;

        /// <summary>
        /// The surface z point of the wellhead.  
        /// </summary>
        private double _surfaceZ;

        /// <summary>
        /// The surface z point of the wellhead
        /// </summary>
        public double SurfaceZ {get{return _surfaceZ;} set{_surfaceZ = value;}}
    }
}
