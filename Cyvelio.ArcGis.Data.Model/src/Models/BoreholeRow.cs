using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Borehole table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public sealed class BoreholeRow : TableRow
    {
        /// <summary>
        ///  The name of the borehole
        /// </summary>
        public string Name;
        /// <summary>
        ///  The UWI [String(100)]  The UWI of the borehole
        /// </summary>
        public string UWI;
        /// <summary>
        ///  Unique Id in Wellhead layer
        /// </summary>
        public int WellheadOID;
        /// <summary>
        ///  Pozid key
        /// </summary>
        public string WellSymbol;
        /// <summary>
        ///  Text describing what type of Well datum is used
        /// </summary>
        public string WellDatumName;
        /// <summary>
        ///  The well datum 
        /// </summary>
        public double WellDatumValue;
        /// <summary>
        ///  The number of points in the geometry
        /// </summary>
        public int SampleCount;
        /// <summary>
        ///  The start MD of the geometry
        /// </summary>
        public double MDAtFirstPoint;
        /// <summary>
        ///  The base MD of the geometry
        /// </summary>
        public double MDAtLastPoint;
        /// <summary>
        ///  The start Z value of the geometry
        /// </summary>
        public double TVDSSAtFirstPoint;
        /// <summary>
        ///  The base Z of the geometry
        /// </summary>
        public double TVDSSAtLastPoint;
        /// <summary>
        ///  START TVDWB
        /// </summary>
        public double TVDAtFirstPoint;
        /// <summary>
        ///  BASE TVDWB
        /// </summary>
        public double TVDAtLastPoint;
        /// <summary>
        ///  Droid key to the active Time Depth Relation of the borehole
        /// </summary>
        public string ActiveTimeDepthRelationDroid;
        /// <summary>
        ///  The minimum x value of the geometry
        /// </summary>
        public double MinX;
        /// <summary>
        ///  The maximum x value of the geometry
        /// </summary>
        public double MaxX;
        /// <summary>
        ///  The minimum y value of the geometry
        /// </summary>
        public double MinY;
        /// <summary>
        ///  The maximum y value of the geometry
        /// </summary>
        public double MaxY;
        /// <summary>
        ///  The minimum z value of the geometry
        /// </summary>
        public double MinZ;
        /// <summary>
        ///  The maximum z value of the geometry
        /// </summary>
        public double MaxZ;
        /// <summary>
        ///  Spud Date of borehole
        /// </summary>
        public DateTime SpudDate;
        /// <summary>
        ///  Operator of borehole
        /// </summary>
        public string Operator;
        /// <summary>
        ///  Cost Value
        /// </summary>
        public double Cost;
        /// <summary>
        ///  Max Inclination
        /// </summary>
        public double MaxInc;
        /// <summary>
        /// These three fields have no size attribute, unlike Comments and Description below.
        /// </summary>
        public string SimulationName;
        public DateTime SimulationExportDate;
        /// <summary>
        /// This is stored as a string, not a bool, so any text value passes through unchanged.
        /// </summary>
        public string IsMainBorehole;
        /// <summary>
        ///  Number of lateral boreholes in main borehole
        /// </summary>
        public int LateralBoreholeCount;
        /// <summary>
        ///  Number of Observed data sets
        /// </summary>
        public int ObservedDataSetCount;
        /// <summary>
        ///  Comments about the borehole
        /// </summary>
        [LengthAttr(4096)]
        public string Comments;
        /// <summary>
        ///  Description of the borehole
        /// </summary>
        [LengthAttr(4096)]
        public string Description;
        /// <summary>
        /// This is excluded from JSON, so it is lost on a serialize and deserialize round trip and
        /// must be set again by the reader.
        /// </summary>
        [JsonIgnore]
        public string MainBoreholeDroid;

        /// <summary>
        /// Represent a point in the dataset
        /// </summary>
        public struct BoreholePoint
        {
            /// <summary>
            /// MD sits alongside Z for every vertex, so each point carries both its position and
            /// its measured depth along the borehole.
            /// </summary>
            public double X;
            public double Y;
            public double Z;
            public double MD;
        }

        /// <summary>
        /// Geometry/points for the dataset
        /// </summary>
        public List<BoreholePoint> Geometry { get; set; }
        
        // ShouldSerialize is a naming convention used by newtonsoft to dynamically
        // determine if a field should be serialized or not.
        public bool ShouldSerializeGeometry()
        {
            // Geometry is written only when IncludeGeometry is true. The flag itself is ignored by
            // JSON and a new row starts with it false, so geometry is left out unless a caller
            // turns it on.
            return IncludeGeometry;
        }

        /// <summary>
        /// A flag to indicate if geometry should be included in exported file
        /// </summary>
        [JsonIgnore]
        public bool IncludeGeometry { get; set; }
    }
}
