using System.Collections.Generic;
using Cyvelio.ArcGis.Data.Model.Geometry;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Seismic Cubes table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class SeismicCubeRow : SeismicRow
    {
        /// <summary>
        /// Minimum Inline
        /// </summary>
        public int InlMin;

        /// <summary>
        /// Maximum Inline
        /// </summary>
        public int InlMax;

        /// <summary>
        /// Inline Step
        /// </summary>
        public int InlStep;

        /// <summary>
        /// Minimum Crossline
        /// </summary>
        public int CrlMin;

        /// <summary>
        /// Maximum Crossline
        /// </summary>
        public int CrlMax;

        /// <summary>
        /// Crossline Step
        /// </summary>
        public int CrlStep;

        /// <summary>
        /// Number of Inlines
        /// </summary>
        public int NInl;

        /// <summary>
        /// Number of Crossline
        /// </summary>
        public int NCrl;

        /// <summary>
        /// Origin X position
        /// </summary>
        public double OriginX;

        /// <summary>
        /// Origin Y position
        /// </summary>
        public double OriginY;

        /// <summary>
        /// List of points defining planned outline of the survey. There should be at least three points, forming a closed polygon (first and last point must be identical) in clock-wise order.
        /// </summary>
        public List<Point3D> Geometry { get; set; }

        /// <summary>
        /// XY position of end of first inline 
        /// </summary>
        public double EndFirstInlineX;

        /// <summary>
        /// XY position of end of first inline 
        /// </summary>
        public double EndFirstInlineY;

        /// <summary>
        /// XY position of end of first crossline 
        /// </summary>
        public double EndFirstCrosslineX;

        /// <summary>
        /// XY position of end of first crossline
        /// </summary>
        public double EndFirstCrosslineY;

        /// <summary>
        /// The original coordinate reference system
        /// </summary>
        [LengthAttr(10000)]
        public string OriginalCRS;

        /// <summary>
        /// XY of position for end of line not on the first crossline
        /// </summary>
        private double inJnX;

        /// <summary>
        /// XY of position for end of line not on the first crossline
        /// </summary>
        private double inJnY;

        /// <summary>
        /// Property for inline value to X and Y
        /// </summary>
        public double InJnX {get{return inJnX;} set{inJnX = value;}}
        /// <summary>
        /// Property for inline value to X and Y
        /// </summary>
        public double InJnY {get{return inJnY;} set{inJnY = value;}}

        /// <summary>
        /// Live Trace Map (LTM)
        /// </summary>
        public byte[] LiveTracesMap {get; set;}

    }
}
