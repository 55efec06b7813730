/*
 * Prepares an order's prints for output to the printer. SetPrintOrder checks and sorts the order.
 * AddIndexIdPrint can add an ID print or index prints at the start or end of the print list.
 * SaveImage renders each print into a page-sized image file under the order path. The constructor
 * turns border widths in millimetres into 360-per-inch pixels, and the Calculate overloads use
 * them to work out the page size and where the print sits on it. The remaining helpers clear or
 * create a shared temp folder and fetch printer devmode data, reporting failures through the
 * message monitor.
 */
using GarveVex;
using ImageManage;
using ImageManage.Index;
using BeltaLix;
using BeltaLix.Border;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.PrinterMedia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using static SLDStatus.MessageMonitor;

namespace SLDOutput;

public class PrepareOrder
{
    /// <summary>
    /// Bordered border width in 360-per-inch pixels, for example 3 mm gives 360*3/25.4 = 42.52,
    /// rounded to 43.
    /// </summary>
    private readonly int _borderPxBorder;
    /// <summary>
    /// Stored as a negative number, for example 2 mm gives -28, so the Calculate overloads can
    /// treat a negative border as borderless bleed.
    /// </summary>
    private readonly int _borderPxNoBorder;
    private readonly string _orderPath;

    public PrepareOrder(string orderPath,
                        double borderMmBorder, double borderMmNoBorder)
    {
        _orderPath = orderPath;
        _borderPxBorder = (int)Math.Round(360 * borderMmBorder / 25.4);
        _borderPxNoBorder = -(int)Math.Round(360 * borderMmNoBorder / 25.4);
    }

    /// <summary>
    /// Returns false with a message when the order has no prints; otherwise sorts an unsorted order
    /// in place and returns true with an empty message.
    /// </summary>
    public static bool SetPrintOrder(SldOrder sldOrder, out string message)
    {
        var soWidthMm = sldOrder.WidthMm;
        var sorted = sldOrder.Sorted;

        if (sldOrder.SldPrints.Any<SldPrint>() == false)
        {
            message = "Nothing to print";
            return false;
        }

        if (sorted == false)
        {
            ImageManage.ImageData.SortPrintOrder(sldOrder);
        }

        message = string.Empty;
        return true;
    }

    /// <summary>
    /// Reads the page width, logo, index mode, printer model and metric flag from the print
    /// parameters and passes them to the full overload.
    /// </summary>
    public static List<double> AddIndexIdPrint(SldOrder sldOrder, string orderPath,
        PrintParameters printParameters) =>
        AddIndexIdPrint(sldOrder, printParameters.PageWidthMmx10, printParameters.IndexParameter.LogoFile,
                        orderPath,
                        printParameters.IndexParameter.IndexIdPrint,
                        printParameters.PrinterDetail.PrinterModelEnum,
                        printParameters.IndexParameter.IsMetric);

    /// <summary>
    /// Returns the lengths in millimetres of any pages added to the order; an empty list means none
    /// were added, either because the mode is None or because building them threw.
    /// </summary>
    public static List<double> AddIndexIdPrint(SldOrder sldOrder, int widthMmx10, string logoFile,
        string orderPath, IndexIdPrint indexIdPrint, PrinterModelEnum printerModelEnum, bool isMetric)
    {
        if (indexIdPrint == IndexIdPrint.None)
        {
            return new List<double>();
        }

        // D700 uses a 50 mm minimum page length and every other model uses 89 mm.
        var lenMm = printerModelEnum == PrinterModelEnum.D700 ? 50 : 89;

        // imageTotal counts copies, so prints with quantities 2 and 3 give 5, while sldPrints
        // counts list entries and gives 2.
        var imageTotal = sldOrder.SldPrints.Sum(filenameQuantity => filenameQuantity.Quantity);
        var sldPrints = sldOrder.SldPrints.Count();
        IIndexPrint indexPrint = new IndexPrint(widthMmx10, logoFile, printerModelEnum, isMetric, null, 0.8);
        try
        {
            // FirstId and LastId make a single ID print, and every other mode makes index prints;
            // in both cases the "first" flag selects placement at the start of the list.
            return indexIdPrint switch
            {
                IndexIdPrint.FirstId or IndexIdPrint.LastId =>
                    GetIdPrint(sldOrder, orderPath, indexIdPrint == IndexIdPrint.FirstId, indexPrint, imageTotal,
                        sldPrints, lenMm, isMetric),
                _ => GetIndexPrint(sldOrder, orderPath,
                    indexIdPrint == IndexIdPrint.FirstIndex, indexPrint, imageTotal, sldPrints, lenMm, isMetric)
            };
        }
        catch (Exception)
        {
            // ignored
        }

        return new List<double>();
    }

