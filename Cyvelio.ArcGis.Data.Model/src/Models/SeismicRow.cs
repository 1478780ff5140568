using System;
using System.Globalization;

namespace Cyvelio.ArcGis.Data.Model.Models
{
    /// <summary>
    /// Describes a row in the Seismic table.
    /// </summary>
    /// <remarks>
    /// This class is generated. Do not make modifications!
    /// </remarks>
    public class SeismicRow : TableRow
    {
        /// <summary>
        /// Name of the survey
        /// </summary>
        public string Name;

        /// <summary>
        /// Comments about the line
        /// </summary>
        public string Comments;

        /// <summary>
        /// Path to the source segy file
        /// </summary>
        [LengthAttr(1024)]
        public string URL;

        /// <summary>
        /// The file name of the source segy
        /// </summary>
        [LengthAttr(1024)]
        public string SEGYFile;

        /// <summary>
        /// The full textual file header
        /// </summary>
        [LengthAttr(3200)]
        public string TextualFileHeader;

        /// <summary>
        /// Seismic Z Domain. Typically "Time" or "Depth"
        /// </summary>
        public string SeismicZDomain;

        /// <summary>
        /// The unit of the seismic Z values
        /// </summary>
        public string SeismicZUnit;

        /// <summary>
        /// The job id number (not always present) 
        /// </summary>
        public int JobIdNo;

        /// <summary>
        /// The line number (not always present)
        /// </summary>
        public int LineNo;

        /// <summary>
        /// The reel number (not always present)
        /// </summary>
        public int ReelNo;

        /// <summary>
        /// The revision number of the segy format
        /// </summary>
        public int SchemaVersion;

        /// <summary>
        /// Dimension of seag-y file. "2D" or "3D"
        /// </summary>
        public string Dimension;

        /// <summary>
        /// Filesize of the segy file in MB.
        /// </summary>
        public double Filesize_MB;

        /// <summary>
        /// Number of data traces per record
        /// </summary>
        public int NoOfDataTracesPerRec;

        /// <summary>
        /// Number of auxilliary traces per record
        /// </summary>
        public int NoOfAuxTracesPerRec;

        /// <summary>
        /// Sample interval in the segy file
        /// </summary>
        public double SampleInterval;

        /// <summary>
        /// The original (not standard conformant) sample interval (from the trace headers)
        /// </summary>
        public double OrigSampleInterval;

        /// <summary>
        /// Number of samples per trace
        /// </summary>
        public int NoOfSamplesPerTrace;

        /// <summary>
        /// The original number of samples per trace (from the headers)
        /// </summary>
        public int OrigNoOfSamples;

        /// <summary>
        /// The average of all sample values
        /// </summary>
        public double SampleAvg;

        /// <summary>
        /// The Standard Deviation over all the sample values
        /// </summary>
        public double SampleStdDev;

        /// <summary>
        /// the data sample format code for segy (Normally "IBM", "IEEE" or "Byte")
        /// </summary>
        public string DataSampleFormatCode;

        /// <summary>
        /// The CMP (cdp) fold of the file
        /// </summary>
        public int CdpFold;

        /// <summary>
        /// The trace sorting code, describing the gather type. Typically 1 : "CDP" or 4 : "CMP"
        /// </summary>
        public int TraceSortingCode;

        /// <summary>
        /// The minimum sample value
        /// </summary>
        public double SampleMin;

        /// <summary>
        /// Maximum Sample Value
        /// </summary>
        public double SampleMax;

        /// <summary>
        /// Minumum sample value in original sample range (before any scaling) 
        /// </summary>
        public double OrigSampleMin;

        /// <summary>
        /// Maximum sample value in original samplerange (before and scaling)
        /// </summary>
        public double OrigSampleMax;

        /// <summary>
        /// Time offset from the acquisition start time at which the recording starts
        /// </summary>
        public double DelayRecTime;

        /// <summary>
        /// Year of the seismic acquisition
        /// </summary>
        public string Vintage;

        /// <summary>
        /// Name of the seismic survey
        /// </summary>
        public string Survey;

        /// <summary>
        /// This holds the JSON array built by SetHistogram, up to 255000 characters.
        /// </summary>
        [LengthAttr(255000)]
        public string Histogram;

        /// <summary>
        /// Builds a JSON array with one object per entry of count, holding bin index, count, lower
        /// and upper. Bin edges span SampleMin to SampleMax, clamped for integer formats. An empty
        /// array gives "[]".
        /// </summary>
        public void SetHistogram(ulong[] count)
        {
            var min = SampleMin;
            var max = SampleMax;
            
            // special treatment of int types
            if ("Byte" == DataSampleFormatCode)
            {
                // For Byte data the range is clamped to the signed 8-bit limits -128..127, so
                // edges never fall outside what the format can hold.
                min = Math.Max(-128, SampleMin);
                max = Math.Min(127, SampleMax);
            }

            if ("Short" == DataSampleFormatCode)
            {
                // Short data is clamped to the signed 16-bit range in the same way.
                min = Math.Max(-32768, SampleMin);
                max = Math.Min(32767, SampleMax);
            }

            // [
            string listContent = "[";

            // number of bins
            long nCount = count.Length;
            // The step divides by one less than the bin count. For example, -128..127 over 256
            // bins gives step 255/255 = 1, and the last bin starts exactly at max. A single bin
            // spans min to max.
            var binsize = (max - min)/Math.Max(nCount-1, 1);

            for (long i = 0; i < nCount; i++) 
            {
                // Bin i starts at min + i*step. With step 1 and min -128, bin 0 covers -128 to
                // -127.
                var lower   = min + i * binsize;
                var upper   = min + (i+1) * binsize;
                // The invariant culture keeps '.' as the decimal separator, so the JSON stays
                // valid under any locale.
                string d = string.Format(CultureInfo.InvariantCulture, "\"bin\": {0},  \"count\": {1}, \"lower\": {2}, \"upper\": {3}", i,  count[i], lower, upper);
                d = "{" + d + "}";
                // A comma follows every object except the last, so there is no trailing comma in
                // the array.
                if (i < nCount-1)
                {
                    d += ',';
                }

                // The string grows by concatenation once per bin, so cost rises with the bin
                // count.
                listContent += d;
            }

            // ]
            listContent += "]";

            // update histogram property
            Histogram = listContent;
        }

    }

}
