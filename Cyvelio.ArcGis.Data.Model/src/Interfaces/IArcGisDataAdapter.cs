/*
 * Declares the read side of the data model: each method returns a sequence of one row type,
 * covering boreholes, seismic lines and cubes, well heads, tops and logs, color tables, horizon
 * interpretations, points and polylines.
 */
using System.Collections.Generic;
using Cyvelio.ArcGis.Data.Model.Models;

namespace Cyvelio.ArcGis.Data.Model.Interfaces
{
    /// <summary>
    /// Interface for exposing common functionality from arcgis.
    ///
    /// This is implemented in the Inspect and the Share layer.
    /// </summary>
    public interface IArcGisDataAdapter
    {
        IEnumerable<BoreholeRow> BoreholeRows();
        IEnumerable<SeismicLineRow> SeismicLineRows(string dir, bool onlyNavigation);
        /// <summary>
        /// Callers that omit the range get start 0 and end 100.
        /// </summary>
        IEnumerable<SeismicCubeRow> SeismicCubeRows(bool withNullTraces, int start = 0, int end = 100);
        IEnumerable<WellHeadRow> WellHeadRows();
        IEnumerable<WellTopRow> WellTopRows();
        IEnumerable<WellLogRow> WellLogRows();
        IEnumerable<DictionaryColorTableRow> DictionaryColorTableRows();
        IEnumerable<HorizonInterpretation2DRow> HorizonInterpretation2DRows();
        IEnumerable<HorizonInterpretation3DRow> HorizonInterpretation3DRows();
        IEnumerable<PointsRow> PointRows();
        IEnumerable<PolylinesRow> PolylineRows(bool convertToGeoPolygon);
    }
}