    /// <summary>
    /// Saves one ID page that summarises the job and inserts it into the order's print list,
    /// returning a one-element list with its length, or an empty list when no file was produced.
    /// </summary>
    private static List<double> GetIdPrint(SldOrder printOrder, 
        string orderPath, bool first, IIndexPrint indexPrint,
        int qty, int imageQuantity, double lenMm, bool isMetric)
    {
        var prints = printOrder.SldPrints;
        if (prints.FirstOrDefault()?.PrintImageFilename == null)
        {
            throw new Exception("{Missing image");
        }

        var jobNumber = printOrder.OrderNumber;
        var customerName = printOrder.CustomerName;
        var timeReceived = printOrder.TimeReceived;
        var filenames = new List<double>();
        var firstImageFilename = prints.First().PrintImageFilename;
        // A single-print order passes no last filename.
        var lastImageFilename = prints.Count > 1 ? prints.Last().PrintImageFilename : null;

        var namesIds = string.Empty;
        var dimensions = new StringBuilder();

        // Prints with the same size are merged with their quantities summed, so two 102x152 mm
        // prints with quantities 2 and 1 give "102x152mm (3) ".
        if (isMetric)
        {
            foreach (var select in prints.GroupBy(p => (p.LengthMm, p.WidthMm)))
            {
                var quantity = select.Sum(p => p.Quantity);
                dimensions.Append($"{select.Key.WidthMm}x{select.Key.LengthMm}mm ({quantity}) ");
            }
        }
        else
        {
            foreach (var select in prints.GroupBy(p => (p.LengthIn, p.WidthIn)))
            {
                var quantity = select.Sum(p => p.Quantity);
                dimensions.Append($"{select.Key.WidthIn}x{select.Key.LengthIn}\" ({quantity}) ");
            }
        }

        var filename = indexPrint.SaveIdPrint(lenMm, jobNumber + " " + customerName, namesIds,
            dimensions.ToString(), $"{timeReceived:g}", qty, imageQuantity, orderPath, firstImageFilename,
            lastImageFilename);

        if (filename != null)
        {
            filenames.Add(lenMm);
            // The ID page prints once, across the order width, with the fixed minimum length.
            var idPrintPrint = new SldPrint(filename, 1, printOrder.WidthMm, lenMm)
            {
                PrintImageFilename = filename, DisplayImageName = "IDPrint"
            };
            if (first)
            {
                prints.Insert(0, idPrintPrint);
            }
            else
            {
                prints.Add(idPrintPrint);
            }
        }
        return filenames;
    }

