using System;
using System.Runtime.InteropServices;

namespace Cyvelio.Petrel.ArcGis.Exporter.Exporter
{
	/// <summary>
	/// P/Invoke declarations for the native GDAL library; handles are raw pointers and must be
	/// released with GDALClose.
	/// </summary>
	public class Gdal
	{
		[DllImport("gdal203.dll")]
		public static extern void GDALAllRegister();

		[DllImport("gdal203.dll")]
		public static extern IntPtr GDALOpen([MarshalAs(UnmanagedType.LPStr)]  string filename, GDALRWFlag mode);

		[DllImport("gdal203.dll")]
		public static extern int GDALGetRasterXSize(IntPtr hDS);

		[DllImport("gdal203.dll")]
		public static extern int GDALGetRasterYSize(IntPtr hDS);

		[DllImport("gdal203.dll")]

		public static extern int GDALGetRasterCount(IntPtr hDS);
		/// <summary>gdal203.dll: void* GDALGetDriverByName(str pszFormat)</summary>
		[DllImport("gdal203.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr GDALGetDriverByName(string name);

		[DllImport("gdal203.dll")]
		public static extern IntPtr GDALCreate(IntPtr driver,string fileName, int nXSize,int nYSize, int nBands, GDALDataType eBandType, string[] options);

		[DllImport("gdal203.dll")]
		public static extern void GDALClose(IntPtr ds);

		[DllImport("gdal203.dll")]
		public static extern CPLErr GDALSetGeoTransform(IntPtr hDS, double[] padfTransform);

		[DllImport("gdal203.dll")]
		public static extern IntPtr GDALGetRasterBand(IntPtr ds, int bandId);
		
		[DllImport("gdal203.dll")]
		public static extern CPLErr GDALSetRasterNoDataValue(IntPtr band, double dfValue);

		[DllImport("gdal203.dll")]
		public static extern CPLErr GDALSetRasterStatistics(IntPtr band,double pdfMin,double pdfMax,double pdfMean,double pdfStdDev);

		[DllImport("gdal203.dll")]
		public static extern int GDALGetGeoTransform(IntPtr hDS, double[] geoTransform);

		/// <summary>
		/// The returned pointer belongs to the dataset; it must be marshalled to a string and never
		/// freed by the caller.
		/// </summary>
		[DllImport("gdal203.dll")]
		public static extern IntPtr GDALGetProjectionRef(IntPtr hDS);

		[DllImport("gdal203.dll")]
		public static extern CPLErr GDALRasterIO(IntPtr band, GDALRWFlag eRWFlag, int nXOff, int nYOff, int nXSize,
			int nYSize, float[] pData,
			int nBufXSize, int nBufYSize, GDALDataType eBufType, int nPixelSpace, int nLineSpace);
		
		[DllImport("gdal203.dll")]
		public static extern CPLErr GDALSetProjection(IntPtr ds,string proj);

		/// <summary>
		/// The out flag is nonzero only when the band actually stores the value; otherwise the
		/// result is computed or a default.
		/// </summary>
		[DllImport("gdal203.dll")]
		public static extern double GDALGetRasterMinimum(IntPtr band, out int success);

		[DllImport("gdal203.dll")]
		public static extern double GDALGetRasterMaximum(IntPtr band, out int success);

		[DllImport("gdal203.dll")]
		public static extern void GDALComputeRasterMinMax(IntPtr band, int approxOK, double[] minMax);

		public enum CPLErr
		{
			CE_None = 0,
			CE_Debug = 1,
			CE_Warning = 2,
			CE_Failure = 3,
			CE_Fatal = 4,
		}

		public enum GDALRWFlag
		{
			GF_Read = 0,
			GF_Write = 1,
		}

		/// <summary>
		/// GDAL data type enumeration
		/// </summary>
		public enum GDALDataType
		{
			/// <summary>
			/// Unknown or unspecified type
			/// </summary>
			GDT_Unknown = 0,

			/// <summary>
			/// Eight bit unsigned integer
			/// </summary>
			GDT_Byte = 1,

			/// <summary>
			/// Sixteen bit unsigned integer
			/// </summary>
			GDT_UInt16 = 2,

			/// <summary>
			/// Sixteen bit signed integer
			/// </summary>
			GDT_Int16 = 3,

			/// <summary>
			/// Thirty-two bit unsigned integer
			/// </summary>
			GDT_UInt32 = 4,

			/// <summary>
			/// Thirty-two bit signed integer
			/// </summary>
			GDT_Int32 = 5,

			/// <summary>
			/// Thirty-two bit floating point
			/// </summary>
			GDT_Float32 = 6,

			/// <summary>
			/// Sixty-four bit floating point
			/// </summary>
			GDT_Float64 = 7,

			/// <summary>
			/// Complex Int16
			/// </summary>
			GDT_CInt16 = 8,

			/// <summary>
			/// Complex Int32
			/// </summary>
			GDT_CInt32 = 9,

			/// <summary>
			/// Complex Float32
			/// </summary>
			GDT_CFloat32 = 10,

			/// <summary>
			/// Complex Float64
			/// </summary>
			GDT_CFloat64 = 11,

			GDT_TypeCount = 12
		}
	}
}
