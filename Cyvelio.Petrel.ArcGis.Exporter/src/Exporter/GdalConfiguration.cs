/*
 * Registers all GDAL drivers once, using a static flag to skip later calls.
 */
namespace Cyvelio.Petrel.ArcGis.Exporter.Exporter
{
	public static class GdalConfiguration
	{
		private static bool _configuredGdal;
		public static void ConfigureGdal()
		{
			if (_configuredGdal) return;
			Gdal.GDALAllRegister();
			_configuredGdal = true;
		}
	}
}