    /// <summary>
    /// Saves one or more index pages for the order, inserts them at the start or end, and returns
    /// their lengths truncated to whole units.
    /// </summary>
    private static List<double> GetIndexPrint(SldOrder printOrder, 
        string orderPath, bool first, IIndexPrint indexPrint,
        int qty, int imageQuantity, double lenMm, bool isMetric)
    {
        var prints = printOrder.SldPrints;

        // Every print needs a rendered file, because each one appears as an entry on the index.
        if (prints.Any(p => p.PrintImageFilename == null))
        {
            throw new NullReferenceException("Missing imageQuantity file");
        }
        //get order items
        var jobNumber = printOrder.OrderNumber;
        var customerName = printOrder.CustomerName;
        var timeReceived = printOrder.TimeReceived;
        var filenames = new List<double>();
        List<ImagePrintSize> imageLists;
        if (isMetric)
        {
            imageLists = prints.Select(p =>
                new ImagePrintSize { Qty = p.Quantity, FileName = p.PrintImageFilename, PrintSize = $"{p.WidthMm}x{p.LengthMm}mm" })
                .ToList();
        }
        else
        {
            imageLists = prints.Select(p => new ImagePrintSize { Qty = p.Quantity, FileName = p.PrintImageFilename, PrintSize = $"{p.WidthIn}x{p.LengthIn}\"" }).ToList();
        }

        var indexPrintList = indexPrint.SaveIndexPrint(string.Empty, customerName, jobNumber, $"{timeReceived:g}",
            qty, imageQuantity, orderPath, imageLists);
        var sldPrints = new List<SldPrint>();

        // Each pair is a saved file and its length; a length under the minimum is raised to it, so
        // 70 with an 89 minimum becomes 89.
        foreach (var (item1, item2) in indexPrintList)
        {
            var width = item2;
            if (width < lenMm)
            {
                width = lenMm;
            }
            filenames.Add((int)width);
            var indexPrint1 = new SldPrint(item1, 1, printOrder.WidthMm, width)
            {
                PrintImageFilename = item1, DisplayImageName = "Index print"
            };
            sldPrints.Add(indexPrint1);
        }

        if (first)
        {
            // InsertRange keeps the index pages in the order they were produced, ahead of the
            // existing prints.
            prints.InsertRange(0, sldPrints);
        }
        else
        {
            prints.AddRange(sldPrints);
        }
        return filenames;
    }

    /// <summary>
    /// Returns a copy of the print whose length is the one ImageResize gives for the width, using
    /// the bytes in memory when present and the original file otherwise; when no length comes back,
    /// the width is used as the length.
    /// </summary>
    private static SldPrint SetLength(SldPrint printPrint, int widthMm, bool fitAlong)
    {
        int? heightPx = (printPrint.ImageBytes != null)
            ? ImageResize.PrintLength(printPrint.ImageBytes, widthMm, fitAlong)
            : ImageResize.PrintLength(printPrint.OriginalFilename, widthMm, fitAlong);
        if (heightPx.HasValue == false)
        {
            printPrint = printPrint with { HeightInOrMm = widthMm };
            return printPrint;
        }

        printPrint = printPrint with { HeightInOrMm = heightPx.Value };
        return printPrint;
    }

