/*
 * Passes a shared Geodatabase handle, a table-name prefix and a WKID to one static table writer
 * per kind of row. DatabaseName must be set before any write, because setting it is what opens or
 * creates the handle. Wellhead OIDs feed the borehole writer, and borehole OIDs feed the well log
 * and well top writers, so those writes must run in that order.
 */
using Esri.FileGDB;
using Cyvelio.ArcGis.Data.Model.Interfaces;
using Cyvelio.ArcGis.Data.Model.Models;
using Cyvelio.FileGdb.Writer.TableWriters;
using System.Collections.Generic;

namespace Cyvelio.FileGdb.Writer
{
    public class ArcGisDataFileGdbWriter : IArcGisDataWriter
    {
        /// <summary>
        /// Read at each write; CreateOrOpenTable turns prefix P and table Boreholes into
        /// P_Boreholes, and a null or empty prefix leaves the name as it is.
        /// </summary>
        private string _prefix;

        public void SetPrefix(string prefix)
        {
            _prefix = prefix;
        }

        private string _databaseName;
        private Geodatabase _geoDb;
        public string DatabaseName
        {
            get => _databaseName;
            // An existing directory is opened as a geodatabase, and any other path is created.
            // Setting this again closes the earlier handle before replacing it.
            set
            {
                _geoDb?.Close();
                _databaseName = value;
                if (System.IO.Directory.Exists(value))
                    _geoDb = Geodatabase.Open(_databaseName);
                else
                    _geoDb = Geodatabase.Create(_databaseName);
            }
        }

        public void Close()
        {
            _geoDb?.Close();
        }

        /// <summary>
        /// Becomes the spatial reference of each new shape field; a table that already exists is
        /// opened with the reference it already has.
        /// </summary>
        public int Wkid { get; set; }

        public ArcGisDataFileGdbWriter()
        {
            _geoDb = null;
        }

        /// <summary>
        /// Returns a map from wellhead Droid to OID, which is the input WriteBoreholeRows expects.
        /// </summary>
        public Dictionary<string, int> WriteWellHeadRows(IEnumerable<WellHeadRow> wellHeadRows)
        {
            return WellHeadWriter.Write(_geoDb, wellHeadRows, _prefix, Wkid);
        }

        /// <summary>
        /// Every MainBoreholeDroid must be a key of wellHeadOids; returns a map from borehole Droid
        /// to OID.
        /// </summary>
        public Dictionary<string, int> WriteBoreholeRows(IEnumerable<BoreholeRow> rows, Dictionary<string, int> wellHeadOids)
        {
            return BoreholeWriter.Write(_geoDb, rows, wellHeadOids, _prefix, Wkid);
        }

        public void WriteWellLogRows(IEnumerable<WellLogRow> rows, Dictionary<string, int> boreholeOids)
        {
            WellLogWriter.Write(_geoDb, rows, boreholeOids, _prefix, Wkid);
        }

        public void WriteWellTopRows(IEnumerable<WellTopRow> rows, Dictionary<string, int> boreholeOids)
        {
            WellTopWriter.Write(_geoDb, rows, boreholeOids, _prefix, Wkid);
        }

        public void WriteHorizonInterpretation2DRows(IEnumerable<HorizonInterpretation2DRow> rows)
        {
            HorizonInterpretation2DWriter.Write(_geoDb, rows, _prefix, Wkid);
        }

        public void WriteHorizonInterpretation3DRows(IEnumerable<HorizonInterpretation3DRow> rows)
        {
            HorizonInterpretation3DWriter.Write(_geoDb, rows, _prefix, Wkid);
        }

        public void WritePointRows(IEnumerable<PointsRow> rows)
        {
            PointsWriter.Write(_geoDb, rows, _prefix, Wkid);
        }

        public void WriteSeismicLineRows(IEnumerable<SeismicLineRow> rows)
        {
            SeismicLineWriter.Write(_geoDb, rows, _prefix, Wkid);
        }

        /// <summary>
        /// When withNullTraces is true, the row's stored outline is used; when false, the outline
        /// is built from LiveTracesMap in native code.
        /// </summary>
        public void WriteSeismicCubeRows(IEnumerable<SeismicCubeRow> rows, bool withNullTraces)
        {
            SeismicCubeWriter.Write(_geoDb, rows, _prefix, withNullTraces, Wkid);
        }

        public void WritePolylineRows(IEnumerable<PolylinesRow> rows)
        {
            PolylinesWriter.Write(_geoDb, rows, _prefix, Wkid);
        }

        public void WriteDictionaryColorTableRows(IEnumerable<DictionaryColorTableRow> rows)
        {
            DictionaryColorTableWriter.Write(_geoDb, rows, _prefix, Wkid);
        }
    }
}
