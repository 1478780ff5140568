/*
 * Declares the write side for the same row types the adapter reads. The returned maps chain the
 * calls: WriteWellHeadRows returns a string-to-int map that WriteBoreholeRows takes. The map
 * WriteBoreholeRows returns is the one WriteWellLogRows and WriteWellTopRows take. So wellheads
 * are written first, then boreholes, then logs and tops.
 */
using System.Collections.Generic;
using Cyvelio.ArcGis.Data.Model.Models;

namespace Cyvelio.ArcGis.Data.Model.Interfaces
{
    /// <summary>
    /// Interface for exposing common writing functionality from arcGis.
    ///
    /// This is implemented in the Inspect and the Share layer.
    /// </summary>
    public interface IArcGisDataWriter
    {
        void SetPrefix(string prefix);
        Dictionary<string, int> WriteWellHeadRows(IEnumerable<WellHeadRow> wellHeadRows);
        Dictionary<string, int> WriteBoreholeRows(IEnumerable<BoreholeRow> boreholeRows, Dictionary<string, int> wellHeadOids);
        void WriteWellLogRows(IEnumerable<WellLogRow> wellLogRows, Dictionary<string, int> boreholeOids);
        void WriteWellTopRows(IEnumerable<WellTopRow> wellTopRows, Dictionary<string, int> boreholeOids);
        void WriteSeismicLineRows(IEnumerable<SeismicLineRow> seismicLineRows);
        /// <summary>
        /// Takes the same withNullTraces flag as the adapter's SeismicCubeRows, so a read and the
        /// write that follows it can pass one value.
        /// </summary>
        void WriteSeismicCubeRows(IEnumerable<SeismicCubeRow> seismicCubeRows, bool withNullTraces);
        void WritePointRows(IEnumerable<PointsRow> pointRows);
        void WritePolylineRows(IEnumerable<PolylinesRow> polylineRows);
        void WriteHorizonInterpretation2DRows(IEnumerable<HorizonInterpretation2DRow> h2DRows);
        void WriteHorizonInterpretation3DRows(IEnumerable<HorizonInterpretation3DRow> h3DRows);
        void WriteDictionaryColorTableRows(IEnumerable<DictionaryColorTableRow> discRows);
        void Close();
    }
}