    /// <summary>
    /// Deletes the top-level files in the IPSTemp folder under the user's temp path; each file that
    /// cannot be deleted is skipped, and subfolders are left alone.
    /// </summary>
    public static void ClearTempPath()
    {
        try
        {
            var tempDir = Path.GetTempPath();
            tempDir = Path.Combine(tempDir, "IPSTemp");
            if (Directory.Exists(tempDir))
            {
                foreach (var file in Directory.EnumerateFiles(tempDir, "*.*"))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                        //too bad
                    }
                }
            }
        }
        catch (Exception)
        {
            //too bad
        }
    }

    /// <summary>
    /// Returns the same IPSTemp folder that ClearTempPath empties, creating it first when it does
    /// not exist.
    /// </summary>
    public static string GetTempPath()
    {
        var tempDir = Path.GetTempPath();
        tempDir = Path.Combine(tempDir, "IPSTemp");
        Directory.CreateDirectory(tempDir);
        return tempDir;
    }

    /// <summary>
    /// Renders one print into a new file with a random name in the order folder and points
    /// PrintImageFilename at it; returns the processor's result, or false after reporting an error.
    /// </summary>
    public bool SaveImage(IImageProcessor imageProcessor, SldPrint sldPrint, Size printSizeIn, Size pageSizeIn,
        Int32Size realPageSizePx,
        int x, int y, int dpi, bool writeJpg)
    {
        string filename;
        if (writeJpg)
        {
            filename = Path.Combine(_orderPath, $"{Guid.NewGuid()}.jpg");
        }
        else
        {
            filename = Path.Combine(_orderPath, $"{Guid.NewGuid()}.bmp");
        }

        const bool addJobNumber = false;
        // For a bordered print the printer's x offset is taken out of the border so the margin
        // measured from the paper edge stays the same; a borderless print uses the negative bleed
        // as it is.
        var borderSetting = sldPrint.IsBorder
            ? new BorderSetting(_borderPxBorder - x)
            : new BorderSetting(_borderPxNoBorder);
        // This runs before the try, so a size that exceeds the page throws to the caller instead
        // of being reported here.
        var (pageSizePx, printRectPx) = Calculate(realPageSizePx, x, y, pageSizeIn, printSizeIn, borderSetting, dpi);

        try
        {
            bool result;
            // Bytes already in memory are released after rendering; otherwise the original file is
            // read and its bytes stay on the print.
            if (sldPrint.ImageBytes != null)
            {
                result = imageProcessor.SaveImageRender(sldPrint.ImageBytes, filename, printRectPx, pageSizePx,
                    addJobNumber);
                sldPrint.PrintImageFilename = filename;
                sldPrint.ImageBytes = null;
            }
            else
            {
                sldPrint.ImageBytes = File.ReadAllBytes(sldPrint.OriginalFilename);
                result = imageProcessor.SaveImageRender(sldPrint.ImageBytes, filename, printRectPx, pageSizePx,
                    addJobNumber);
                sldPrint.PrintImageFilename = filename;
            }

            return result;
        }
        catch (Exception ex)
        {
            // The error is reported on a pool thread so the dialog does not block the return of
            // false.
            _ = Task.Run(() =>
            {
                AddMessage(MessageTitle.Error,
                    "Could not manage this file:" + sldPrint.PrintImageFilename + " " + ex.Message);
                MessageBox.Show("Could not manage this file:" + sldPrint.PrintImageFilename + Environment.NewLine +
                                ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            });
            return false;
        }
    }

    /// <summary>
    /// Works from a pixel border that is the same on every side; a negative border makes the page
    /// larger by twice the bleed, so -28 on a 2000-pixel-wide page gives 2056, and the print fills
    /// it from the origin.
    /// </summary>
    private static (Int32Size, Int32Rect) Calculate(Int32Size realPageSizePx, double printWidthIn,
        double printHeightIn, int borderPx, int dpi)
    {
        var printSizeIn = new Size(printWidthIn, printHeightIn);

        // The print is turned to match the page when the page reports portrait and the print does
        // not.
        if (realPageSizePx.IsPortrait() && !printSizeIn.IsPortrait())
        {
            var temp = printSizeIn.Width;
            printSizeIn.Width = printSizeIn.Height;
            printSizeIn.Height = temp;
        }

        var printWidthPx = (int)Math.Round(printSizeIn.Width * dpi, 0);
        var printHeightPx = (int)Math.Round(printSizeIn.Height * dpi, 0);
        if (borderPx < 0)
        {
            var pageSizePx0 = new Int32Size(realPageSizePx.Width - borderPx * 2, realPageSizePx.Height - borderPx * 2);
            var printRectPx0 = new Int32Rect(0, 0, pageSizePx0.Width, pageSizePx0.Height);
            return (pageSizePx0, printRectPx0);
        }

        var pageSizePx = new Int32Size(realPageSizePx.Width, realPageSizePx.Height);
        // The print is inset by the border on each side, so a 6-inch width at 360 dpi with a
        // 43-pixel border gives 2160 - 86 = 2074 pixels starting at 43.
        var printRectPx = new Int32Rect(borderPx, borderPx, printWidthPx - borderPx * 2, printHeightPx - borderPx * 2);
        if (printRectPx.Width + printRectPx.X > pageSizePx.Width)
        {
            //image is wider than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        if (printRectPx.Height + printRectPx.Y > pageSizePx.Height)
        {
            //image is longer than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        return (pageSizePx, printRectPx);
    }

    /// <summary>
    /// Sizes the print from the page dimensions where the print matches the page: along both sides,
    /// along the height only, or along neither.
    /// </summary>
    private static (Int32Size, Int32Rect) Calculate(Int32Size realPageSizePx,
        int x, int y, Size pageSizeIn, Size printSizeIn, BorderSetting borderSetting, int dpi)
    {
        //check orientation
        if (realPageSizePx.IsPortrait() && !printSizeIn.IsPortrait())
        {
            var temp = printSizeIn.Width;
            printSizeIn.Width = printSizeIn.Height;
            printSizeIn.Height = temp;
        }

        int printWidthPx;
        int printHeightPx;
        // Sizes within 0.02 of each other count as equal, so a 6.015 print on a 6.00 page fills
        // the page, less the borders.
        if (NearEqualSize(printSizeIn, pageSizeIn))
        {
            //full size
            printWidthPx = -borderSetting.LeftPx - borderSetting.RightPx + realPageSizePx.Width;
            printHeightPx = -borderSetting.TopPx - borderSetting.BottomPx + realPageSizePx.Height;
        }
        else if (NearEqualSize(printSizeIn.Height, pageSizeIn.Height))
        {
            printWidthPx = (int)Math.Round(-borderSetting.LeftPx - borderSetting.RightPx - x + printSizeIn.Width * dpi
                , 0);
            printHeightPx = (int)Math.Round((double)(-borderSetting.TopPx - borderSetting.BottomPx + realPageSizePx.Height), 0);
        }
        else
        {
            // Otherwise the width fills the page and the length comes from the print at dpi less
            // the borders and the y offset.
            printWidthPx = (int)Math.Round((double)(-borderSetting.LeftPx - borderSetting.RightPx +
                                           realPageSizePx.Width)
                , 0);
            printHeightPx = (int)Math.Round(
                -borderSetting.TopPx - borderSetting.BottomPx - y +
                printSizeIn.Height * dpi, 0);
        }

        // A negative border marks a borderless print: as in the other overloads, the page grows by
        // the bleed on each side and the print starts at the origin.
        if (borderSetting.LeftPx < 0)
            return (new Int32Size(realPageSizePx.Width - (borderSetting.LeftPx + borderSetting.RightPx),
                realPageSizePx.Height - (borderSetting.TopPx + borderSetting.BottomPx)), new Int32Rect(0, 0, printWidthPx, printHeightPx));

        var pageSizePx = new Int32Size(realPageSizePx.Width, realPageSizePx.Height);
        var printRectPx = new Int32Rect(borderSetting.LeftPx, borderSetting.TopPx,
            printWidthPx,
            printHeightPx);

        // A bordered print that does not fit on the page throws.
        if (printRectPx.Width + printRectPx.X > pageSizePx.Width)
        {
            //image is wider than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        if (printRectPx.Height + printRectPx.Y > pageSizePx.Height)
        {
            //image is longer than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        return (pageSizePx, printRectPx);
    }

    /// <summary>
    /// Turns the print to match a portrait page when its length is no more than its width, then
    /// applies the border on each side as in the other overloads.
    /// </summary>
    private static (Int32Size, Int32Rect) Calculate(Int32Size realPageSizePx, double printWidthIn,
                                                    double printLengthIn, BorderSetting borderSetting, int dpi)
    {
        //check orientation
        if (realPageSizePx.IsPortrait() && printLengthIn <= printWidthIn)
        {
            (printWidthIn, printLengthIn) = (printLengthIn, printWidthIn);
        }

        var printWidthPx = (int)Math.Round(printWidthIn * dpi, 0);
        var printLengthPx = (int)Math.Round(printLengthIn * dpi, 0);
        if (borderSetting.LeftPx < 0)
        {
            var pageSizePx0 = new Int32Size(realPageSizePx.Width - (borderSetting.LeftPx + borderSetting.RightPx),
                realPageSizePx.Height - (borderSetting.TopPx + borderSetting.BottomPx));
            var printRectPx0 = new Int32Rect(0, 0, printWidthPx, printLengthPx);
            return (pageSizePx0, printRectPx0);
        }

        var pageSizePx = new Int32Size(realPageSizePx.Width, realPageSizePx.Height);
        var printRectPx = new Int32Rect(borderSetting.LeftPx, borderSetting.TopPx,
            printWidthPx - (borderSetting.LeftPx + borderSetting.RightPx),
            printLengthPx - (borderSetting.TopPx + borderSetting.BottomPx));
        if (printRectPx.Width + printRectPx.X > pageSizePx.Width)
        {
            //image is wider than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        if (printRectPx.Height + printRectPx.Y > pageSizePx.Height)
        {
            //image is longer than paper
            throw new Exception("Image size error, image size exceeds page size");
        }

        return (pageSizePx, printRectPx);
    }

    /// <summary>
    /// True when the two values differ by no more than 0.02.
    /// </summary>
    private static bool NearEqualSize(double size1, double size2)
    {
        if (Math.Abs(size1 - size2) > 0.02)
        {
            return false;
        }
        if (Math.Abs(size1 - size2) > 0.02)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only when both the widths and the heights differ by no more than 0.02.
    /// </summary>
    private static bool NearEqualSize(Size size1, Size size2)
    {
        if (Math.Abs(size1.Width - size2.Width) > 0.02)
        {
            return false;
        }
        if (Math.Abs(size1.Height - size2.Height) > 0.02)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The integer sizes are compared with the same 0.02 tolerance, so only exactly equal widths
    /// and heights pass.
    /// </summary>
    private static bool NearEqualSize(Int32Size size1, Int32Size size2)
    {
        if (Math.Abs(size1.Width - size2.Width) > 0.02)
        {
            return false;
        }
        if (Math.Abs(size1.Height - size2.Height) > 0.02)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Forwards to PicInterop.GetDevMode; on an exception it logs the error, sets every out value
    /// to zero and devModeMessage to "Error", and returns null so callers can test for failure.
    /// </summary>
    public static byte[]? GetDevMode1(PicInterop picInterop, string printerName, int len1, int pageWidth,
        int mediaNo,
        int source, SLDPrintQuality quality, bool border, bool printerColorManage,
        out Int32Size realPaperSize, out int x,
        out int y, out int dpi, out string devModeMessage)
    {
        try
        {
            return picInterop.GetDevMode(printerName, len1, pageWidth, source, mediaNo, border,
                quality,
                printerColorManage,
                out realPaperSize, out x, out y,
                out dpi, out devModeMessage);
        }
        catch (Exception ex)
        {
            AddMessage(MessageTitle.Error, $"Could not get devmode for this printer:{printerName} {ex.Message}");
            realPaperSize = new Int32Size(0, 0);
            x = 0;
            y = 0;
            dpi = 0;
            devModeMessage = "Error";
            return null;
        }
    }

    /// <summary>
    /// Behaves like GetDevMode1, with the page width passed through under the name pageWidthMm10.
    /// </summary>
    public static byte[]? GetDevMode(PicInterop picInterop, string printerName, int len1, int pageWidthMm10,
        int mediaNo,
        int source, SLDPrintQuality quality, bool border, bool printerColorManage,
        out Int32Size realPaperSize, out int x,
        out int y, out int dpi, out string devModeMessage)
    {
        try
        {
            return picInterop.GetDevMode(printerName, len1, pageWidthMm10, source, mediaNo,
                border,
                quality,
                printerColorManage,
                out realPaperSize, out x, out y,
                out dpi, out devModeMessage);
        }
        catch (Exception ex)
        {
            AddMessage(MessageTitle.Error, $"Could not get devmode for this printer:{printerName} {ex.Message}");
            realPaperSize = new Int32Size(0, 0);
            dpi = 0;
            devModeMessage = "Error";
            x = 0;
            y = 0;
            return null;
        }
    }
}
