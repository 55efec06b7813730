/*
 * The public entry rejects inputs over a byte limit, renders the image into a page bitmap and
 * writes it as a JPEG. The decoded first frame is scaled so that it either covers the product
 * rectangle or fits inside it. GetBitmapFramePage then normalises the pixel format, picks a source
 * colour profile and converts to the configured ICC file. The crop uses the product's height and
 * width, and the image is copied into a white page at the product rectangle's X and Y offset. The
 * returned frame always carries exactly one colour context. One ProfileSettings instance serves
 * every call on this object, and rendering may overwrite its profile path.
 */
using ColorConvert.Resources;
using ImageManage.Adjust;
using ImageManage.Profile;
using BeltaLix;
using BeltaLix.Border;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageManage
{
    /// <summary>
    /// Turns encoded image bytes into a page bitmap. Order of steps: decode, scale and rotate,
    /// colour adjust, convert profile, crop (and scale up to the product), place on a white page.
    /// </summary>
    public sealed class ImageProcessor : IImageProcessor
    {
        /// <summary>
        /// The maximum accepted input length in bytes.
        /// </summary>
        private readonly int _maxSize;
        private readonly ProfileSettings _profileSettings;

        public ImageProcessor(ProfileSettings? profileSettings, double? maxMbSize = 36)
        {
            // Megabytes are decimal here: the default of 36, also used when null is passed, gives
            // 36,000,000 bytes.
            _maxSize = (int)((maxMbSize ?? 36) * 1000000);
            _profileSettings = profileSettings ?? new ProfileSettings();
        }

        public bool SaveImageRender(byte[] inFileBytes, string outFilename, Int32Rect prodSizeRectPx, Int32Size pageSizePx, bool fit)
        {
            // This overload nests the image and applies no colour adjustments.
            return SaveImageRender(inFileBytes, outFilename, prodSizeRectPx, pageSizePx, fit, true, null);
        }

        /// <summary>
        /// Images over the maximum size, decode and render failures throw. Write failures return
        /// false. Output is always JPEG.
        /// </summary>
        public bool SaveImageRender(byte[] inFileBytes, string outFilename, Int32Rect prodSizeRectPx, Int32Size pageSizePx, bool fit, bool nest, AdjustValuesEventArgs? adjustValuesEventArgs)
        {
            // The limit applies to the encoded byte count, not to the decoded pixel dimensions.
            if (inFileBytes.Length > _maxSize) throw new Exception("Image file too large");
            using (Stream stream = new MemoryStream(inFileBytes))
            {
                BitmapFrame? bmb = null;
                try
                {
                    bmb = GetBitmapFrameRenderFromStream(
                        stream,
                        prodSizeRectPx,
                        pageSizePx,
                        adjustValuesEventArgs,
                        fit,
                        nest);

                    bmb.Freeze();
                }
                catch (Exception ex)
                {
                    // Rethrows with the same message and keeps the original as the inner
                    // exception.
                    throw new Exception(ex.Message, ex);
                }
                bool jpgencoding = true;
                try
                {
                    if (jpgencoding)
                    {
                        WriteImageFile.WriteJpgFile(bmb, outFilename, 6);
                    }
                    else
                    {
                        WriteImageFile.WriteBmpFile(bmb, outFilename, 6);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Converts millimetres to a pixel count at dpi. For example, 25.4 mm at 300 dpi gives 300.
        /// </summary>
        private static double Mm2Inch(double lengthMm, double dpi)
        {
            return lengthMm * dpi / 25.4;
        }

        /// <summary>
        /// Picks one uniform scale factor and reports whether the image must turn a quarter turn.
        /// When the orientations differ, the image's sides are swapped before comparing, because
        /// the rotation happens after scaling.
        /// </summary>
        private static (double, bool) GetImageScaleFactor(int pixelHeight, int pixelWidth, int pageHeight, int pageWidth, bool fit)
        {
            bool P1PortChk = pixelHeight > pixelWidth;
            bool P1PortChkP1 = pageHeight > pageWidth;
            // A square counts as landscape on either side, so a square image and a square product
            // never cause a rotation.
            bool rotating = P1PortChk != P1PortChkP1;
            if (rotating)
            {
                int temp = pixelWidth;
                pixelWidth = pixelHeight;
                pixelHeight = temp;
            }
            // Example: an image 4000 wide by 3000 high for a product 1200 wide by 1800 high is
            // swapped to 3000 by 4000, giving wp 0.4 and hp 0.45.
            double wp = (double)pageWidth / pixelWidth;
            double hp = (double)pageHeight / pixelHeight;
            // Fit takes the smaller ratio, so the whole image lies inside the product (0.4 in the
            // example). Otherwise the larger ratio makes the image cover the product (0.45), and
            // the excess is cropped later.
            if (fit)
                return (Math.Min(wp, hp), rotating);
            return (Math.Max(wp, hp), rotating);
        }

        private BitmapFrame GetBitmapFrameRenderFromStream(Stream stream, Int32Rect productRectPx, Int32Size pageSizePx, AdjustValuesEventArgs? adjustValuesEventArgs, bool fit, bool nest)
        {
            BitmapFrame outerbmp = GetImageBitmapFrame(stream);
            (double scaleP1, bool rotatingP1) =
                GetImageScaleFactor(outerbmp.PixelHeight,
                                    outerbmp.PixelWidth,
                                    productRectPx.Height,
                                    productRectPx.Width,
                                    fit);
            BitmapSource bms;
            ReadOnlyCollection<ColorContext>? contexts;
            try
            {
                // Scaling comes before rotation, so the factor computed on swapped sides matches
                // the rotated result.
                bms = new TransformedBitmap(outerbmp, new ScaleTransform(scaleP1, scaleP1));
                if (rotatingP1)
                {
                    bms = new TransformedBitmap(bms, new RotateTransform(-90));
                }
                bms.Freeze();
            }
            catch (Exception e)
            {
                throw new Exception("Image scale error", e);
            }

            contexts = null;
            try
            {
                // Contexts are read from the decoded frame. If reading throws, contexts stays null
                // and the finished page falls back to a Bgr24-derived context.
                contexts = outerbmp.ColorContexts;
            }
            catch (Exception)
            {
            }
            return GetBitmapFramePage(
                                bms,
                                contexts,
                                adjustValuesEventArgs,
                                productRectPx,
                                pageSizePx,
                                nest);
        }

        /// <summary>
        /// Every failure in format handling, adjustment, conversion, cropping or placement is
        /// rethrown under one message, with the cause as the inner exception.
        /// </summary>
        private BitmapFrame GetBitmapFramePage(BitmapSource bms, IList<ColorContext>? contexts, AdjustValuesEventArgs? adjustValuesEventArgs, Int32Rect prodSizeRectPx, Int32Size pageSizePx, bool nest)
        {
            ColorContext returnContext;
            try
            {
                // Embedded contexts are replaced only when the format conversion produced a new
                // one, as it does for gray and CMYK input.
                bms = CheckFormat(bms, out IList<ColorContext>? convertedContexts);
                if (convertedContexts != null)
                {
                    contexts = convertedContexts;
                }
                // Adjustments run only when arguments are given and they report a value as set.
                if (adjustValuesEventArgs != null && adjustValuesEventArgs.IsSet)
                {
                    bms = ColorAdjust.Adjust(bms, adjustValuesEventArgs, true, out string? iccProfileSource);
                }
                // Writes the system AdobeRGB path into the shared settings, so the path stays in
                // place for every later call on this instance.
                if (_profileSettings.UseIccProfile == ProfileOption.AdobeRgb)
                {
                    string? outputIccPath = GetAdobeProfile();
                    if (outputIccPath != null)
                    {
                        _profileSettings.IccProfileUri = outputIccPath;
                    }
                }
                // Colour conversion happens only when the profile path names an existing file.
                // Otherwise the pixels and contexts pass through unchanged.
                if (!string.IsNullOrWhiteSpace(_profileSettings.IccProfileUri)
                    && File.Exists(_profileSettings.IccProfileUri))
                {
                    ColorContext sourceContext;
                    // Source profile priority: the first embedded or converted context, then the
                    // AdobeRGB file when it is configured as the source, and otherwise a context
                    // derived from Bgr24.
                    if (contexts != null && contexts.Any())
                    {
                        sourceContext = contexts.First();
                    }
                    else if (_profileSettings.ProfileSource == ProfileSource.AdobeRgb)
                    {
                        string? outputIccPath = GetAdobeProfile();
                        if (outputIccPath != null)
                        {
                            sourceContext = new ColorContext(new Uri(outputIccPath));
                        }
                        else
                        {
                            sourceContext = new ColorContext(PixelFormats.Bgr24);
                        }
                    }
                    else
                    {
                        sourceContext = new ColorContext(PixelFormats.Bgr24);
                    }
                    bms = ConvertedBitmap(bms, sourceContext, _profileSettings.IccProfileUri, out ColorContext? destinationContext);
                    // On success the page is tagged with the destination profile. On failure the
                    // earlier contexts are kept.
                    if (destinationContext != default(ColorContext))
                    {
                        contexts = new ReadOnlyCollection<ColorContext>(new List<ColorContext> { destinationContext });
                    }
                }
                // Height comes before width. The crop keeps the product's aspect ratio, centred on
                // the image; a crop smaller than the product (fit) is then scaled up to it.
                bms = CropBitmap(bms, prodSizeRectPx.Height, prodSizeRectPx.Width);
                bms = ScaleBitmap(bms, prodSizeRectPx.Height, prodSizeRectPx.Width);
                BorderSetting borderSetting = new BorderSetting(prodSizeRectPx.X);
                // The image is placed at the product rectangle's X and Y offset inside a page of
                // pageSizePx.
                bms = PlaceBitmap(bms, prodSizeRectPx, pageSizePx, nest);
            }
            catch (Exception e)
            {
                throw new Exception("Image scale or crop error", e);
            }
            // With no known context the output is tagged with one derived from Bgr24.
            if (contexts == null || !contexts.Any())
            {
                returnContext = new ColorContext(PixelFormats.Bgr24);
            }
            else
            {
                returnContext = contexts[0];
            }
            return BitmapFrame.Create(bms, null, null, new ReadOnlyCollection<ColorContext>(new List<ColorContext> { returnContext }));
        }

        /// <summary>
        /// Looks for AdobeRGB1998.icc in the spool\drivers\color folder under the Windows system
        /// folder, and returns null when the file is absent.
        /// </summary>
        private string? GetAdobeProfile()
        {
            string SystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string outputIccPath = Path.Combine(Path.Combine(SystemFolder, "spool", "drivers", "color"), "AdobeRGB1998.icc");
            if (File.Exists(outputIccPath))
            {
                return outputIccPath;
            }
            return null;
        }


        private static BitmapFrame GetImageBitmapFrame(Stream stream, int count = 5)
        {
            try
            {
                // PreservePixelFormat keeps the file's own pixel format, so CheckFormat decides
                // whether to convert it. Only the first frame of a multi-frame file is used.
                BitmapFrame? bmb = (from x in BitmapDecoder.Create
                        (
                            stream,
                            BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile,
                            BitmapCacheOption.Default
                        ).Frames
                                    select x).FirstOrDefault();
                if (bmb == null)
                {
                    // This is caught by the general handler below, so the caller sees "File open
                    // error" wrapping "Empty image".
                    throw new Exception("Empty image");
                }
                bmb.Freeze();
                return bmb;
            }
            catch (IOException)
            {
                // Starting from 5, attempts run with counts 5 down to -1: seven tries and six
                // one-second waits before "File IO error". Because that exception is thrown inside
                // a catch block, it is not rewrapped by the handler below.
                if (count < 0)
                {
                    throw new Exception("File IO error");
                }
                Thread.Sleep(1000);
                // The stream is rewound because the failed decode may have moved its position.
                stream.Position = 0;
                return GetImageBitmapFrame(stream, count = count - 1);
            }
            catch (Exception e)
            {
                throw new Exception("File open error", e);
            }
        }

        private static BitmapSource CheckFormat(BitmapSource bitmap, out IList<ColorContext>? convertedContexts)
        {
            convertedContexts = null;
            PixelFormat format = bitmap.Format;
            // These formats are passed on as they are, with their contexts untouched.
            if (format == PixelFormats.Bgr24 ||
                format == PixelFormats.Bgr32 ||
                format == PixelFormats.Bgra32)
            {
                return bitmap;
            }
            // Gray and CMYK pixels are converted to Bgr24 and given a Bgr24-derived context, which
            // replaces the embedded one.
            if (format == PixelFormats.Gray16 ||
                format == PixelFormats.Gray2 ||
                format == PixelFormats.Gray32Float ||
                format == PixelFormats.Gray4 ||
                format == PixelFormats.Gray8 ||
                format == PixelFormats.Cmyk32)
            {
                bitmap = ConvertedFormat(bitmap, out ColorContext? colorContext);
                if (colorContext != null)
                {
                    convertedContexts = new ReadOnlyCollection<ColorContext>(new List<ColorContext> { colorContext });
                }
            }
            else
            {
                // Any other format, for example Rgb24, Pbgra32 or an indexed format, is converted
                // to Bgr24 but keeps its embedded contexts.
                bitmap = ConvertedFormat(bitmap);
                bitmap.Freeze();
            }
            return bitmap;
        }

        private static BitmapSource ConvertedFormat(BitmapSource bitmap, out ColorContext? colorContext)
        {
            try
            {
                // No palette is given and the alpha threshold is 0. If the conversion throws, the
                // original bitmap and a null context are returned.
                FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Bgr24, null, 0d);
                colorContext = new ColorContext(PixelFormats.Bgr24);
                return convertedBitmap;
            }
            catch (Exception)
            {
                colorContext = null;
                return bitmap;
            }
        }
        private static BitmapSource ConvertedFormat(BitmapSource bitmap)
        {
            try
            {
                FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap(bitmap, PixelFormats.Bgr24, null, 0d);
                return convertedBitmap;
            }
            catch (Exception)
            {
                return bitmap;
            }
        }

        /// <summary>
        /// A missing profile file or a failed conversion leaves the bitmap unchanged and sets
        /// destContext to null.
        /// </summary>
        private static BitmapSource ConvertedBitmap(BitmapSource bitmap, ColorContext sourceContext, string profileUri, out ColorContext? destContext)
        {
            if (!File.Exists(profileUri))
            {
                destContext = null;
                return bitmap;
            }
            destContext = new ColorContext(new Uri(profileUri));
            var converted = ConvertedBitmap(bitmap, sourceContext, destContext);
            // A reference comparison detects the fallback in the overload below, which returns its
            // input unchanged when conversion throws.
            if (converted == bitmap) destContext = null;
            return converted;
        }

        private static BitmapSource ConvertedBitmap(BitmapSource bitmap, ColorContext sourceContext, ColorContext destContext)
        {
            try
            {
                // The output is Bgr24 whatever the input format was.
                ColorConvertedBitmap convertedBitmap = new ColorConvertedBitmap(bitmap, sourceContext, destContext, PixelFormats.Bgr24);
                convertedBitmap.Freeze();
                return convertedBitmap;
            }
            catch (Exception)
            {
                return bitmap;
            }
        }

        private static BitmapSource CropBitmap(
            BitmapSource source,
            double pheight, double pwidth)
        {
            if (source == null)
            {
                throw new ArgumentException("null source");
            }
            Int32Rect cropRect = GetCropRect(source.PixelHeight, source.PixelWidth, pheight, pwidth);

            CroppedBitmap bitmap = new CroppedBitmap(
                source,
                cropRect);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// Returns the largest rectangle with the product's aspect ratio, centred on the image.
        /// Example: an image 3000 wide by 2000 high for a product 1200 by 1800 has a ratio of 1.5
        /// against 0.667. The crop is therefore 2000 high, 2000 × 1200 / 1800 = 1333 wide, and
        /// starts at X (3000 − 1333) / 2 = 833.
        /// </summary>
        private static Int32Rect GetCropRect(int pixelHeight, int pixelWidth, double pheight, double pwidth)
        {
            Int32Rect cropRect = new Int32Rect();
            double pageAspectRatio = pwidth / pheight;
            // An image wider than the product ratio keeps its full height and is trimmed left and
            // right. Otherwise it keeps its full width and is trimmed top and bottom.
            if (((double)pixelWidth / pixelHeight) > pageAspectRatio)
            {
                cropRect.Height = pixelHeight;
                // The cast truncates, so the crop can be up to one pixel smaller than the exact
                // ratio would give.
                cropRect.Width = (int)((pixelHeight) * pwidth / pheight);
                cropRect.Y = 0;
                cropRect.X = ((pixelWidth - cropRect.Width) / 2);
            }
            else
            {
                cropRect.Width = pixelWidth;
                cropRect.Height = (int)((pixelWidth) * pheight / pwidth);
                cropRect.X = 0;
                cropRect.Y = ((pixelHeight - cropRect.Height) / 2);
            }
            return cropRect;
        }
        private static BitmapSource ScaleBitmap(BitmapSource bms, int pixelHeight, int pixelWidth)
        {
            // The image is never shrunk. When one side is short, the larger factor is used, so
            // both sides reach the target. For example, 1000 by 1500 against 1200 by 1800 scales
            // by 1.2.
            if (bms.PixelWidth >= pixelWidth && bms.PixelHeight >= pixelHeight)
            {
                return bms;
            }
            int bw = bms.PixelWidth;
            int bh = bms.PixelHeight;

            double scaleX = (double)pixelWidth / bw;
            double scaleY = (double)pixelHeight / bh;
            double scale = Math.Max(scaleX, scaleY);
            // Factors within 1% of 1 are skipped to avoid resampling for a rounding difference.
            if (Math.Abs(scale - 1) < .01)
            {
                return bms;
            }
            Transform transform = new ScaleTransform(scale, scale);
            TransformedBitmap transBitmap = new TransformedBitmap(bms, transform);
            transBitmap.Freeze();
            return transBitmap;
        }

        private static BitmapSource PlaceBitmap(BitmapSource bms, Int32Rect imageRect, Int32Size pageRectPx, bool nest = false)
        {
            // The page takes the image's dpi and pixel format, so its pixel bytes can be copied
            // across unchanged.
            WriteableBitmap MainBitmap_ = new WriteableBitmap(pageRectPx.Width, pageRectPx.Height, bms.DpiX, bms.DpiY, bms.Format, null);
            WriteBlank(MainBitmap_);
            byte[] back;
            int bmsStride;
            back = GetPixels(bms, out bmsStride);
            // The rectangle is the destination on the page. The buffer is read row by row at the
            // image's own stride, so each image row contributes only its first rectangle-width
            // pixels.
            MainBitmap_.WritePixels(imageRect, back, bmsStride, 0);
            MainBitmap_.Freeze();
            return MainBitmap_;
        }

        private static void WriteBlank(WriteableBitmap image)
        {
            byte[] blackArr;
            int stride;
            blackArr = GetPixels(image, out stride);
            // Sets the first three bytes of each pixel to 255, which is white in Bgr24, Bgr32 and
            // Bgra32. A fourth byte, if present, keeps the value it was read with.
            int bytesPerpixel = image.Format.BitsPerPixel / 8;
            for (int i = 0; i < blackArr.Length; i += bytesPerpixel)
            {
                blackArr[i] = 255;
                blackArr[i + 1] = 255;
                blackArr[i + 2] = 255;
            }
            Int32Rect imageRect = new Int32Rect(0, 0, image.PixelWidth, image.PixelHeight);
            image.WritePixels(imageRect, blackArr, stride, 0);
        }

        private static byte[] GetPixels(BitmapSource image, out int stride)
        {
            // For the 24 and 32-bit formats that reach this point, the stride and the buffer
            // length agree. For example, Bgr24 at 1200 pixels wide has a stride of 3600 bytes.
            int bytesPerPixel = (image.Format.BitsPerPixel + 7) / 8;
            stride = image.PixelWidth * bytesPerPixel;

            int lengthPixel = image.Format.BitsPerPixel / 8;
            byte[] data = new byte[image.PixelHeight * image.PixelWidth * lengthPixel];
            image.CopyPixels(data, stride, 0);
            return data;
        }
    }
}
