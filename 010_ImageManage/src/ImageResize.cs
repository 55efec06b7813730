/*
 * Works out how long a print must be for a given width, and builds page bitmaps for printing. Both
 * PrintLength overloads read only the pixel size of an image, from a path or from bytes, and pass
 * it to GetLength, which applies the image's aspect ratio and clamps the result. The private
 * bitmap helpers form a pipeline. ScaleBitmap resizes to a target, CropBitmap trims to an aspect
 * ratio, and PlaceBitmap centres the result on a white page-sized WriteableBitmap. WriteBlank and
 * GetPixels share one byte layout, with the stride set to width times bytes per pixel.
 */
using System;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageManage.Profile;
using BeltaLix;
using BeltaLix.Enums;


namespace ImageManage
{
    public static class ImageResize
    {
        private static readonly object ImageLock = new object();

        #region API

        /// <summary>
        /// The path is made absolute first because GetImageLength builds a Uri from it. Returns
        /// null when the image can't be opened.
        /// </summary>
        public static int? PrintLength(string filename, int widthMm, bool fitAlong)
        {
            var imageSize = GetImageLength(Path.GetFullPath(filename));
            if (imageSize == null) return null;
            return GetLength(imageSize.Value.Width, imageSize.Value.Height, widthMm, fitAlong);
        }

        /// <summary>
        /// Same as the path overload, but the image is decoded from bytes held in memory.
        /// </summary>
        public static int? PrintLength(byte[] filebytes, int widthMm, bool fitAlong)
        {
            var imageSize = GetImageLength(filebytes);
            if (imageSize == null) return null;
            return GetLength(imageSize.Value.Width, imageSize.Value.Height, widthMm, fitAlong);
        }

        #endregion API

        // length in mm
        private static int? GetLength(int width, int height, int widthMm, bool fitAlong)
        {
            // Long side over short side, so ratio is always at least 1, whatever the orientation.
            // For 4000x3000 it is 1.333.
            var ratio = Math.Max(width, height)/(double) Math.Min(width, height);
            int length;
            if (fitAlong) // length is along long side of image
            {
                // Example: widthMm 150 gives 150*1.333 = 200 mm.
                length = (int) (widthMm*ratio);
            }
            else
            {
                // Example: widthMm 150 gives 150/1.333 = 112 mm.
                length = (int) (widthMm/ratio);
            }
            // Results are clamped to the range 89 to 1000. For example, widthMm 100 across the
            // same image gives 75, which is raised to 89.
            if (length < 89) length = 89;
            if (length > 1000) return 1000;

            return length;
        }

