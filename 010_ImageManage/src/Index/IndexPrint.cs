/*
 * Draws order sheets with WPF and saves each as a 360 dpi JPEG with a GUID file name. For an index
 * print, image entries are split into pages by how many grid rows fit under the maximum height.
 * Each page's cells are laid out in 96-per-inch units, then the page is drawn with a header and
 * thumbnails and saved. The caller gets back the file and height in millimetres of each page that
 * saved. For an ID print, one landscape sheet gets order text on the left and up to two thumbnails
 * on the right. Constructor settings are the only state that calls share.
 */
using BeltaLix.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ImageManage.Index
{
    public class IndexPrint : IIndexPrint
    {
        private readonly int _widthMm;
        private readonly double _widthIn;
        private const double marginIn = 0.01;
        private readonly double? _fixedPrintHtMm;
        private readonly string _logoFileName;
        private bool _isMetric;
        private readonly PrinterModelEnum _printerType;
        private readonly PrintMode _printMode;
        private const int Dpi = 360;
        private readonly double _topMarginIn = 0.45;
        private readonly double _bottomMarginIn = 0.25;
        private readonly double _thumbNailSizeIn = 0.8;

        /// <summary>
        /// The width arrives in tenths of a millimetre and is cut to whole millimetres by integer
        /// division: 1524 becomes 152 mm, about 5.98 in. Passing a fixed height switches to
        /// fixed-size pages.
        /// </summary>
        public IndexPrint(int widthMmx10, string logoFileName,
          PrinterModelEnum printerType, bool isMetric,
              double? fixedPrintHtMm = null, double thumbNailSize = 0.8)
        {
            _printMode = fixedPrintHtMm == null ? PrintMode.Growhorizontal : PrintMode.FixedSize;
            _widthMm = widthMmx10 / 10;
            _fixedPrintHtMm = fixedPrintHtMm;
            _widthIn = _widthMm / 25.4;
            _thumbNailSizeIn = thumbNailSize;
            _logoFileName = logoFileName;
            _isMetric = isMetric;
            _printerType = printerType;
        }

        /// <summary>
        /// Uses square thumbnails of the configured size in inches. Pages are laid out first, then
        /// rendered, and only pages that saved appear in the result.
        /// </summary>
        public List<(string fileName, double heightMm)> SaveIndexPrint(
            string labName, string customerName, string orderNumber,
            string date, int printQuantity, int imageQuantity, string folder, List<ImagePrintSize> imageFilesList)
        {
            var thumbNailSize = new Size(_thumbNailSizeIn, _thumbNailSizeIn);
            var pages = GetImageRects(thumbNailSize, imageFilesList);
            return SaveIndexPages(pages, labName, $"{date} Order:{orderNumber}: {customerName}",
              $"{printQuantity} prints {imageQuantity} images", folder);
        }

        public string? SaveIdPrint(double length, string orderNumber, string media, string lengths,
          string date, int printQuantity, int imageQuantity, string folder, string imageFile1, string? imageFile2 = null)
        {
            // The length comes in millimetres and becomes inches. Both sides are then expressed in
            // 96-per-inch units, the width taken from the paper width.
            length /= 25.4;
            var printSize = new Size(_widthMm * 96 / 25.4, length * 96);
            // Arguments bind by position. The date fills the parameter named media, media fills
            // size, and lengths fills lengths. These later become the second, third and fourth
            // text lines.
            return SaveIdPrint(
              printSize, "" + "Order:" + orderNumber,
              date, media, lengths, printQuantity, imageQuantity, folder, imageFile1, imageFile2);
        }

        /// <summary>
        /// Returns null when encoding or writing the file fails. Otherwise returns the path of a
        /// new JPEG with a GUID name.
        /// </summary>
        private string? SaveIdPrint(Size printSize, string orderNumber,
          string media, string size, string lengths, int quantity,
          int imageQuantity, string folder, string imageFile1, string? imageFile2)
        {
            // The sheet is always drawn landscape, so a tall size is swapped before drawing and
            // before the pixel size is computed.
            RotateSize(ref printSize);
            var dv = GetDvOrderPrint(printSize, orderNumber, media, size, lengths, quantity, imageQuantity, imageFile1, imageFile2);
            var fileName = Path.Combine(folder, $"{Guid.NewGuid()}.jpg");
            try
            {
                if (!SaveImage(dv, printSize, Dpi, fileName)) return null;
            } catch (Exception exc)
            {
                return null;
            }
            return fileName;
        }

        /// <summary>
        /// In fixed-size mode, returns the fixed height in inches. Otherwise it caps the requested
        /// height at 6 in for every printer type, so 7.3 gives 6 and 3.2 stays 3.2.
        /// </summary>
        private double GetMaxPrintHtIn(double heightIn)
        {
            if (_printMode == PrintMode.FixedSize && _fixedPrintHtMm != null) return (double)_fixedPrintHtMm / 25.4;
            switch (_printerType)
            {
                case PrinterModelEnum.Ultra3_5:
                case PrinterModelEnum.Ultra3_5_Gloss:
                    {
                        return (heightIn > 6 ? 6 : heightIn);
                    }
                case PrinterModelEnum.Cp1500_3_5:
                    {
                        return (heightIn > 6 ? 6 : heightIn);
                    }
                default:
                    {
                        return heightIn > 6 ? 6 : heightIn;
                    }
            }
        }

        /// <summary>
        /// Returns the page-height ceiling with no requested height. SplitPages uses it to decide
        /// how many rows fit on a page.
        /// </summary>
        private double GetMaxPrintHtIn()
        {
            if (_printMode == PrintMode.FixedSize && _fixedPrintHtMm != null) return (double)_fixedPrintHtMm / 25.4;
            switch (_printerType)
            {
                case PrinterModelEnum.Ultra3_5:
                    {
                        return 6;
                    }
                case PrinterModelEnum.Ultra3_5_Gloss:
                    {
                        return 6;
                    }
                case PrinterModelEnum.Cp1500_3_5:
                    {
                        return 6;
                    }
                default:
                    {
                        return 6;
                    }
            }
        }

        /// <summary>
        /// Leaves the size alone when it is already wider than tall. Otherwise it swaps the sides,
        /// so 576 x 1152 becomes 1152 x 576.
        /// </summary>
        private static void RotateSize(ref Size size)
        {
            if (size.Width > size.Height) return;

            (size.Width, size.Height) = (size.Height, size.Width);
        }

        /// <summary>
        /// Draws the image aligned to the bottom-right of rect and puts the label at the image's
        /// top-left corner. It returns false only when DrawImage throws, for example when the file
        /// is missing.
        /// </summary>
        private static bool DrawThumbnail(DrawingContext dc, Rect rect, double emSize, string imageFileName, string text)
        {
            Rect imageRect;
            try
            {
                imageRect = DrawImage(dc, imageFileName, rect, false);
            } catch (Exception exc)
            {
                return false;
            }
            var ft = GetText(text, emSize, new SolidColorBrush(Colors.DarkRed), rect.Width);
            ft.MaxTextWidth = rect.Width;
            ft.MaxTextHeight = rect.Height / 3;
            var pt = new Point(imageRect.Left, imageRect.Top);
            DrawText(dc, pt, text, emSize, rect.Width, rect.Height / 3, new SolidColorBrush(Colors.DarkRed));
            return true;
        }

        /// <summary>
        /// Used for index cells. When printSize is given, the file label goes at the cell's
        /// top-left, the print size at the bottom-left, and the quantity near the bottom-right.
        /// Without it, the label sits on the image's corner.
        /// </summary>
        private static bool DrawThumbnail(DrawingContext dc,
          Rect rect, double emSize, string imageFileName, string text, string printSize, int qty, bool centre)
        {
            Rect imageRect;
            try
            {
                imageRect = DrawImage(dc, imageFileName, rect, centre);
            }
            catch (Exception exc)
            {
                return false;
            }
            var ft = GetText(text, emSize, new SolidColorBrush(Colors.DarkRed), rect.Width);
            ft.MaxTextWidth = rect.Width;
            ft.MaxTextHeight = rect.Height / 3;
            Point pt;
            if (!string.IsNullOrWhiteSpace(printSize))
            {
                pt = new Point(rect.Left, rect.Top);
                DrawText(dc, new Point(rect.Left, rect.Bottom - 4), printSize, emSize, rect.Width / 2, rect.Height / 4,
                  new SolidColorBrush(Colors.DarkBlue), TextAlignment.Left);
                var t = qty.ToString();
                // The quantity is right-padded to five characters, so 12 prints as "   12".
                DrawText(dc, new Point(rect.Right - 9, rect.Bottom - 4), $"{qty,5}", emSize, rect.Width / 4, rect.Height / 4, 
                  new SolidColorBrush(Colors.DarkBlue), TextAlignment.Left);
            }
            else
            {
                pt = new Point(imageRect.Left, imageRect.Top);
            }
            DrawText(dc, pt, text, emSize, rect.Width, rect.Height / 3, new SolidColorBrush(Colors.DarkRed), TextAlignment.Left);
            return true;
        }

        /// <summary>
        /// Paints a white box the size of the measured text before drawing it, so the text stays
        /// readable over image pixels.
        /// </summary>
        private static void DrawText(DrawingContext dc, Point point, string text, double emSize, double width, double height,
            Brush brush, TextAlignment textAlignment = TextAlignment.Left)
        {
            var ft = GetText(text, emSize, brush, width);
            ft.TextAlignment = textAlignment;
            ft.MaxTextWidth = width;
            ft.MaxTextHeight = height;
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.White, 1), new Rect(point, new Size(ft.Width, ft.Height)));
            dc.DrawText(ft, point);
        }

        /// <summary>
        /// Places the first thumbnail in the top-right quarter. Dividing by 2.05 leaves a small
        /// gap: a width of 1000 gives about 487.8. Returns the thumbnail's left edge so the caller
        /// can limit text width.
        /// </summary>
        private static double DrawThumbnail1(DrawingContext dc, Rect rect, double emSize, string imageFileName)
        {
            var thumbRect = new Rect();
            thumbRect.Width = rect.Width / 2.05;
            thumbRect.Height = rect.Height / 2.05;
            thumbRect.X = rect.X + rect.Width / 2;
            thumbRect.Y = rect.Y;
            DrawThumbnail(dc, thumbRect, emSize, imageFileName, "Print #1");
            return thumbRect.X;
        }

        /// <summary>
        /// Places the second thumbnail in the bottom-right quarter and labels it with the print
        /// count.
        /// </summary>
        private static double DrawThumbnail2(DrawingContext dc, Rect rect, double emSize, string imageFileName, int printCount)
        {
            var thumbRect = new Rect();
            thumbRect.Width = rect.Width / 2.05;
            thumbRect.Height = rect.Height / 2.05;
            thumbRect.X = rect.X + rect.Width / 2;
            thumbRect.Y = rect.Y + rect.Height / 2;
            DrawThumbnail(dc, thumbRect, emSize, imageFileName, $"Print #{printCount}");
            return thumbRect.X;
        }

        /// <summary>
        /// Builds the ID sheet inside a 10-unit border. Thumbnails go on the right half, and text
        /// stacks downward from the top-left in this order: logo, line1 in dark red, line2, line3,
        /// the count summary, then line4. The caller must render the returned visual after it is
        /// closed here.
        /// </summary>
        private DrawingVisual GetDvOrderPrint(Size printSize, string line1, string line2, string line3, 
            string line4, int printQuantity, int imageQuantity, string imageFileName1, string? imageFileName2 = null)
        {
            var rect = new Rect(new Point(10, 10), new Size(printSize.Width - 20, printSize.Height - 20));
            var dv = new DrawingVisual();
            var dc = dv.RenderOpen();
            double textEmSize = 12;
            dc.DrawRectangle(Brushes.White, null, new Rect(printSize));
            double range1 = 0;
            try
            {
                // A range stays 0 only if this call throws. DrawThumbnail already catches image
                // load failures itself.
                range1 = DrawThumbnail1(dc, rect, 8, imageFileName1);
            } catch (Exception exc) { }
            double range2 = 0;
            if (imageFileName2 != null)
                try
                {
                    range2 = DrawThumbnail2(dc, rect, 8, imageFileName2, printQuantity);
                } catch (Exception exc) { }

            // When a thumbnail is drawn, its left edge is about half the sheet width, so text
            // wraps within the left half. If both ranges are 0, text may use the full width.
            var maxWidth = printSize.Width - Math.Max(range1, range2);

            // Text starts at (10, 20), because rect.Y and rect.Top are both 10.
            var point = new Point(rect.X, rect.Y + rect.Top);
            SolidColorBrush brush;
            if (!string.IsNullOrWhiteSpace(_logoFileName))
            {
                // The logo is decoded at 30 pixels high, and the text below is pushed down by the
                // logo's height.
                var src = GetBitmapImage(_logoFileName, 30);
                if (src != null)
                {
                    dc.DrawImage(src, new Rect(point, new Size(src.Width, src.Height)));
                    point.Offset(0, src.Height);
                }
            }
            brush = new SolidColorBrush(Colors.DarkRed);
            var ft = GetText(line1, textEmSize, brush, maxWidth);
            dc.DrawText(ft, point);
            point.Offset(0, ft.Height);
            brush = new SolidColorBrush(Colors.Black);
            if (!string.IsNullOrWhiteSpace(line2))
            {
                var fts = GetText(line2, textEmSize, brush, maxWidth);
                dc.DrawText(fts, point);
                point.Offset(0, fts.Height);
            }
            if (!string.IsNullOrWhiteSpace(line3))
            {
                var ftw = GetText(line3 ?? "", textEmSize, brush, maxWidth);
                dc.DrawText(ftw, point);
                point.Offset(0, ftw.Height);
            }
            // DrawSummary does not move the point, so the returned height is applied here.
            var ftCount = DrawSummary(ref point, dc, textEmSize, printQuantity, imageQuantity, brush, maxWidth);
            point.Offset(0, ftCount);

            if (!string.IsNullOrWhiteSpace(line4))
            {
                var ftt = GetText(line4 ?? "", textEmSize, brush, maxWidth);
                dc.DrawText(ftt, point);
            }
            dc.Close();
            return dv;
        }

        [STAThread]
        private double GetHeight(FormattedText formattedText)
        {
            var pt = new Point(0, 0);
            var geometry = formattedText.BuildGeometry(pt);
            var p = new System.Windows.Shapes.Path { Data = geometry };
            var height = p.Height;
            return height;
        }

        /// <summary>
        /// Builds a line like "1 image 3 prints", using singular for a count of exactly 1 and
        /// plural otherwise, including 0. Returns the text height so the caller can advance.
        /// </summary>
        private double DrawSummary(ref Point point, DrawingContext dc, double emSize,
          int printQuantity, int imageQuantity, Brush brush, double maxWidth)
        {
            string printString;
            if (printQuantity == 1)
            {
                printString = $"{printQuantity} print";
            }
            else
            {
                printString = $"{printQuantity} prints";
            }
            string imageString;
            if (imageQuantity == 1)
            {
                imageString = $"{imageQuantity} image";
            }
            else
            {
                imageString = $"{imageQuantity} images";
            }
            var count = imageString + " " + printString;
            var ftCount = GetText(count, emSize, brush, maxWidth);
            dc.DrawText(ftCount, point);
            return ftCount.Height;
        }

        /// <summary>
        /// Uses a fixed en-US culture and Arial and wraps at maxWidth. Measured sizes therefore do
        /// not depend on the machine's culture.
        /// </summary>
        private static FormattedText GetText(string text, double emSize, Brush brush, double maxWidth)
        {
            return new FormattedText(text, new CultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight,
                new Typeface("Arial"), emSize, brush, new NumberSubstitution(), TextFormattingMode.Ideal, 1.0)
            {
                MaxTextWidth = maxWidth
            };
        }

        /// <summary>
        /// Scales the image uniformly by the smaller of the two ratios so it fits inside rect. For
        /// a 100 x 50 rect and a 200 x 200 image, the ratios are 0.25 and 0.5, so it is drawn at 50
        /// x 50. Centred mode puts it in the middle; otherwise it sits in the bottom-right corner.
        /// </summary>
        private static Rect DrawImage(DrawingContext dc, string imageFileName, Rect rect, bool centre = false)
        {
            var imageRect = new Rect();
            var bitmapImage = GetBitmapImage(imageFileName, 300);
            // Throwing here lets both DrawThumbnail overloads report failure through their catch.
            if (bitmapImage == null) throw new NullReferenceException("Missing file");

            var heightRatio = rect.Height / bitmapImage.Height;
            var widthRatio = rect.Width / bitmapImage.Width;
            if (heightRatio < widthRatio)
            {
                imageRect.Height = bitmapImage.Height * heightRatio;
                imageRect.Width = bitmapImage.Width * heightRatio;
            }
            else
            {
                imageRect.Height = bitmapImage.Height * widthRatio;
                imageRect.Width = bitmapImage.Width * widthRatio;
            }

            if (centre)
            {
                imageRect.X = rect.X + (rect.Width - imageRect.Width) / 2;
                imageRect.Y = rect.Y + (rect.Height - imageRect.Height) / 2;
            }
            else
            {
                imageRect.X = rect.Width - imageRect.Width + rect.X;
                imageRect.Y = rect.Height - imageRect.Height + rect.Y;
            }
            dc.DrawImage(bitmapImage, imageRect);
            return imageRect;
        }

        /// <summary>
        /// Returns null when the file does not exist or loading fails. Setting only
        /// DecodePixelHeight lets the decoder scale the width in proportion.
        /// </summary>
        private static ImageSource? GetBitmapImage(string imageFileName, int decodeHeight)
        {
            if (!File.Exists(imageFileName)) return null;

            try
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.DecodePixelHeight = decodeHeight;
                bitmapImage.UriSource = new Uri(imageFileName);
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts 96-per-inch units to pixels at the given dpi. A 574-unit width at 360 dpi
        /// becomes about 2153 pixels. The frozen bitmap is encoded as JPEG in memory before being
        /// written.
        /// </summary>
        private static bool SaveImage(DrawingVisual drawingVisual, Size printSize, int dpi, string filename)
        {
            var widthPixels = (int)Math.Round(printSize.Width * dpi / 96);
            var heightPixels = (int)Math.Round(printSize.Height * dpi / 96);
            var target = new RenderTargetBitmap(widthPixels, heightPixels, dpi, dpi, PixelFormats.Pbgra32);
            target.Render(drawingVisual);
            target.Freeze();
            using (var stream = new MemoryStream())
            {
                var encoder = default(BitmapEncoder);
                encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(target));
                encoder.Save(stream);
                var result = WriteImage(filename, stream);
                stream.Close();
                return result;
            }
        }

        /// <summary>
        /// Retries a failed write every second. Attempts with count 0 through 5 run, so there are
        /// six tries and about five seconds of waiting before it returns false.
        /// </summary>
        private static bool WriteImage(string filename, MemoryStream stream, int count = 0)
        {
            try
            {
                File.WriteAllBytes(filename, stream.ToArray());
                return true;
            }
            catch (Exception)
            {
                if (count > 4) return false;
                Thread.Sleep(1000);
                count++;
                return WriteImage(filename, stream, count);
            }
        }

        private IList<IndexPage> GetImageRects(Size _imageSizeIn, List<ImagePrintSize> images)
        {
            var pages = new List<IndexPage>();
            // Each column takes a thumbnail plus a 0.01 in margin on each side. A 5.98 in width
            // with 0.8 in thumbnails gives floor(5.98 / 0.82) = 7 columns. At least one column is
            // kept.
            var columns = (int)Math.Floor(_widthIn / (_imageSizeIn.Width + marginIn * 2));
            if (columns == 0) columns = 1;
            var imagesPages = SplitPages(images, _imageSizeIn, columns);

            foreach (var imagesPage in imagesPages)
            {
               var (imageRects, pageHeightIn) = GetImageRects1(_imageSizeIn, imagesPage);
                var indexPage = new IndexPage();
                indexPage.ImageRects = imageRects;
                indexPage.PageHeightIn = pageHeightIn;
                pages.Add(indexPage);
            }
            return pages;
        }

        /// <summary>
        /// Lays out one page's cells in 96-per-inch units, filling row by row, and returns them
        /// with the page height in inches. The last row may be partly filled.
        /// </summary>
        private (IList<ImageRect>, double)
            GetImageRects1(Size _imageSizeIn, List<ImagePrintSize> images)
        {
            double _topMargin = _topMarginIn * 96.0;
            var margin = 96 * marginIn;
            int columns = (int)Math.Floor(_widthIn / (_imageSizeIn.Width + marginIn * 2));
            var rows = (int)Math.Ceiling(images.Count / (double)columns);
            double pageHeightIn;
            if (_fixedPrintHtMm != null)
                pageHeightIn = (double)_fixedPrintHtMm / 25.4;
            else
                pageHeightIn = _topMarginIn + _bottomMarginIn + (rows * (_imageSizeIn.Height + marginIn * 2));
            pageHeightIn = GetMaxPrintHtIn(pageHeightIn);
            var page2height = _imageSizeIn.Height * 96.0;
            var imageRects = new List<ImageRect>();
            var imageSize = new Size(_imageSizeIn.Width * 96.0, _imageSizeIn.Height * 96.0);
            // x1 offsets the grid so that its total width, columns times cell pitch, is centred on
            // the page.
            double x1 = 96.0 * _widthIn / 2 - (columns * (imageSize.Width + margin * 2.0) / 2);
            int j = 0;
            for (int row = 0; row < rows; row++)
            {
                // Row y starts at the 43.2-unit top margin, adds two margins per preceding row
                // plus one for this row, and adds the thumbnail heights of rows above.
                var y = _topMargin + (row * 2 + 1) * margin + row * page2height;
                for (int column = 0; column < columns; column++)
                {
                    if (j <= images.Count - 1)
                    {
                        var imageLocation = images[j++];
                        var point = new Point(x1 + margin * 2.0 * (column + 1) + imageSize.Width * column, y);
                        var rect = new Rect(point, imageSize);
                        imageRects.Add(new ImageRect(rect, imageLocation.FileName, imageLocation.PrintSize, imageLocation.Qty));
                    }
                }
            }
            return (imageRects, pageHeightIn);
        }

        /// <summary>
        /// Renders pages in order and numbers them "1/3", "2/3" and so on. A page whose save fails
        /// is left out of the result, although the page count in labels still includes it.
        /// </summary>
        private List<(string fileName, double heightMm)> SaveIndexPages(IList<IndexPage> indexpages, string labName, string orderNumber, string printCount, string folder)
        {
            var pageCount = indexpages.Count;
            var page = 0;
            var list = new List<(string fileName, double heightMm)>();
            foreach (var indexpage in indexpages)
            {
                var nFolder = folder;
                var fileName = Path.Combine(nFolder, $"{Guid.NewGuid()}.jpg");
                var heightIn = SaveIndexPrint(indexpage.ImageRects, indexpage.PageHeightIn, labName, orderNumber ?? "", printCount,
                    $"{++page}/{pageCount}", fileName, _logoFileName);
                // The height used, after any minimum is applied, is converted back from inches to
                // millimetres.
                if (heightIn != null) list.Add((fileName, heightIn.Value * 25.4));
            }
            return list;
        }

        /// <summary>
        /// Page capacity is whole rows times columns. With the 6 in cap, the usable height is 6 -
        /// 0.7 = 5.3 in, so floor(5.3 / 0.82) = 6 rows, and 7 columns give 42 images per page.
        /// </summary>
        private List<List<ImagePrintSize>> SplitPages(List<ImagePrintSize> images, Size _imageSizeIn, int columns)
        {
            var maxHtIn = GetMaxPrintHtIn() - _topMarginIn - _bottomMarginIn;
            var rowHt = _imageSizeIn.Height + marginIn * 2.0;
            var maxImages = (int)Math.Floor(maxHtIn / rowHt) * columns;
            return SplitList(images, maxImages).ToList();
        }

        /// <summary>
        /// Yields consecutive chunks of nSize items, with a shorter last chunk: 100 items in chunks
        /// of 42 give 42, 42 and 16. The chunks are produced lazily until the caller enumerates
        /// them.
        /// </summary>
        private static IEnumerable<List<T>> SplitList<T>(List<T> locations, int nSize)
        {
            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }

        /// <summary>
        /// Draws one index page and returns its height in inches, or null when saving fails.
        /// </summary>
        private double? SaveIndexPrint(IList<ImageRect> imageRects, double pageHeightIn,
            string labName, string headerText, string printCount, string indexCount, string fileName, string logoFileName)
        {
            // Sets a minimum page height per printer: 2 in for the glossy model and 3.5 in
            // otherwise. A 3.16 in page is therefore raised to 3.5.
            double pageHeight = _printerType switch
            {
                PrinterModelEnum.Cp1500_3_5 => 3.5,
                PrinterModelEnum.Ultra3_5_Gloss => 2,
                PrinterModelEnum.Ultra3_5 => 3.5,
                _ => 3.5
            };
            if (pageHeightIn < pageHeight) pageHeightIn = pageHeight;


            var pageSize = new Size(_widthIn * 96.0, pageHeightIn * 96.0);
            // Header text grows with paper width: a 5.98 in page gives about 10.98.
            var em = 5.0 + _widthIn;
            var pageRect = new Rect(pageSize);
            var dv = new DrawingVisual();
            var dc = dv.RenderOpen();
            dc.DrawRectangle(Brushes.White, null, pageRect);
            // Header text starts 13 units right of the logo, or at 80 when no logo image loads.
            var marginLeft = 80.0;
            if (logoFileName != null)
            {
                var src = GetBitmapImage(logoFileName, 30);
                if (src != null)
                {
                    dc.DrawImage(src, new Rect(new Point(8, 8), new Size(src.Width, src.Height)));
                    marginLeft = src.Width + 13;
                }
            }
            var pt = new Point(marginLeft, 10);
            var ft = GetFormattedText(labName, em, Brushes.Black);
            dc.DrawText(ft, pt);
            pt.Offset(ft.Width + 2, 0);

            var ft1 = GetFormattedText(headerText, em, Brushes.Blue);
            // The header is wrapped to the space right of the lab name, and the print count goes
            // on the line below it.
            ft1.MaxTextWidth = pageSize.Width - pt.X;
            dc.DrawText(ft1, pt);
            pt.Offset(0, ft1.Height);

            var ft2 = GetFormattedText(printCount, em, Brushes.Blue);
            dc.DrawText(ft2, pt);

            // The page index goes at the bottom-left, one em plus 5 units above the bottom edge.
            var point = new Point(5, pageSize.Height - em - 5);
            pt.Offset(ft.Width + 2, ft1.Height);
            var ftIndex = GetFormattedText(indexCount, em, Brushes.Blue);
            dc.DrawText(ftIndex, point);

            foreach (var imageRect in imageRects)
            {
                dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 0.5), imageRect.Rect);
                // Each cell gets a thin gray border. The thumbnail is then centred inside a 4-unit
                // inset and labelled with the file name, print size and quantity.
                var rect = new Rect(new Point(imageRect.Rect.X + 4, imageRect.Rect.Y + 4), new Size(imageRect.Rect.Width - 8, imageRect.Rect.Height - 8));
                DrawThumbnail(dc, rect, 5, imageRect.FileName, Path.GetFileName(imageRect.FileName), imageRect.PrintSize, imageRect.Qty, true);
            }
            dc.Close();
            return SaveImage(dv, pageSize, Dpi, fileName) ? pageHeightIn : null;
        }

        /// <summary>
        /// Unlike GetText, this uses the current culture and sets no wrap width, so callers set
        /// MaxTextWidth when they need it.
        /// </summary>
        private FormattedText GetFormattedText(string text, double headerEmSize, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight,
                new Typeface("Arial"), headerEmSize, brush, 0.0);
        }

        /// <summary>
        /// One page's laid-out cells, with the page height in inches before the per-printer minimum
        /// is applied.
        /// </summary>
        private class IndexPage
        {
            public IList<ImageRect> ImageRects { get; set; } = new List<ImageRect>();
            public double PageHeightIn { get; set; }
        }

        /// <summary>
        /// One grid cell's rectangle in 96-per-inch units, plus the file and label data drawn in
        /// it. The constructor's imageSize argument is the full rectangle.
        /// </summary>
        private class ImageRect
        {
            public readonly string PrintSize;
            public readonly string FileName;
            public readonly int Qty;
            public readonly Rect Rect;

            public ImageRect(Rect imageSize, string fileName, string printSize, int qty)
            {
                Rect = imageSize;
                FileName = fileName;
                PrintSize = printSize;
                Qty = qty;
            }
        }
    }

}
