using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the WellLog table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class WellLogRow : TableRow
    {

        /// <summary>
        /// Name of log
        /// </summary>
        public string LogName;

        /// <summary>
        /// uniqueid in borehole database
        /// </summary>
        public int BoreholeOID;

        /// <summary>
        /// LogType
        /// </summary>
        public string LogType;

        /// <summary>
        /// LogTemplate
        /// </summary>
        public string Template;

        /// <summary>
        /// Unit
        /// </summary>
        public string Unit;

        /// <summary>
        /// Synthetic
        /// </summary>
        public string Synthetic;

        /// <summary>
        /// TimeLog
        /// </summary>
        public string TimeLog;

        /// <summary>
        /// DerivedLog
        /// </summary>
        public string DerivedLog;

        /// <summary>
        /// Number of points in the curve
        /// </summary>
        public int SampleCount;

        /// <summary>
        /// Start MD for the curve
        /// </summary>
        public double StartMD;

        /// <summary>
        /// Base MD for the curve
        /// </summary>
        public double BaseMD;

        /// <summary>
        /// Minimum Z (for the logs MD values)
        /// </summary>
        public double MinZ;

        /// <summary>
        /// Maximum Z (for the logs MD values)
        /// </summary>
        public double MaxZ;

        /// <summary>
        /// Average MD increment (step)
        /// </summary>
        public double AverageMDIncrement;

        /// <summary>
        /// DictionaryColorTableDroid
        /// </summary>
        public string DictionaryColorTableDroid;

        /// <summary>
        /// Comments
        /// </summary>
        [LengthAttr(4096)]
        public string Comments;

        /// <summary>
        /// Description
        /// </summary>
        [LengthAttr(4096)]
        public string Description;

        /// <summary>
        /// Borehole Droid key
        /// </summary>
        [JsonIgnore]
        public string BoreholeDroid;

        /// <summary>
        /// Represents a LogPoint
        /// </summary>
        public struct LogPoint
        {
            /// <summary>
            /// A log sample pairs a curve Value with its measured depth MD and the XY location at
            /// that depth.
            /// </summary>
            public double X;
            public double Y;
            public double MD;
            public double Value;
        }

        /// <summary>
        /// List of points
        /// </summary>
        public List<LogPoint> LogPoints { get; set; }
    }
}
