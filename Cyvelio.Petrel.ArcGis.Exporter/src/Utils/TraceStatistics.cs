using System;
using Slb.Ocean.Basics;
using Slb.Ocean.Petrel.DomainObject.Seismic;
using Slb.Ocean.Core;

namespace Cyvelio.Petrel.ArcGis.Exporter.Utils
{
	/// <summary>
	/// This class computes various SEGY header statistics.
	/// <p>
	/// Specifically, it computes:
	/// <ul>
	/// <li>Minimum trace sample
	/// <li>Maximum trace sample
	/// <li>Average trace sample value
	/// <li>A histogram classifying trace sample values into 1 of 256 bins
	/// <li>Standard deviation of trace sample values
	/// </ul>
	/// </p>
	/// </summary>
	public class TraceStatistics {
		/// <summary>
		/// The minimum trace sample
		/// </summary>
		public Single sampleMin = Single.MaxValue;
		
		/// <summary>
		/// The maximum trace sample
		/// </summary>
		public Single sampleMax = Single.MinValue;
		
		/// <summary>
		/// The histogram that assigns each trace a value from 0 - 255
		/// </summary>
		public UInt64[] count = new UInt64[255 + 1];
		
		/// <summary>
		/// Computes the average trace sample value.
		/// </summary>
		/// <returns>average trace sample value</returns>
		public Single average() {
			// With no samples, total is 0 and the division gives NaN.
			return Convert.ToSingle(sum1/total);
		}
		
		/// <summary>
		/// Computes the standard deviation of all trace sample values.
		/// </summary>
		/// <returns>standard deviation</returns>
		public Single stdDev() {
			// Uses the n - 1 sample divisor; with one sample the divisor is 0. Valid only after
			// the second pass over all traces.
			Double divisor = total - 1;
			return Convert.ToSingle(Math.Sqrt(sum2/divisor));
		}
		
		/// <summary>
		/// Total number of trace samples across all traces
		/// </summary>
		public UInt64 total;
		
		/// <summary>
		/// Sum of all trace samples across all traces
		/// </summary>
		private double sum1;
		
		/// <summary>
		/// Sum of squares of all trace samples across all traces
		/// </summary>
		private double sum2;
		
		/// <summary>
		/// First pass over trace samples.  In this pass, the extrema (minimum and maximum) of
		/// trace samples are determined.  Additionally, the sum and total is computed which
		/// will later be used to compute the average trace sample value.
		/// <p>
		/// This method will be called once per SEGY record (trace).
		/// </p>
		/// </summary>
		/// <param name="trace"></param>
		public void ProcessTrace1stPass(ITrace trace) {
			// NaN samples are skipped, so total counts only defined samples.
			int length = trace.Length;
			for (int k = 0; k < length; k++) {
				float sample = trace[k];
				if (!Single.IsNaN(sample)) {
					sampleMin = Math.Min(sampleMin, sample);
					sampleMax = Math.Max(sampleMax, sample);
					sum1 += sample;
					total++;
				}
			}
		}
		
		/// <summary>
		/// Second pass over trace samples.  In this pass, we can classify each sample into
		/// one of 256 different possible values. Additionally, we can compute the standard
		/// deviation now that we know the average (from the first pass).
		/// <p>
		/// This method will be called once per SEGY record (trace).
		/// </p>
		/// </summary>
		/// <param name="trace"></param>
		public void ProcessTrace2ndPass(ITrace trace) {
			// The first pass must be complete over every trace before this runs, since the average
			// and the range come from it.
			Single avg = average();
			// Divides the range into 255 steps, e.g. min 0 and max 510 give a scale of 2, so a
			// sample of 255 goes to bin 128 after rounding.
			Single scale = (sampleMax - sampleMin)/255f;
			int length = trace.Length;
			for (int k = 0; k < length; k++) {
				Single sample = trace[k];
				if (!Single.IsNaN(sample)) {
					// Convert.ToInt32 rounds to the nearest integer with ties to even, so the
					// maximum lands exactly in bin 255. With one value throughout, the scale is 0
					// and every sample goes to bin 0.
					int index = scale == 0 ? 0 : Convert.ToInt32((sample - sampleMin)/scale);
					count[index]++;
					sum2 += (sample - avg) * (sample - avg);
				}
			}
		}
	}
}