        /// <summary>
        /// Decodes the image at the absolute path and returns its pixel size. Any failure to read
        /// or decode returns null instead of throwing.
        /// </summary>
        private static Int32Size? GetImageLength(string absolutePath)
        {
            var fn = new Uri(absolutePath);
            try
            {
                var myBitmapFrame = new BitmapImage(fn);
                return new Int32Size(myBitmapFrame.PixelWidth, myBitmapFrame.PixelHeight);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the bytes only to read their pixel width and height. Any decode failure returns
        /// null.
        /// </summary>
        private static Int32Size? GetImageLength(byte[] fileBytes)
        {
            BitmapImage? myBitmapImage = null;

            try
            {
                myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.CacheOption = BitmapCacheOption.None;
                // Colour profiles are ignored because only the pixel dimensions are read.
                myBitmapImage.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                myBitmapImage.StreamSource = new MemoryStream(fileBytes);
                myBitmapImage.EndInit();
                var imageSize = new Int32Size(myBitmapImage.PixelWidth, myBitmapImage.PixelHeight);
                return imageSize;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
#pragma warning disable 8602
                // The finally block disposes the MemoryStream whether decoding worked or not. It
                // is null-guarded because the constructor or BeginInit may throw before a stream
                // is set.
                myBitmapImage?.StreamSource?.Dispose();
#pragma warning restore 8602
            }
        }

        /// <summary>
        /// Writes bytes to outFile. Each IOException sleeps 500 ms and retries with one fewer try,
        /// so retry 3 gives up to 4 attempts. Access errors are not retried. All failures are
        /// rethrown as a plain Exception carrying a short message.
        /// </summary>
        private static bool WriteOutput(string outFile, byte[] bytes, int retry)
        {
            try
            {
                File.WriteAllBytes(outFile, bytes);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                throw new Exception("File write error:unauthorized");
            }
            catch (IOException)
            {
                if (retry > 0)
                {
                    Thread.Sleep(500);
                    return WriteOutput(outFile, bytes, retry - 1);
                }

                throw new Exception("File write error: IO error");
            }
            catch (Exception)
            {
                throw new Exception("File write error: unknown error");
            }
        }
        private static double Sqrt(double val)
        {
            return Math.Sqrt(val);
        }

        /// <summary>
        /// pixelHeight comes before pixelWidth in the parameters. fit picks the smaller scale, so
        /// the image fits inside the target. Otherwise it picks the larger scale, so the image
        /// covers the target and can then be cropped. Example: 4000x3000 into 1800x1200 gives
        /// scales of 0.45 and 0.4. Fit gives 1600x1200, cover gives 1800x1350.
        /// </summary>
        private static BitmapSource ScaleBitmap(BitmapSource bms, int pixelHeight, int pixelWidth, bool fit)
        {
            var pixelWidth1 = bms.PixelWidth;
            var pixelHeight1 = bms.PixelHeight;

            var scaleWidth = pixelWidth / (double) pixelWidth1;
            var scaleHeight = pixelHeight / (double) pixelHeight1;
            double scale;
            if (fit)
            {
                scale = Math.Min(scaleWidth, scaleHeight);
            }
            else
            {
                scale = Math.Max(scaleWidth, scaleHeight);
            }

            // An exact scale of 1 returns the source itself, with no transform.
            if (scale == 1) return bms;
            Transform trans = new ScaleTransform(scale, scale);
            return new TransformedBitmap(bms, trans);
        }

        /// <summary>
        /// Returns a rectangle centred on the image with the aspect ratio pwidth:pheight, trimming
        /// whichever dimension is too long. Example: 1800x1350 with a ratio of 6:4 has a ratio of
        /// 1.333, which is not above 1.5, so the height is trimmed to 1200 with Y = 75.
        /// </summary>
        private static Int32Rect GetCropRect(int pixelHeight, int pixelWidth, double pheight, double pwidth)
        {
            Int32Rect rect;
            rect = new Int32Rect();

            var ratio = pwidth / pheight;
            if (pixelWidth / (double) pixelHeight > ratio)
            {
                // trim the width        
                rect.Height = pixelHeight;
                // Sizes are truncated to int, so the crop can be a pixel smaller than the exact
                // ratio.
                rect.Width = (int) (pixelHeight * pwidth / pheight);
                rect.Y = 0;
                rect.X = (pixelWidth - rect.Width) / 2;
            }
            else
            {
                // trim the height
                rect.Width = pixelWidth;
                rect.Height = (int) (pixelWidth * pheight / pwidth);
                rect.X = 0;
                rect.Y = (pixelHeight - rect.Height) / 2;
            }

            return rect;
        }

        private static BitmapSource CropBitmap(BitmapSource source, double pheight, double pwidth)
        {
            if (source == null)
            {
                throw new ArgumentException("source");
            }

            var rect = GetCropRect(source.PixelHeight, source.PixelWidth, pheight, pwidth);

            // The crop rectangle always lies inside the source, because only one dimension is
            // reduced and it is centred.
            return new CroppedBitmap(source, rect);
        }

        // dpi should be 96
        private static BitmapSource PlaceBitmap(BitmapSource bms, PrintPage printPage, double dpi, bool offset)
        {
            var srcWidth = bms.PixelWidth;
            var srcHeight = bms.PixelHeight;

            var writeImage = new WriteableBitmap(printPage.PageRect.Width, printPage.PageRect.Height, dpi, dpi,
                bms.Format, null);
            var leftOffset = printPage.ImageRect.X + (printPage.ImageRect.Width - srcWidth) / 2;
            var topOffset = printPage.ImageRect.Y + (printPage.ImageRect.Height - srcHeight) / 2;
            // Source pixels left of and above the page are skipped, so the picture stays centred.
            int skipPixels = 0, skipRows = 0;

            if (leftOffset < 0)
            {
                skipPixels = -leftOffset;
                // Example: a page and ImageRect 1800 wide with a source 2000 wide gives leftOffset
                // -100. That skips 100 pixels per row and copies min(1900, 1800) = 1800.
                srcWidth = Math.Min(srcWidth + leftOffset, printPage.PageRect.Width);
                leftOffset = 0;
            }
            // override position
            if(offset && leftOffset > 0)
            {
                leftOffset = 0;
            }

            if (topOffset < 0)
            {
                skipRows = -topOffset;
                srcHeight = Math.Min(srcHeight + topOffset, printPage.PageRect.Height);
                topOffset = 0;
            }
            if(offset && topOffset > 0)
            {
                topOffset = 0;
            }

            var destRect = new Int32Rect(leftOffset, topOffset, srcWidth, srcHeight);
            WriteBlank(writeImage);
            var srcStride = 0;
            var imagePixels = GetPixels(bms, out srcStride);

            // The last argument is the byte offset into the source buffer. It skips whole rows,
            // then skipPixels times the bytes per pixel, which is srcStride divided by the width.
            writeImage.WritePixels(destRect, imagePixels, srcStride, skipRows * srcStride + skipPixels * (srcStride / bms.PixelWidth));
            return writeImage;
        }


        /// <summary>
        /// Fills the new canvas with white before the image is copied on, so the page margins stay
        /// white.
        /// </summary>
        private static void WriteBlank(WriteableBitmap image)
        {
            var pixels = GetPixels(image, out var srcStride);

// Set all pixel values to white
            var bytesPerPixel = image.Format.BitsPerPixel / 8;
            for (var i = 0; i < pixels.Length; i += bytesPerPixel)
            {
                // Blue, green and red values, or the only value of a grey pixel
                for (var j = 0; j < Math.Min(bytesPerPixel, 3); j++) pixels[i + j] = 255;
                // skip Alpha value
            }

            var rect = new Int32Rect(0, 0, image.PixelWidth, image.PixelHeight);
            image.WritePixels(rect, pixels, srcStride, 0);
        }

        /// <summary>
        /// Copies all pixels into a tightly packed buffer. For byte-aligned formats the buffer
        /// holds exactly stride times height bytes; for Bgr24 at 100 px wide the stride is 300.
        /// </summary>
        private static byte[] GetPixels(BitmapSource image, out int stride)
        {
            var pixelSize = (image.Format.BitsPerPixel + 7) / 8;
            stride = image.PixelWidth * pixelSize;
            var bytesPerPixel = image.Format.BitsPerPixel / 8;
            var pixels = new byte[image.PixelHeight * image.PixelWidth * bytesPerPixel];
            image.CopyPixels(pixels, stride, 0);
            return pixels;
        }
    }
}
