using System.Runtime.InteropServices;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using D700D800Wrapper.D700;
using GarveVex;
using SLDController.Types;
using SLDStatus;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

[Collection("PsmSdk")]
public class PrinterRowTests
{
    [Fact]
    public async Task A_printer_row_given_its_printer_gets_its_bars_filled_by_the_status_poller()
    {
        // the SDK stand-in's D700: standby, 152 mm roll with 700 prints left, every ink at 80 %, tank at 90 %
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_InitInstance());
        nint handle = 0, needed = 0;
        PSM_SDKD700.PSM_EnumRegisteredPrinters(null, 0, ref needed);
        var printers = new PSM_REGISTEREDPRINTER[needed / Marshal.SizeOf<PSM_REGISTEREDPRINTER>()];
        PSM_SDKD700.PSM_EnumRegisteredPrinters(printers, (uint)needed, ref needed);
        var (name, serial) = (printers[0].szPrinterName, printers[0].szSerialNo);
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, PSM_SDKD700.PSM_OpenPrinter(name, ref handle, null, null, null, null));
        MediaData.MediaPrinters = new List<MediaPrinter> { new(name, PrinterModelEnum.D700, handle) };

        // as MainViewData.ResetPrintersAsync builds a row for each opened printer
        var row = new PrinterPrintingStatus
        {
            PrinterHandle = handle,
            PrinterModelEnum = PrinterModelEnum.D700,
            printerStatusSelection = new PrinterStatusSelection(new PrinterStatusDetail
                { Name = name, Handle = handle, PrinterModelEnum = PrinterModelEnum.D700, Serial = "", ModelName = "" })
        };
        GetCurrentStatus.GetCurrentStatusInstance.StartTimer();
        try
        {
            var deadline = DateTime.Now.AddSeconds(15);
            while (row.Papers.FirstOrDefault()?.WidthMmx10 != 1520 && DateTime.Now < deadline) await Task.Delay(100);

            Assert.Equal(serial, row.PrinterData.Serial);
            Assert.Equal(80, row.InkStatusBlack.Percent);
            Assert.Equal(90, row.MaintTankStatus.Percent);
            Assert.Equal(7, Assert.Single(row.Papers).Remaining);
        }
        finally
        {
            GetCurrentStatus.StopTimer();
            GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData(row);
            PSM_SDKD700.PSM_ClosePrinter(handle);
            PSM_SDKD700.PSM_ExitInstance();
        }
    }
}
