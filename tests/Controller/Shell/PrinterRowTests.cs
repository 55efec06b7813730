/*
 * Runs the printer start-up path through the PSM SDK wrappers. PrinterInstance starts,
 * OrderProcessing opens the printers, PicInterop reads their media into MediaData, and a
 * PrinterPrintingStatus row is built for each open printer before GetCurrentStatus starts its
 * timer. The test then waits for the timer to fill the rows and checks status, ink, maintenance
 * tank and media widths. All of this is static state, so finally stops the timer, detaches the
 * rows, clears the status dictionary and printer lists, and exits both SDK instances.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.PrinterMedia;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using GarveVex;
using ImageManage;
using PrinterController;
using SldControl;
using SLDController.Types;
using SLDOutput;
using SLDStatus;

namespace Tests;

/// <summary>
/// Tests in the same xunit collection never run in parallel, so no other test in it touches the SDK
/// instances while this one runs.
/// </summary>
[Collection("PsmSdk")]
public class PrinterRowTests
{
    [Fact]
    public async Task Every_printer_row_gets_its_bars_filled_by_the_status_poller()
    {
        // as the start and MainViewData.StartTimer/ResetPrintersAsync: printers opened by the order processing,
        // their media read from the driver, a row for each opened printer, then the poller started
        using var folder = new TempFolder();
        Assert.True(PrinterInstance.Instance.Start());
        var orderProcessing = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        orderProcessing.OpenPrinters(false);
        MediaData.MediaPrinters = PicInterop.GetMedias(SldPrintController.OpenPrinterList
            .Select(p => (p.Value.Name, p.Value.PrinterModelEnum, p.Value.Handle)).ToList());
        // Rows are built in key order from the open-printer list, each keeping the open printer
        // entry as printerStatusSelection.
        var rows = SldPrintController.OpenPrinterList.OrderBy(p => p.Key).Select(item => new PrinterPrintingStatus
        {
            PrinterHandle = item.Value.Handle,
            PrinterModelEnum = item.Value.PrinterModelEnum,
            printerStatusSelection = item.Value
        }).ToList();
        GetCurrentStatus.GetCurrentStatusInstance.StartTimer();
        try
        {
            // the stand-in's default printers, one of each model: standby, Glossy (driver media 700)
            Assert.Equal(4, rows.Count);
            var deadline = DateTime.Now.AddSeconds(15);
            // The poller fills rows in the background, so this loop checks every 100 ms, for up to
            // 15 s, until each row shows a Glossy paper. On timeout the loop falls through, and
            // the assertions below report what is missing.
            while (rows.Any(r => !r.Papers.Any(p => p.SurfaceName == "Glossy")) && DateTime.Now < deadline)
                await Task.Delay(100);

            Assert.All(rows, row =>
            {
                Assert.Equal(("Standby", 80, 90), (row.PrinterData.Online, row.InkStatusBlack.Percent, row.MaintTankStatus.Percent));
                Assert.Contains(row.Papers, p => p.SurfaceName == "Glossy" && p.Remaining == 7);
            });
            // sizes in tenths of a millimetre: a 6" roll, a D1000's 8" roll and A4 cassette, a D500's cassette
            Assert.Equal(1520, rows.Single(r => r.PrinterModelEnum == PrinterModelEnum.D700).GetMediaType(MediaSource.Roll).WidthMmx10);
            // WidthMmx10 is in tenths of a millimetre. 8 inches × 25.4 = 203.2 mm, giving 2032,
            // and 2100 is 210.0 mm.
            var d1000 = rows.Single(r => r.PrinterModelEnum == PrinterModelEnum.D1000);
            Assert.Equal((2032, 2100), (d1000.GetMediaType(MediaSource.Roll).WidthMmx10, d1000.GetMediaType(MediaSource.Cassette).WidthMmx10));
            Assert.Equal(1520, rows.Single(r => r.PrinterModelEnum == PrinterModelEnum.D500).GetMediaType(MediaSource.Cassette).WidthMmx10);
        }
        finally
        {
            // The poller is stopped before its rows are removed and the printers are closed.
            GetCurrentStatus.StopTimer();
            rows.ForEach(GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData);
            GetCurrentStatus.PrinterStatusDict.Clear();
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            SldPrintController.OpenPrinterList.Clear();
            // Each of the two SDK wrappers is exited in turn, so the next test in the collection
            // starts them from scratch.
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }
}
