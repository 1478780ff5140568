/*
 * Imports and exports GeoTIFF rasters for Petrel through GDAL's native API. Import turns each
 * single-band file into a structured surface, placing samples by the file's geotransform. Export
 * writes height-field surfaces and 2D seismic lines as one Float32 band, and a 3D window snapshot
 * as three colour bands. Every writer marks float.MaxValue as no-data. GetData fills unsampled
 * surface cells with that same value, so they read as gaps. The constructor configures GDAL before
 * any of these native calls can run.
 */
namespace Cyvelio.Petrel.ArcGis.Exporter.Exporter
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using OIV.Inventor;
    using Slb.Ocean.Basics;
    using Slb.Ocean.Core;
    using Slb.Ocean.Coordinates;
    using Slb.Ocean.Geometry;
    using Slb.Ocean.Petrel;
    using Slb.Ocean.Petrel.DomainObject;
    using Slb.Ocean.Petrel.DomainObject.DataTransfer;
    using Slb.Ocean.Petrel.DomainObject.DataTransfer.Shapes;
    using Slb.Ocean.Petrel.DomainObject.Seismic;
    using Slb.Ocean.Petrel.DomainObject.Shapes;
    using Slb.Ocean.Petrel.IO;
    using Slb.Ocean.Petrel.UI;

    /// <summary>
    /// Registered for regular height-field surfaces with the tif and tiff extensions, capable of
    /// both import and export. ExportFile also accepts 2D seismic lines.
    /// </summary>
    internal sealed class TiffFormat : FileFormat, IDisposable
    {
        public TiffFormat()
            : base("RegularHeightFieldSurface", "Geo Tiff", "tif,tiff", ImportExportCapabilities.ImportCapable | ImportExportCapabilities.ExportCapable, "Geo Tiff format import/export")
        {
            // GDAL is set up here, before any import or export reaches the native Gdal functions.
            GdalConfiguration.ConfigureGdal();
        }

        public void Dispose()
        {
        }

        public override bool CanImportFiles(object targetCollection)
        {
            // ImportFiles casts its target to Collection without a check, so only collections are
            // accepted as import targets.
            return targetCollection is Collection;
        }

        /// <summary>
        /// Builds a 24-bit bitmap from three band arrays laid out row by row, as GDAL reads them, so
        /// element (x, y) sits at x + y * width; for width 4, pixel (2, 1) reads index 6.
        /// </summary>
        private Bitmap CreateBitmap(int width, int height, float[] rValues, float[] gValues, float[] bValues)
        {
            // The 24bpp format has no alpha channel, so every painted pixel is opaque.
            var bmap = new Bitmap(
                width,
                height,
                PixelFormat.Format24bppRgb);

            using (var graph = Graphics.FromImage(bmap))
            {
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var index = x + (y * width);
                        // Each band value is an 8-bit intensity, truncated and capped at 255 below.
                        var rPixel = (int)rValues[index];
                        var gPixel = (int)gValues[index];
                        var bPixel = (int)bValues[index];

                        // Only the upper bound is capped. A negative band value gives
                        // Color.FromArgb an out-of-range component, which throws
                        // ArgumentException.
                        var r = Math.Min(rPixel, 255);
                        var g = Math.Min(gPixel, 255);
                        var b = Math.Min(bPixel, 255);

                        using (var brush = new SolidBrush(Color.FromArgb(r, g, b)))
                        {
                            // Each pixel is painted as a 1x1 rectangle through Graphics, with a
                            // new brush per pixel.
                            graph.FillRectangle(brush, x, y, 1, 1);
                        }
                    }
                }
            }

            return bmap;
        }

        /// <summary>
        /// Reads bands 1 to 3 of an already open dataset as red, green and blue, and turns them
        /// into a bitmap. It then creates a geo-referenced image in the collection under the given
        /// name, with the project CRS and corners taken from the dataset's geotransform. The
        /// dataset is not closed here.
        /// </summary>
        private void CreateImage(IntPtr hDS, Collection coll, string name)
        {
            var xSize = Gdal.GDALGetRasterXSize(hDS);
            var ySize = Gdal.GDALGetRasterYSize(hDS);

            var band1 = Gdal.GDALGetRasterBand(hDS, 1);
            var band2 = Gdal.GDALGetRasterBand(hDS, 2);
            var band3 = Gdal.GDALGetRasterBand(hDS, 3);

            // Each buffer holds xSize*ySize values in row order, which is the layout CreateBitmap
            // indexes.
            var rValues = new float[xSize * ySize];
            Gdal.GDALRasterIO(
                band1, Gdal.GDALRWFlag.GF_Read, 0, 0, xSize, ySize, rValues, xSize, ySize, Gdal.GDALDataType.GDT_Float32, 0, 0);

            var gValues = new float[xSize * ySize];
            Gdal.GDALRasterIO(
                band2, Gdal.GDALRWFlag.GF_Read, 0, 0, xSize, ySize, gValues, xSize, ySize, Gdal.GDALDataType.GDT_Float32, 0, 0);

            var bValues = new float[xSize * ySize];
            Gdal.GDALRasterIO(
                band3, Gdal.GDALRWFlag.GF_Read, 0, 0, xSize, ySize, bValues, xSize, ySize, Gdal.GDALDataType.GDT_Float32, 0, 0);

            var bitmap = this.CreateBitmap(xSize, ySize, rValues, gValues, bValues);

            using (var transaction = DataManager.NewTransaction(Thread.CurrentThread))
            {
                transaction.Lock(coll);
                var image = coll.CreateGeoReferencedImage(name);
                var service = CoreSystem.GetService<IGeoReferencedImageService>();

                var dim = new Index2(bitmap.Width, bitmap.Height);

                GeoReferencedImageSpatialAccess.SetOriginalCoordinateReferenceSystem(image, PetrelProject.PrimaryProject.GetCoordinateReferenceSystem());
                var spatialUnitsPolicy = SpatialUnitsPolicy.Reproject;
                var spatialContext = new SpatialContext(PetrelProject.PrimaryProject.GetCoordinateReferenceSystem(), spatialUnitsPolicy);

                var spatialAccess = new GeoReferencedImageSpatialAccess(spatialContext);
                // Four slots are filled below by index rather than added in order.
                var explicitCorners = new List<Point3> { null, null, null, null };

                // Corners come from the file's geotransform: bottom left, top left, top right and
                // bottom right of the raster, at pixel edges.
                var GT = new double[6];
                Gdal.GDALGetGeoTransform(hDS, GT);
                explicitCorners[1] = new Point3(GT[0], GT[3], 0.0);
                // Example: a 4 by 3 raster with GT = [0, 2, 0, 10, 0, -2] gives top left (0, 10),
                // top right (8, 10), bottom right (8, 4) and bottom left (0, 4).
                explicitCorners[2] = new Point3(GT[0] + (xSize * GT[1]), GT[3] + (xSize * GT[4]), 0.0);
                explicitCorners[3] = new Point3(GT[0] + (xSize * GT[1]) + (ySize * GT[2]), GT[3] + (xSize * GT[4]) + (ySize * GT[5]), 0.0);
                explicitCorners[0] = new Point3(GT[0] + (ySize * GT[2]), GT[3] + (ySize * GT[5]), 0.0);

                spatialAccess.SetExplicitCorners(image, explicitCorners);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Imports each file into one structured surface named after the file, all inside one
        /// transaction that is committed after the loop. Missing files, and files without exactly
        /// one band, are reported in a message box and skipped. The method always returns
        /// Successful.
        /// </summary>
        public override FileFormatResult ImportFiles(IEnumerable<string> fileNames, object targetCollection)
        {
            // The cast relies on CanImportFiles having accepted only collections.
            var coll = (Collection)targetCollection;
            using (var transaction = DataManager.NewTransaction(Thread.CurrentThread))
            {
                transaction.Lock(coll);
                foreach (var fileName in fileNames)
                {
                    if (!File.Exists(fileName))
                    {
                        MessageBox.Show("File " + fileName + " does NOT exist.");
                        continue;
                    }

                    // Size is read before the band count check, so a skipped multi-band file still
                    // has its size queried; a skipped file's dataset is closed.
                    var hDS = Gdal.GDALOpen(fileName, Gdal.GDALRWFlag.GF_Read);
                    var xSize = Gdal.GDALGetRasterXSize(hDS);
                    var ySize = Gdal.GDALGetRasterYSize(hDS);
                    if (Gdal.GDALGetRasterCount(hDS) != 1)
                    {
                        Gdal.GDALClose(hDS);
                        MessageBox.Show("File " + fileName + " with multiple bands is NOT supported.");
                        continue;
                    }

                    var GT = new double[6];
                    Gdal.GDALGetGeoTransform(hDS, GT);

                    // Get band and size
                    var size = new Index2(xSize, ySize);
                    var petrelName = Path.GetFileNameWithoutExtension(fileName);
                    // The surface gets one sample slot per raster cell, sized width by height.
                    var surface = coll.CreateStructuredSurface(petrelName, size);
                    // The new surface is locked in the same transaction before its Samples are
                    // assigned below.
                    transaction.Lock(surface);

                    var band = Gdal.GDALGetRasterBand(hDS, 1);

                    int bGotMin;
                    int bGotMax;
                    double adfMinMax_min = Gdal.GDALGetRasterMinimum(band, out bGotMin);
                    double adfMinMax_max = Gdal.GDALGetRasterMaximum(band, out bGotMax);
                    // Without stored statistics the bounds are computed from the cells, leaving out
                    // the file's own no-data value, before float.MaxValue takes its place.
                    if (bGotMin == 0 || bGotMax == 0)
                    {
                        var adfMinMax = new double[2];
                        Gdal.GDALComputeRasterMinMax(band, 0, adfMinMax);
                        adfMinMax_min = adfMinMax[0];
                        adfMinMax_max = adfMinMax[1];
                    }

                    Gdal.GDALSetRasterNoDataValue(band, float.MaxValue);

                    var values = new float[xSize * ySize];
                    Gdal.GDALRasterIO(
                        band, Gdal.GDALRWFlag.GF_Read, 0, 0, xSize, ySize, values, xSize, ySize, Gdal.GDALDataType.GDT_Float32, 0, 0);

                    IList<StructuredSurfaceSample> samples = new List<StructuredSurfaceSample>();
                    // The loops run column by column, but index stays row-major to match GDAL's
                    // buffer, and sample (i, j) lands at GDAL's affine position. With GT = [1000,
                    // 10, 0, 5000, 0, -10], cell (2, 3) reads index 2 + 3*xSize and sits at (1020,
                    // 4970).
                    for (var i = 0; i < xSize; i++)
                    {
                        for (var j = 0; j < ySize; j++)
                        {
                            var index = i + (j * xSize);
                            var x = GT[0] + (i * GT[1]) + (j * GT[2]);
                            var y = GT[3] + (i * GT[4]) + (j * GT[5]);
                            // Values outside [min, max] become NaN, which marks a missing surface
                            // node. A value equal to either bound is kept.
                            var z = values[index] < adfMinMax_min || values[index] > adfMinMax_max ? double.NaN : values[index];
                            samples.Add(new StructuredSurfaceSample(new Index2(i, j), new Point3(x, y, z)));
                        }
                    }

                    // Samples are assigned once per surface, after the full list is built.
                    surface.Samples = samples;
                }

                transaction.Commit();
            }

            return FileFormatResult.Successful;
        }

        /// <summary>
        /// Dispatches on the runtime type. Anything other than a height-field surface or a 2D
        /// seismic line fails without writing a file.
        /// </summary>
        public override FileFormatResult ExportFile(string fileName, object objectToExport)
        {
            if (objectToExport is RegularHeightFieldSurface surface)
            {
                return this.ExportSurface(fileName, surface);
            }
            else if (objectToExport is SeismicLine2D seismicLine)
            {
                return ExportSeismicLine2D(fileName, seismicLine);
            }

            return FileFormatResult.Failed;
        }

        /// <summary>
        /// Writes a 2D seismic line as one Float32 band, NumSamplesJK.I wide and NumSamplesJK.J
        /// tall. Each trace fills the column given by its J with its samples from top to bottom. It
        /// fails on a null or bad line, bad storage, or a no-data error.
        /// </summary>
        private static FileFormatResult ExportSeismicLine2D(string fileName, SeismicLine2D seismicLine)
        {
            if (seismicLine == null || !seismicLine.IsGood || !seismicLine.SeismicLine2DCollection.IsStorageGood)
            {
                return FileFormatResult.Failed;
            }

            int sizeX = seismicLine.NumSamplesJK.I;
            int sizeY = seismicLine.NumSamplesJK.J;
            IntPtr driver = Gdal.GDALGetDriverByName(@"GTiff");
            IntPtr hDS = Gdal.GDALCreate(driver, fileName, sizeX, sizeY, 1, Gdal.GDALDataType.GDT_Float32, null);
            IntPtr band = Gdal.GDALGetRasterBand(hDS, 1);
            if (Gdal.GDALSetRasterNoDataValue(band, float.MaxValue) != Gdal.CPLErr.CE_None)
            {
                Gdal.GDALClose(hDS);
                return FileFormatResult.Failed;
            }

            // Cells in any column that no trace reaches stay 0, not the no-data marker.
            float[] values = new float[sizeX * sizeY];
            foreach (var trace in seismicLine.Traces)
            {
                int i = trace.J;
                for (int j = 0; j < sizeY; j++)
                {
                    float value = trace[j];
                    // Row-major: the trace at column 5, sample 2, in a raster 100 wide goes to
                    // index 205.
                    int index = i + j * sizeX;
                    values[index] = value;
                }
            }

            Gdal.CPLErr error = Gdal.GDALRasterIO(band, Gdal.GDALRWFlag.GF_Write, 0, 0, sizeX, sizeY, values, sizeX, sizeY, Gdal.GDALDataType.GDT_Float32, 0, 0);

            Gdal.GDALClose(hDS);

            // GDALClose runs before the check, so the file is flushed either way. The outcome
            // follows the single write.
            return error == Gdal.CPLErr.CE_None ? FileFormatResult.Successful : FileFormatResult.Failed;
        }

        /// <summary>
        /// Writes a height-field surface as a one-band Float32 GeoTIFF. The file carries the
        /// project CRS, a geotransform built from the lattice, float.MaxValue in unsampled cells,
        /// and the surface's Min, Max, Mean and Std. dev. statistics. It fails on a null surface, a
        /// missing GTiff driver, a no-data error, a write error or a statistics error.
        /// </summary>
        public FileFormatResult ExportSurface(string fileName, RegularHeightFieldSurface surface)
        {
            CoreLogger.Info("Entered TiffFormat.ExportSurface()");
            CoreLogger.Info(string.Format("fileName: {0}", fileName));

            if (surface == null)
            {
                return FileFormatResult.Failed;
            }

            // Statistics are read before the file exists. Later, First throws
            // InvalidOperationException if a named attribute is absent, and double.Parse throws
            // FormatException if the text is not an invariant-culture number.
            var statistics = StatisticsService.GetStatistics(surface);
            var values = GetData(surface);
            if (values == null)
            {
                return FileFormatResult.Failed;
            }

            var sizeX = surface.SpatialLattice.OriginalLattice.Corners.SizeIJ.I;
            var sizeY = surface.SpatialLattice.OriginalLattice.Corners.SizeIJ.J;
            var driver = Gdal.GDALGetDriverByName("GTiff");
            if (driver == IntPtr.Zero)
            {
                return FileFormatResult.Failed;
            }

            var hDS = Gdal.GDALCreate(driver, fileName, sizeX, sizeY, 1, Gdal.GDALDataType.GDT_Float32, null);

            // Set spatial reference
            ICoordinateReferenceSystem projectCrs = PetrelProject.PrimaryProject.GetCoordinateReferenceSystem();
            // If the CRS implements both interfaces, both branches run and the late-bound text is
            // set last. A failure is only logged, and the export carries on.
            if (projectCrs != null)
            {
                var eBC = projectCrs as IEarlyBoundCoordinateReferenceSystem;
                if (eBC != null)
                {
                    if (Gdal.GDALSetProjection(hDS, eBC.LateBoundCoordinateReferenceSystem.WellKnownText) != Gdal.CPLErr.CE_None)
                    {
                        PetrelLogger.InfoOutputWindow("GDALSetProjection failed.");
                    }
                }

                var lBC = projectCrs as ILateBoundCoordinateReferenceSystem;
                if (lBC != null)
                {
                    if (Gdal.GDALSetProjection(hDS, lBC.WellKnownText) != Gdal.CPLErr.CE_None)
                    {
                        PetrelLogger.InfoOutputWindow("GDALSetProjection failed.");
                    }
                }
            }

            // Origin and spacing are converted to display units. The rotations are used as given,
            // as the radians that Math.Cos and Math.Sin take.
            var x0 = PetrelUnitSystem.ConvertToUI(Domain.X, surface.SpatialLattice.OriginalLattice.Single.OriginX);
            var y0 = PetrelUnitSystem.ConvertToUI(Domain.Y, surface.SpatialLattice.OriginalLattice.Single.OriginY);
            var xStep = PetrelUnitSystem.ConvertToUI(Domain.X, surface.SpatialLattice.OriginalLattice.Single.SpacingWorld.X);
            var yStep = PetrelUnitSystem.ConvertToUI(Domain.Y, surface.SpatialLattice.OriginalLattice.Single.SpacingWorld.Y);
            var alpha = surface.SpatialLattice.OriginalLattice.Single.RotationI;
            var beta = surface.SpatialLattice.OriginalLattice.Single.RotationJ;

            // GDAL order is origin x, x step per column, x step per row, origin y, y step per
            // column, y step per row. With xStep = yStep = 25, alpha = 0 and beta = π/2, this
            // gives [x0, 25, ~0, y0, 0, 25], so rows run toward increasing y.
            var GT = new double[6]
            {
                x0,
                xStep * Math.Cos(alpha),
                yStep * Math.Cos(beta),
                y0,
                xStep * Math.Sin(alpha),
                yStep * Math.Sin(beta)
            };

            CoreLogger.Info(string.Format("GT=[{0},{1},{2},{3},{4},{5}]", GT[0], GT[1], GT[2], GT[3], GT[4], GT[5]));

            Gdal.GDALSetGeoTransform(hDS, GT);

            var band = Gdal.GDALGetRasterBand(hDS, 1);
            // This is the same marker GetData put in empty cells, so those cells read as no-data.
            var err = Gdal.GDALSetRasterNoDataValue(band, float.MaxValue);
            if (err != Gdal.CPLErr.CE_None)
            {
                Gdal.GDALClose(hDS);
                return FileFormatResult.Failed;
            }

            // The statistics are set only after a good write, so a write error reaches the check
            // below.
            err = Gdal.GDALRasterIO(band, Gdal.GDALRWFlag.GF_Write, 0, 0, sizeX, sizeY, values, sizeX, sizeY, Gdal.GDALDataType.GDT_Float32, 0, 0);
            if (err == Gdal.CPLErr.CE_None)
            {
                err = Gdal.GDALSetRasterStatistics(
                    band,
                    double.Parse(statistics.Attributes.First(kvp => kvp.Key == "Min").Value, CultureInfo.InvariantCulture),
                    double.Parse(statistics.Attributes.First(kvp => kvp.Key == "Max").Value, CultureInfo.InvariantCulture),
                    double.Parse(statistics.Attributes.First(kvp => kvp.Key == "Mean").Value, CultureInfo.InvariantCulture),
                    double.Parse(statistics.Attributes.First(kvp => kvp.Key == "Std. dev.").Value, CultureInfo.InvariantCulture));
            }

            Gdal.GDALClose(hDS);

            // err holds the write error, or the statistics error after a good write.
            if (err != Gdal.CPLErr.CE_None)
            {
                PetrelLogger.WarnStatus(
                    string.Format("Got error when converting {0} with error code: {1}.", surface.Name, err));
                return FileFormatResult.Failed;
            }

            return FileFormatResult.Successful;
        }

        /// <summary>
        /// Returns a new bitmap of the given size, scaled with high-quality bicubic interpolation.
        /// The caller owns the result, and the source image is left as is. TileFlipXY mirrors the
        /// image past its edges, so sampling at the border does not blend in transparent pixels.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Saves a 3D window view to a temporary BMP, copies its pixels into red, green and blue
        /// Float32 bands, and writes them as a three-band GeoTIFF. The file is placed by the
        /// window's view extent in world coordinates. Only a no-data failure on band 1 aborts;
        /// otherwise the result follows the write of band 3.
        /// </summary>
        public FileFormatResult ExportWindow3D(string fileName, Window3D win)
        {
            if (win == null)
            {
                return FileFormatResult.Failed;
            }

            // A GUID name gives each export its own temp file, which is deleted once its pixels
            // are copied.
            var tempFileName = Path.GetTempPath() + System.Guid.NewGuid().ToString() + ".bmp";

            win.SaveBMP(tempFileName);
            var bmp = new Bitmap(tempFileName);

            var pixelSizeX = bmp.Width;
            var pixelSizeY = bmp.Height;

            // Half the width divided by the height. For a 1600 by 800 snapshot the ratio is 1.0.
            var ratio = pixelSizeX / 2.0 / pixelSizeY;

            var cameraPosition = win.Camera3D.position.Value;

            var vv = win.Camera3D.GetViewVolume((float)ratio);

            Point3 cameraPos = new Point3(cameraPosition.X, cameraPosition.Y, 0.0);

            Point3 cameraPosConverted = PetrelUnitSystem.ConvertFromUI(
                Domain.ELEVATION_DEPTH,
                cameraPos);

            var viewWidth = vv.Width;
            var viewHeight = vv.Height;

            var dstBoxWidth = PetrelUnitSystem.ConvertFromUI(Domain.ELEVATION_DEPTH, viewWidth);
            var dstBoxHeight = PetrelUnitSystem.ConvertFromUI(Domain.ELEVATION_DEPTH, viewHeight);

            // The corners are offset from the camera by a full view width in x and half the view
            // height in y, then mapped from window to world coordinates.
            var topLeftInWindow = new SbVec3f((float)(-dstBoxWidth + cameraPosConverted.X), (float)((dstBoxHeight / 2.0f) + cameraPosConverted.Y), 0.0f);
            var topLeftWorld = win.WindowToWorld(topLeftInWindow);

            var botRightInWindow = new SbVec3f((float)(dstBoxWidth + cameraPosConverted.X), (float)(-(dstBoxHeight / 2.0f) + cameraPosConverted.Y), 0.0f);
            var botRightWorld = win.WindowToWorld(botRightInWindow);

            Point3 topLeftWorldInput = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, new Point3(topLeftWorld.X, topLeftWorld.Y, topLeftWorld.Z));
            Point3 botRightWorldInput = PetrelUnitSystem.ConvertToUI(Domain.ELEVATION_DEPTH, new Point3(botRightWorld.X, botRightWorld.Y, botRightWorld.Z));

            // Extents keep the corners' signs, so negative x or y stay where they are.
            var minX = Math.Min(topLeftWorldInput.X, botRightWorldInput.X);
            var minY = Math.Min(topLeftWorldInput.Y, botRightWorldInput.Y);

            var maxX = Math.Max(topLeftWorldInput.X, botRightWorldInput.X);
            var maxY = Math.Max(topLeftWorldInput.Y, botRightWorldInput.Y);

            var distX = maxX - minX;
            var distY = maxY - minY;

            var valuesR = new float[pixelSizeX * pixelSizeY];
            var valuesG = new float[pixelSizeX * pixelSizeY];
            var valuesB = new float[pixelSizeX * pixelSizeY];

            for (var i = 0; i < pixelSizeX; i++)
            {
                for (var j = 0; j < pixelSizeY; j++)
                {
                    var pixel = bmp.GetPixel(i, j);
                    // Same row-major layout as the rasters: pixel (3, 2) in a 100-wide image goes
                    // to index 203.
                    var index = i + (j * pixelSizeX);
                    valuesR[index] = pixel.R;
                    valuesG[index] = pixel.G;
                    valuesB[index] = pixel.B;
                }
            }

            // The bitmap is disposed before File.Delete, because GDI+ keeps the file locked while
            // a Bitmap built from it is open.
            bmp.Dispose();
            File.Delete(tempFileName);

            var pDriver = Gdal.GDALGetDriverByName(@"GTiff");
            if (pDriver == IntPtr.Zero)
            {
                return FileFormatResult.Failed;
            }

            var hDS = Gdal.GDALCreate(pDriver, fileName, pixelSizeX, pixelSizeY, 3, Gdal.GDALDataType.GDT_Float32, null);

            // Set spatial reference
            ICoordinateReferenceSystem projectCrs = PetrelProject.PrimaryProject.GetCoordinateReferenceSystem();
            if (projectCrs != null)
            {
                var eBC = projectCrs as IEarlyBoundCoordinateReferenceSystem;
                if (eBC != null)
                {
                    if (Gdal.GDALSetProjection(hDS, eBC.LateBoundCoordinateReferenceSystem.WellKnownText) != Gdal.CPLErr.CE_None)
                    {
                        PetrelLogger.InfoOutputWindow("GDALSetProjection failed.");
                    }
                }

                var lBC = projectCrs as ILateBoundCoordinateReferenceSystem;
                if (lBC != null)
                {
                    if (Gdal.GDALSetProjection(hDS, lBC.WellKnownText) != Gdal.CPLErr.CE_None)
                    {
                        PetrelLogger.InfoOutputWindow("GDALSetProjection failed.");
                    }
                }
            }

            var GT = new double[6];
            // North-up transform with no rotation: the origin is the top-left corner (min x, max
            // y) and the y step is negative. The step divides by pixels minus one, so the extent
            // spans the first to the last pixel; 990 units over 100 pixels gives 10 per pixel.
            GT[0] = minX;
            GT[1] = (distX / (pixelSizeX - 1));
            GT[2] = 0;
            GT[3] = maxY;
            GT[4] = 0;
            GT[5] = -1 * distY / (pixelSizeY - 1);

            CoreLogger.Info(string.Format("GT=[{0},{1},{2},{3},{4},{5}]", GT[0], GT[1], GT[2], GT[3], GT[4], GT[5]));

            Gdal.GDALSetGeoTransform(hDS, GT);

            var band = Gdal.GDALGetRasterBand(hDS, 1);
            if (Gdal.GDALSetRasterNoDataValue(band, float.MaxValue) != Gdal.CPLErr.CE_None)
            {
                Gdal.GDALClose(hDS);
                return FileFormatResult.Failed;
            }

            var err = Gdal.GDALRasterIO(band, Gdal.GDALRWFlag.GF_Write, 0, 0, pixelSizeX, pixelSizeY, valuesR, pixelSizeX, pixelSizeY, Gdal.GDALDataType.GDT_Float32, 0, 0);
            band = Gdal.GDALGetRasterBand(hDS, 2);
            // Bands 2 and 3 get the marker too, but those results are not checked, and each write
            // overwrites err.
            Gdal.GDALSetRasterNoDataValue(band, float.MaxValue);
            err = Gdal.GDALRasterIO(band, Gdal.GDALRWFlag.GF_Write, 0, 0, pixelSizeX, pixelSizeY, valuesG, pixelSizeX, pixelSizeY, Gdal.GDALDataType.GDT_Float32, 0, 0);
            band = Gdal.GDALGetRasterBand(hDS, 3);
            Gdal.GDALSetRasterNoDataValue(band, float.MaxValue);
            err = Gdal.GDALRasterIO(band, Gdal.GDALRWFlag.GF_Write, 0, 0, pixelSizeX, pixelSizeY, valuesB, pixelSizeX, pixelSizeY, Gdal.GDALDataType.GDT_Float32, 0, 0);
            Gdal.GDALClose(hDS);

            return err == Gdal.CPLErr.CE_None ? FileFormatResult.Successful : FileFormatResult.Failed;
        }

        private static float[] GetData(RegularHeightFieldSurface surface)
        {
            var sizeX = surface.SpatialLattice.OriginalLattice.Corners.SizeIJ.I;
            var sizeY = surface.SpatialLattice.OriginalLattice.Corners.SizeIJ.J;
            var values = Enumerable.Repeat(float.MaxValue, sizeX * sizeY).ToArray();
            var samples = surface.Samples.ToArray();
            var points = samples.Select(item => new Point3(item.I, item.J, item.Value));
            var pointsToUI = PetrelUnitSystem.ConvertToUI(surface.Domain, points).ToArray();
            // Zip pairs each sample with its converted point by position, and stops at the end of
            // the shorter sequence.
            var zippedPoint = samples.Zip(pointsToUI, (sample, point) => new { Sample = sample, Point = point });
            using (IProgress progress = PetrelLogger.NewProgress(0, sizeX * sizeY, ProgressType.Cancelable, Cursors.Default))
            {
                int progressStatus = 0;
                foreach (var sampleAndPoint in zippedPoint)
                {
                    progress.ProgressStatus = progressStatus++;
                    // Example: in a grid 4 wide, sample (1, 2) writes index 9.
                    values[sampleAndPoint.Sample.I + (sampleAndPoint.Sample.J * sizeX)] = (float)sampleAndPoint.Point.Z;
                }
            }

            return values;
        }
    }
}
