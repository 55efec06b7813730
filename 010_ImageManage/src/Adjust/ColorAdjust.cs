/*
 * Adjusts lightness, red/green/blue balance and contrast of bitmaps by copying their pixels into a
 * byte array, passing every color byte through CalcAdjust, and writing the result into a
 * WriteableBitmap. The color offsets are first centered on their mean so only their differences
 * tint the image, then density is added to all three. One path returns a new bitmap; the ref
 * overloads rewrite an existing WriteableBitmap from its unmodified original, so repeated calls do
 * not compound. Gray8 sources take a single-channel path, and AdjustNonSRgb wraps the new-bitmap
 * path in color-space conversions done by ColorConvertedBitmap.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageManage.Adjust
{
    public static class ColorAdjust
    {
        /// <summary>
        /// Equals 127.5 squared, the square of the largest distance a byte can lie from the 127.5
        /// midpoint used by CalcAdjust; both curves use it so that their effect vanishes at 0 and
        /// 255.
        /// </summary>
        private const double Twoff = 16256.25;

        /// <summary>
        /// Returns the source itself, with msg null, when no values are given or they are not set;
        /// otherwise unpacks them into the full overload, which may return null on failure.
        /// </summary>
        public static BitmapSource Adjust(BitmapSource bitmapImage, AdjustValuesEventArgs adjustValues, bool freeze, out string msg)
        {
            if (adjustValues == null || !adjustValues.IsSet)
            {
                msg = null;
                return bitmapImage;
            }

            return Adjust(bitmapImage, adjustValues.Density, adjustValues.Red, adjustValues.Green, adjustValues.Blue, adjustValues.Contrast, freeze, out msg);
        }


        /// <summary>
        /// Adjust Picture colors
        /// </summary>
        /// <param name="bitmapImage">Source picture</param>
        /// <param name="denAdjust">Adjust picture lightness</param>
        /// <param name="redAdjust">Adjust picture red color</param>
        /// <param name="greenAdjust">Adjust picture green color</param>
        /// <param name="blueAdjust">Adjust picture blue color</param>
        /// <param name="contrast">Adjust picture contrast</param>
        /// <param name="freeze">Freeze picture</param>
        /// <param name="msg">Out: Error message</param>
        /// <returns>Adjusted picture - null in case of error populate <paramref name="msg"/></returns>
        private static WriteableBitmap? Adjust(BitmapSource bitmapImage, sbyte denAdjust, sbyte redAdjust, sbyte greenAdjust, sbyte blueAdjust, sbyte contrast, bool freeze, out string msg)
        {
            // Pixel format support only 24bppBGR, 32bppBGR, 32bppBGRA
            if (bitmapImage.Format != PixelFormats.Bgr24 && bitmapImage.Format != PixelFormats.Bgr32 && bitmapImage.Format != PixelFormats.Bgra32)
            {
                // An unsupported format still yields a writable copy of the unadjusted source,
                // with msg reporting the format.
                msg = "Invalid format";
                return new WriteableBitmap(bitmapImage);
            }
            msg = null;

            // Example: red 20, green 0, blue -20 and density 5 give avg 0 and offsets 25, 5 and
            // -15; equal red, green and blue values cancel out entirely, so only density brightens
            // or darkens all channels alike.
            double avg = (redAdjust + greenAdjust + blueAdjust) / 3.0;
            double colorValue1 = redAdjust - avg;
            double colorValue2 = greenAdjust - avg;
            double colorValue3 = blueAdjust - avg;

            if (denAdjust != 0)
            {
                colorValue1 += denAdjust;
                colorValue2 += denAdjust;
                colorValue3 += denAdjust;
            }

            // Holds bits per pixel (24 or 32 here); the stride rounds width times bits up to whole
            // bytes, giving rows with no padding.
            int bytesPerPixel = (bitmapImage.Format).BitsPerPixel;

            // Size of a Scan0 line 
            int stride = (bitmapImage.PixelWidth * bytesPerPixel + 7) / 8;
            int bytePerPixel = bytesPerPixel / 8;

            var pixels = new byte[bitmapImage.PixelHeight * stride];

            bitmapImage.CopyPixels(pixels, stride, 0);

            int components;

            switch (bytesPerPixel)
            {
                case 24: components = 3; break; // 24bppBGR - red is the third item
                case 32: components = 4; break;
                default: return null;
            }

            // Rows are packed without padding, so stepping by 3 or 4 bytes visits every pixel;
            // bytes are in B, G, R order, and a fourth byte (alpha or unused) is left as is.
            for (int i = 0; i < pixels.Length; i += components)
            {
                byte r = pixels[i + 2];
                byte g = pixels[i + 1];
                byte b = pixels[i];

                pixels[i] = CalcAdjust(b, colorValue3, contrast);
                pixels[i + 1] = CalcAdjust(g, colorValue2, contrast);
                pixels[i + 2] = CalcAdjust(r, colorValue1, contrast);
            }

            try
            {
                var writeableBitmap = new WriteableBitmap(bitmapImage);

                // The stride passed here equals the one used by CopyPixels, because both accepted
                // formats use whole bytes per pixel.
                writeableBitmap.WritePixels(new Int32Rect(0, 0, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight), pixels, writeableBitmap.PixelWidth * bytePerPixel, 0);

                if (freeze)
                {
                    // A frozen bitmap cannot be modified afterwards and can be read from other
                    // threads.
                    writeableBitmap.Freeze();
                }

                return writeableBitmap;
            }
            catch (OutOfMemoryException)
            {
                // Both failure paths return null with msg set, so callers must check the result.
                msg = "Out of memory";
                return null;
            }
            catch
            {
                msg = "Bitmap error";
                return null;
            }
            finally
            {
                pixels = null;
            }
        }

        /// <summary>
        /// Adjust WriteableBitmap colors
        /// </summary>
        /// <param name="bitmapImage">Adjusted WriteableBitmap</param>
        /// <param name="bitmapImageOriginal">Source image for <paramref name="bitmapImage"/></param>
        /// <param name="adjustValues">Color adjust values</param>
        public static void Adjust(ref WriteableBitmap bitmapImage, BitmapSource bitmapImageOriginal, AdjustValuesEventArgs adjustValues)
        {
            // A null bitmap or null values leave the reference untouched; otherwise Reset decides
            // whether the original is restored instead of adjusted.
            if (bitmapImage == null)
            {
                return;
            }

            if (adjustValues == null)
            {
                return;
            }

            Adjust(ref bitmapImage, bitmapImageOriginal, adjustValues.Density, adjustValues.Red, adjustValues.Green, adjustValues.Blue, adjustValues.Contrast, adjustValues.Reset);
        }

        /// <summary>
        /// Adjust WriteableBitmap colors
        /// </summary>
        /// <param name="bitmapImage">Adjusted WriteableBitmap</param>
        /// <param name="bitmapImageOriginal">Source image for <paramref name="bitmapImage"/></param>
        /// <param name="denAdjust">Adjust picture lightness</param>
        /// <param name="redAdjust">Adjust picture red color</param>
        /// <param name="greenAdjust">Adjust picture green color</param>
        /// <param name="blueAdjust">Adjust picture blue color</param>
        /// <param name="contrast">Adjust picture contrast</param>
        /// <param name="reset">Reset <paramref name="bitmapImage"/> to source image</param>
        public static void Adjust(ref WriteableBitmap bitmapImage, BitmapSource bitmapImageOriginal, sbyte denAdjust, sbyte redAdjust, sbyte greenAdjust, sbyte blueAdjust, sbyte contrast, bool reset)
        {
            // Pixel format support only 24bppBGR, 32bppBGR, 32bppBGRA
            if (bitmapImageOriginal.Format != PixelFormats.Bgr24 && bitmapImageOriginal.Format != PixelFormats.Bgr32 && bitmapImageOriginal.Format != PixelFormats.Bgra32)
            {
                // Gray8 goes to its single-channel routine; any other unsupported format replaces
                // the target with a copy of the original, and the switch below returns before
                // writing unless that format is 24 or 32 bits.
                if (bitmapImageOriginal.Format == PixelFormats.Gray8)
                {
                    AdjustGray8(ref bitmapImage, bitmapImageOriginal, denAdjust, contrast, reset);
                    return;
                }
                // If user input invalid format create copy of source image
                bitmapImage = new WriteableBitmap(bitmapImageOriginal);
            }

            double avg = (redAdjust + greenAdjust + blueAdjust) / 3.0;
            double colorValue1 = redAdjust - avg;
            double colorValue2 = greenAdjust - avg;
            double colorValue3 = blueAdjust - avg;

            if (denAdjust != 0)
            {
                colorValue1 += denAdjust;
                colorValue2 += denAdjust;
                colorValue3 += denAdjust;
            }

            int bytesPerPixel = (bitmapImageOriginal.Format).BitsPerPixel;

            // Size of a Scan0 line 
            int stride = (bitmapImageOriginal.PixelWidth * bytesPerPixel + 7) / 8;
            int bytePerPixel = bytesPerPixel / 8;

            // Pixels always come from the original, so each call restarts from unadjusted data and
            // new settings replace earlier ones rather than adding to them.
            var pixels = new byte[bitmapImageOriginal.PixelHeight * stride];

            bitmapImageOriginal.CopyPixels(pixels, stride, 0);

            int components;

            switch (bytesPerPixel)
            {
                case 24: components = 3; break; // 24bppBGR - red index 2
                case 32: components = 4; break;
                default: return;
            }

            // With reset set, the loop is skipped and the original's pixels are written back
            // unchanged.
            if (!reset)
            {
                for (int i = 0; i < pixels.Length; i += components)
                {
                    // Temporary for each pixel
                    byte r = pixels[i + 2];
                    byte g = pixels[i + 1];
                    byte b = pixels[i];

                    pixels[i] = CalcAdjust(b, colorValue3, contrast);
                    pixels[i + 1] = CalcAdjust(g, colorValue2, contrast);
                    pixels[i + 2] = CalcAdjust(r, colorValue1, contrast);
                }
            }

            // The buffer is sized from the original, so bitmapImage must match its pixel size and
            // format.
            bitmapImage.WritePixels(new Int32Rect(0, 0, bitmapImage.PixelWidth, bitmapImage.PixelHeight), pixels, bitmapImage.PixelWidth * bytePerPixel, 0);
        }

        public static void AdjustGray8(ref WriteableBitmap bitmapImage, BitmapSource bitmapImageOriginal, sbyte denAdjust, sbyte contrast, bool reset)
        {
            // Only density applies here; red, green and blue balance have no single gray channel
            // to act on.
            double colorValue1 = 0;

            if (denAdjust != 0)
            {
                colorValue1 += denAdjust;
            }

            int bytesPerPixel = (bitmapImageOriginal.Format).BitsPerPixel;

            // Size of a Scan0 line 
            int stride = (bitmapImageOriginal.PixelWidth * bytesPerPixel + 7) / 8;

            var pixels = new byte[bitmapImageOriginal.PixelHeight * stride];

            bitmapImageOriginal.CopyPixels(pixels, stride, 0);

            int components;

            switch (bytesPerPixel)
            {
                case 8: components = 1; break;
                case 24: components = 3; break; // 24bppBGR - red index 2
                case 32: components = 4; break;
                default: return;
            }

            if (!reset)
            {
                // For 8-bit data each byte is one pixel, adjusted with the same curve as a color
                // channel.
                for (int i = 0; i < pixels.Length; i += components)
                {
                    // Temporary for each pixel
                    byte r = pixels[i];

                    pixels[i] = CalcAdjust(r, colorValue1, contrast);
                }
            }

            bitmapImage.WritePixels(new Int32Rect(0, 0, bitmapImage.PixelWidth, bitmapImage.PixelHeight), pixels, stride, 0);
        }

        /// <summary>
        /// Converts the source from sourceContext into a color context built from Bgr24, adjusts
        /// it, and converts the result back; a FileFormatException during conversion leaves the
        /// source unconverted and adjusts it directly.
        /// </summary>
        public static BitmapSource AdjustNonSRgb(BitmapSource bitmapImage, ColorContext sourceContext, AdjustValuesEventArgs adjustValues, out string msg)
        {
            BitmapSource convertedSource;

            try
            {
                // Convert source to sRGB
                convertedSource = GetConvertedSource(bitmapImage, sourceContext, new ColorContext(PixelFormats.Bgr24));
            }
            catch (System.IO.FileFormatException)
            {
                convertedSource = bitmapImage;
            }
            catch (Exception)
            {
                throw;
            }

            // Adjust sRGB bitmap
            var adjustedSource = Adjust(convertedSource, adjustValues, false, out msg);

            // Convert sRGB bitmap back to the source color space, unless it was not converted or
            // the adjustment failed (null, with msg set)
            if (adjustedSource != null && convertedSource != bitmapImage)
                adjustedSource = GetConvertedSource(adjustedSource, new ColorContext(PixelFormats.Bgr24), sourceContext);

            return adjustedSource;
        }

        /// <summary>
        /// Maps one channel byte: it is centered on 127.5, bent by the contrast curve, shifted by
        /// the color curve, then re-centered, rounded and clamped to 0..255.
        /// </summary>
        private static byte CalcAdjust(byte currentValue, double adjustValue, double contrastValue)
        {
            // Pure black and pure white are returned as is, so no setting alters 0 or 255.
            if (currentValue == 0)
            {
                return 0;
            }
            if (currentValue == 255)
            {
                return 255;
            }

            double offsetValue = currentValue - 127.5;

            if (contrastValue != 0)
            {
                offsetValue = CalcContrast1(offsetValue, contrastValue);
            }

            double clrValue = 0.0;

            if (adjustValue != 0)
            {
                clrValue = CalcColor(offsetValue, adjustValue);
            }

            // Example: byte 128 with adjust 10 and no contrast gives offset 0.5 and a color shift
            // of about -9.9998, so the rounded sum, about 118.0, yields 118.
            double current = Math.Round(offsetValue + clrValue + 127.5);

            // Contrast and color shifts can push values past either end, so the result is clamped
            // before conversion.
            if (current < 0)
            {
                current = 0;
            }
            else if (current > 255)
            {
                current = 255;
            }
            return Convert.ToByte(current);
        }

        /// <summary>
        /// A parabola in the offset: it is zero at ±127.5 and equals -adjustValue at the midpoint,
        /// so the shift is strongest in midtones and fades toward the extremes.
        /// </summary>
        private static double CalcColor(double offsetValue, double adjustValue)
        {
            return ((adjustValue / Twoff * ((offsetValue * offsetValue) - Twoff)));
        }

        private static double CalcContrast1(double offsetValue, double adjustValue)
        {
            // Example: contrast 100 gives -0.0001; the curve keeps ±127.5 fixed and maps 0 to 0,
            // and its slope at the midpoint is 1 + 16256.25 × 0.0001 ≈ 2.63, stretching midtones
            // apart, while negative contrast flattens them.
            adjustValue = -adjustValue / 1000000.0;
            return (Math.Pow(offsetValue, 3) * adjustValue) + (offsetValue * (1 - Twoff * adjustValue));
        }

        /// <summary>
        /// Convert bitmapimage to the desired colorspace
        /// </summary>
        public static BitmapSource GetConvertedSource(BitmapSource bitmapImage, ColorContext sourceContext, ColorContext destContext)
        {
            // ColorConvertedBitmap takes its settings between BeginInit and EndInit; the output is
            // always Bgr24 whatever the source format.
            var cb = new ColorConvertedBitmap();
            cb.BeginInit();
            cb.DestinationFormat = PixelFormats.Bgr24;
            cb.Source = bitmapImage;

            // Specify the source and destination color contexts 
            cb.SourceColorContext = sourceContext;
            cb.DestinationColorContext = destContext;
            cb.EndInit();

            return cb;
        }
    }
}
