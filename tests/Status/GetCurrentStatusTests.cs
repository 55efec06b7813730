/*
 * Drives the GetCurrentStatus poller against printers opened directly through the D700 SDK or the
 * D800/D1000 SDK, or against a handle the SDK does not know. Each test builds a status bar with
 * ServiceManagerTests.NewBar, registers it with StartViewData and starts the timer. It then polls
 * the bar until the expected data show up or fifteen seconds pass, and asserts afterwards. The
 * poller fills the static PrinterStatusDict, keyed by handle and model, as well as the bar's
 * printer, ink, tank and paper data. The finally blocks stop the timer, unregister the bar, clear
 * the dictionary and shut the SDK down.
 */
using System.Runtime.InteropServices;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using BeltaLix.Enums;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using SLDStatus;
using SureLabInterfaces;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

[Collection("SLDStatus")]
public class GetCurrentStatusTests
{
    [Fact]
    public async Task A_status_pass_fills_PrinterStatusDict_and_the_bar_data_of_a_registered_printer()
    {
        // the SDK stand-in simulates its D700 printer: standby, 152 mm roll with 700 prints left,
        // every ink at 80 %, tank at 90 %
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_InitInstance());
        // Enumeration takes two calls. The first, with a null buffer, only reports the number of
        // bytes needed; dividing that by the struct size gives the array length for the second
        // call.
        nint handle = 0, needed = 0;
        PSM_SDKD700.PSM_EnumRegisteredPrinters(null, 0, ref needed);
        var printers = new PSM_REGISTEREDPRINTER[needed / Marshal.SizeOf<PSM_REGISTEREDPRINTER>()];
        PSM_SDKD700.PSM_EnumRegisteredPrinters(printers, (uint)needed, ref needed);
        var (name, serial) = (printers[0].szPrinterName, printers[0].szSerialNo);
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_OpenPrinter(name, ref handle, null, null, null, null));
        // This is set as the only media printer, with id 700 named Glossy, which is the surface
        // name the assertions expect for the roll.
        var media = new MediaPrinter(name, PrinterModelEnum.D700, handle);
        media.MediaRecords[700] = "Glossy";
        MediaData.MediaPrinters = new List<MediaPrinter> { media };
        var bar = ServiceManagerTests.NewBar(name, handle, PrinterModelEnum.D700);
        var poller = GetCurrentStatus.GetCurrentStatusInstance;
        // The bar is registered before the timer starts, and RemoveViewData in the finally undoes
        // it.
        poller.StartViewData(bar);
        poller.StartTimer();
        try
        {
            var deadline = DateTime.Now.AddSeconds(15);
            // The loop waits for the roll width of 1520 to reach the bar. If it never arrives, the
            // loop stops at the deadline and the assertions that follow fail.
            while (bar.Papers.FirstOrDefault()?.WidthMmx10 != 1520 && DateTime.Now < deadline)
            {
                await Task.Delay(100);
            }

            var current = GetCurrentStatus.PrinterStatusDict[new PrinterStatusId(handle, PrinterModelEnum.D700)];
            Assert.Equal(PSM_STATUS.PSM_STATUS_STANDBY, current.PrinterStatus);
            Assert.Equal(1520, current.PaperWidthRoll.WidthMmx10);
            Assert.Equal("Glossy", current.PaperSurfaceRollName);

            Assert.Equal(serial, bar.PrinterData.Serial);
            Assert.Equal("Standby", bar.PrinterData.Online);
            Assert.Equal(PrinterState.PaperOk, bar.PrinterState);
            Assert.Equal(80, bar.InkStatusYellow.Percent);
            Assert.Equal(80, bar.InkStatusBlack.Percent);
            Assert.Equal(90, bar.MaintTankStatus.Percent);
            var paper = Assert.Single(bar.Papers);
            Assert.Equal(7, paper.Remaining);
            Assert.Equal("Glossy", paper.SurfaceName);
        }
        finally
        {
            GetCurrentStatus.StopTimer();
            poller.RemoveViewData(bar);
            GetCurrentStatus.PrinterStatusDict.Clear();
            PSM_SDKD700.PSM_ClosePrinter(handle);
            PSM_SDKD700.PSM_ExitInstance();
        }
    }

    [Fact]
    public async Task A_printer_whose_status_cannot_be_read_shows_the_error_and_no_status()
    {
        // a handle the SDK stand-in does not know: its status call fails
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_InitInstance());
        // No printer is opened in this test; only the SDK instance is initialised.
        var bar = ServiceManagerTests.NewBar("No such printer", 0x7777, PrinterModelEnum.D700);
        var poller = GetCurrentStatus.GetCurrentStatusInstance;
        poller.StartViewData(bar);
        poller.StartTimer();
        try
        {
            var deadline = DateTime.Now.AddSeconds(15);
            // Online starts empty, so any text in it means a pass has reached this bar.
            while (bar.PrinterData.Online == "" && DateTime.Now < deadline)
            {
                await Task.Delay(100);
            }

            Assert.StartsWith("Error", bar.PrinterData.Online);
            // A failed read adds no entry to PrinterStatusDict, even though the bar shows the
            // error text.
            Assert.False(GetCurrentStatus.PrinterStatusDict.ContainsKey(new PrinterStatusId(0x7777, PrinterModelEnum.D700)));
        }
        finally
        {
            GetCurrentStatus.StopTimer();
            poller.RemoveViewData(bar);
            GetCurrentStatus.PrinterStatusDict.Clear();
            PSM_SDKD700.PSM_ExitInstance();
        }
    }

    [Fact]
    public async Task A_D1000_shows_its_roll_and_its_cassette()
    {
        // the stand-in's D1000 reports a roll source and a cassette (ASF) source
        var info = new D700D800Wrapper.Define.D8001000.PSM_SDKINSTANCEINFO { SDKVersion = PSMSDKLib.PSM_INTERFACE_VERSION };
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_InitInstanceEx(ref info));
        nint handle = 0, needed = 0;
        PSMSDKLib.PSM_EnumRegisteredPrinters(null, 0, ref needed);
        var printers = new PSM_REGISTEREDPRINTER[needed / Marshal.SizeOf<PSM_REGISTEREDPRINTER>()];
        PSMSDKLib.PSM_EnumRegisteredPrinters(printers, (uint)needed, ref needed);
        var name = printers.First(p => p.szModelName.Contains("D1000")).szPrinterName;
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSMSDKLib.PSM_OpenPrinter(name, ref handle, null, null, null, null));
        // The media list is empty, because only sizes are checked here, not surface names.
        MediaData.MediaPrinters = new List<MediaPrinter>();
        var bar = ServiceManagerTests.NewBar(name, handle, PrinterModelEnum.D1000);
        var poller = GetCurrentStatus.GetCurrentStatusInstance;
        poller.StartViewData(bar);
        poller.StartTimer();
        try
        {
            var deadline = DateTime.Now.AddSeconds(15);
            // The loop waits until two paper entries have a width, one for each source.
            while (bar.Papers.Count(p => p.WidthMmx10 > 0) < 2 && DateTime.Now < deadline)
            {
                await Task.Delay(100);
            }

            // GetMediaType picks the entry for a given source; the roll is checked by its width
            // and the cassette by its length.
            Assert.True(bar.GetMediaType(MediaSource.Roll).WidthMmx10 > 0);
            Assert.True(bar.GetMediaType(MediaSource.Cassette).LengthMmx10 > 0);
        }
        finally
        {
            GetCurrentStatus.StopTimer();
            poller.RemoveViewData(bar);
            GetCurrentStatus.PrinterStatusDict.Clear();
            PSMSDKLib.PSM_ClosePrinter(handle);
            PSMSDKLib.PSM_ExitInstance();
        }
    }
}
