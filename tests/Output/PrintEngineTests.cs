using System.Globalization;
using System.Text;
using BeltaLix.Data;
using BeltaLix.DevModeManage;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using GarveVex;
using ImageManage;
using PrinterController;
using SldControl;
using SLDOutput;
using SLDOutput.DevMode;
using SLDOutput.Event;
using SLDStatus;
using SLDStatus.BarChart;
using XmlLibrary;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

/// <summary>
/// 019's print engine on the printer SDK and driver stand-ins (stubs/PsmSdk, stubs/PicWrapper64) with
/// their default printers, one per model named after it, unless a test sets its own. The open printer lists of 005 are
/// process-wide, so these share the "PsmSdk" collection and leave the lists empty.
/// </summary>
[Collection("PsmSdk")]
public class PrintEngineTests
{
    [Fact]
    public void OpenPrinters_opens_every_stand_in_printer_with_its_letter_code_and_initialises_it()
    {
        Assert.True(PrinterInstance.Instance.Start());
        var statuses = new List<string>();
        var connectPrint = new ConnectPrint(PrepareOrder.GetTempPath(), ProfileSource.sRgb, "", true);
        connectPrint.ConnectPrintPrinterStatus += (_, e) =>
        {
            lock (statuses) statuses.Add($"{e.PrinterDetail.PrinterName}: {e.Message}");
        };
        try
        {
            connectPrint.OpenPrinters(false);

            var registered = PrinterInstance.Instance.EnumRegisteredPrinters().Select(p => p.szPrinterName).ToList();
            Assert.Equal(4, registered.Count);
            var codes = new[] { "A", "B", "C", "D" };
            Assert.Equal(codes, SldPrintController.OpenPrinterList.Keys.Order());
            for (var i = 0; i < registered.Count; i++)
            {
                var name = registered[i];
                Assert.Equal(name, SldPrintController.OpenPrinterList[codes[i]].Name);
                Assert.Equal(name, ConnectPrintStatic.GetNameFromRalrenoCode(codes[i]));
                Assert.True(SldPrintController.PrintControllerList[name].Initialized);
                Assert.Contains($"{name}: Opened", statuses);
                Assert.Contains($"{name}: Standby", statuses);
            }
        }
        finally
        {
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            SldPrintController.OpenPrinterList.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }

    [Fact]
    public void A_printer_opened_from_several_threads_at_once_is_opened_once()
    {
        Assert.True(PrinterInstance.Instance.Start());
        try
        {
            var opens = Enumerable.Range(0, 4).Select(_ => Task.Factory.StartNew(() =>
                PrinterManager.OpenAddSldPrintController("SL-D800", "B", PrinterModelEnum.D800, false),
                TaskCreationOptions.LongRunning)).ToArray();
            Task.WaitAll(opens);
            Assert.All(opens, open => Assert.Same(opens[0].Result, open.Result));
        }
        finally
        {
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }

    [Fact]
    public void FillDevMode_keeps_a_driver_block_for_each_length_of_an_order()
    {
        // 152 mm twice, 203 mm, and 50 mm, which the D700 prints at its shortest length, 89 mm
        Assert.True(DevModeManager.FillDevMode(new List<double> { 152, 203, 152, 50 }, "SL-D700", PrinterModelEnum.D700,
            1520, 700, SLDPrintQuality.Standard, true, false));

        foreach (var lengthx10 in new[] { 1520, 2030, 890 })
        {
            var setting = DevModeListing.GetDevModeSetting("SL-D700", 1520, lengthx10, 700, PrinterModelEnum.D700);
            Assert.NotNull(setting);
            Assert.Equal(300, setting.Dpi);
            Assert.Equal("SL-D700", Encoding.Unicode.GetString(setting.DevMode, 0, 64).TrimEnd('\0'));
        }

        Assert.Null(DevModeListing.GetDevModeSetting("SL-D700", 1520, 500, 700, PrinterModelEnum.D700));
        // a printer the driver does not know gives no block
        Assert.False(DevModeManager.FillDevMode(new List<double> { 152 }, "No such printer", PrinterModelEnum.D700,
            1520, 700, SLDPrintQuality.Standard, true, false));
    }

    [Fact]
    public void SendXmlStatus_writes_the_kiosk_status_files()
    {
        // what 014's window writes for a kiosk order's statuses (its printer list: KioskPrinterStatusTests)
        using var kiosk = new TempFolder();
        SendXmlStatus.SaveOrderStatus(kiosk.Path, new SaveOrderStatus
        {
            Machine = "L", OrderNumber = "K-7", Total = 4, Printed = 1, Status = "Printing", Message = "Printing"
        });
        SendXmlStatus.SaveReport(kiosk.Path, FinishType.success, "K-7", "Printed 4/4", "");
        SendXmlStatus.SaveError(kiosk.Path, ConnectPrintStatic.FakeError());

        var order = Assert.Single(TimeFiles(kiosk, "order_status.xml"));
        Assert.Contains("<OrderNo>K-7</OrderNo>", order);
        Assert.Contains("<printedNum>1</printedNum>", order);
        Assert.Contains("<Text>Printed 4/4</Text>", File.ReadAllText(Path.Combine(kiosk.Path, "report.xml")));
        Assert.Contains("<ErrorNo>W-1304</ErrorNo>", Assert.Single(TimeFiles(kiosk, "error.xml")));
    }

    [Fact]
    public void ErrorCode_reads_a_message_and_fills_its_macros_from_the_error_table()
    {
        using var table = WriteErrorTable();

        var error = ErrorCode.GetErrorMessageIni(PrinterModelEnum.D800, 1304, new[] { 2, 3, 0, 0, 0, 0, 0, 0 });

        Assert.Equal(("W-1304", "Top cover open.", "Replace the Cyan and Black ink.", "Close it within 2 minutes."),
            (error.ErrorID, error.Message1, error.Message2, error.Message3));
        Assert.Equal((2, "OK", "Cancel", 1), (error.NumberOfButton, error.ButtonString1, error.ButtonString2, error.AutoRecovery));
        // an ink number the table does not list is passed over; a key the section lacks reads empty
        var inkEnd = ErrorCode.GetErrorMessageIni(PrinterModelEnum.D800, 2201, new[] { 9, 1, 0, 0, 0, 0, 0, 0 });
        Assert.Equal(("Check the Magenta ink.", ""), (inkEnd.Message2, inkEnd.Comment));
        // a code the table does not list
        var unknown = ErrorCode.GetErrorMessageIni(PrinterModelEnum.D800, 9999, new int[8]);
        Assert.Equal(("unknown", "unknown"), (unknown.Message1, unknown.Message2));
    }

    [Fact]
    public async Task A_printer_out_of_paper_reports_paper_end_gets_no_orders_and_is_reset()
    {
        // The stand-in's D700 has no paper left (the printers keep the default names, under which the
        // other tests' letter codes are kept); the program opens both through its order processing. The
        // event comes on the SDK's callback thread, whose culture names the error table's language.
        PsmSdkTests.SetNativeEnvironment("PSM_STUB_PRINTERS", "SL-D700:SL-D700:S1:0;SL-D1000:SL-D1000:S2", 1);
        var culture = CultureInfo.DefaultThreadCurrentCulture;
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        var messages = new List<(string name, Error error)>();
        EventClass.D700MessageDel onMessage = (name, error) => { lock (messages) messages.Add((name, error)); };
        EventClass.D700Message += onMessage;
        using var folder = new TempFolder();
        var orderProcessing = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        var small = OrderProcessingTests.Order(folder.File("a.jpg", "jpg"), 6, 4);
        var large = OrderProcessingTests.Order(folder.File("b.jpg", "jpg"), 8, 10);
        var bars = new List<BarViewData>();
        Assert.True(PrinterInstance.Instance.Start());
        try
        {
            orderProcessing.OpenPrinters(false);
            KioskPollerTests.WaitFor(() => { lock (messages) return messages.Count == 1; });
            var (name, error) = messages[0];
            Assert.Equal(("SL-D700", "A", "E-22101", "Paper end.", ErrorReset.NeedsReset),
                (name, error.MachineID, error.ErrorNo, error.ErrorString1, error.IsReset));
            Assert.Single(EventClass.NotifyEventArgsToReset);

            // the status poller reads both printers; the D700's 6 in roll would take the 6x4, the D1000's
            // 8 in roll takes the 8x10
            bars.AddRange(SldPrintController.OpenPrinterList.Values.Select(p => new BarViewData { printerStatusSelection = p }));
            bars.ForEach(GetCurrentStatus.GetCurrentStatusInstance.StartViewData);
            MediaData.MediaPrinters = new List<MediaPrinter>();
            GetCurrentStatus.GetCurrentStatusInstance.StartTimer();
            KioskPollerTests.WaitFor(() => GetCurrentStatus.PrinterStatusDict.Count == 2);
            orderProcessing.AddToQueue(small);
            orderProcessing.AddToQueue(large);
            var print = orderProcessing.PrintNextOrder(IndexIdPrint.None, SLDPrintQuality.Standard, false, false, 0, 0);
            Assert.Same(print, await Task.WhenAny(print, Task.Delay(TimeSpan.FromSeconds(60))));
            Assert.Equal(new MachineSpec("B", false), large.MachineSpec);
            Assert.True(QueueHandling.GetQueuedOrder(small.WaitingOrderId)?.Queued);

            // the Reset button: the printer leaves its error state and reports the event over
            EventClass.ResetEvents();
            KioskPollerTests.WaitFor(() => { lock (messages) return messages.Count == 3; });
            Assert.All(messages.Skip(1), m => Assert.Equal(("SL-D700", ErrorReset.HasReset), (m.name, m.error.IsReset)));
            Assert.Empty(EventClass.NotifyEventArgsToReset);
            KioskPollerTests.WaitFor(() => ConnectPrintStatic.GetEnabledPrinterStatuses().Single(p => p.Name == "SL-D700").IsReady);
        }
        finally
        {
            EventClass.D700Message -= onMessage;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            GetCurrentStatus.StopTimer();
            bars.ForEach(GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData);
            QueueHandling.RemoveQueuedOrder(small.WaitingOrderId);
            // the events that SldEventManager, whose error windows are WPF, could not take here
            while (EventQueueManager.Dequeue() != null) { }
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            SldPrintController.OpenPrinterList.Clear();
            GetCurrentStatus.PrinterStatusDict.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
            PsmSdkTests.UnsetNativeEnvironment("PSM_STUB_PRINTERS");
        }
    }

    private static EventInfo Event(nint handle, EventFlag occurred) =>
        new(handle, PrinterModelEnum.D700, 1304, 0, 0, occurred, EventFlag.Yes, new[] { 2, 3, 0, 0, 0, 0, 0, 0 });

    /// <summary>The contents of the time-stamped files of one kind, each of which has its ".done" marker.</summary>
    private static IEnumerable<string> TimeFiles(TempFolder folder, string name) =>
        Directory.GetFiles(folder.Path, name + ".*").Where(f => !f.EndsWith(".done"))
            .Select(f =>
            {
                Assert.Equal("1", File.ReadAllText(f + ".done"));
                return File.ReadAllText(f);
            }).ToList();

    /// <summary>
    /// D700/D800 take their table from the registry, which this machine lacks, and then from
    /// PSM_ErrorCtrl_EN.ert beside the program: a table with macros in place of the SDK stand-in's.
    /// </summary>
    private static ErrorTable WriteErrorTable()
    {
        var table = new ErrorTable(CultureInfo.CurrentCulture);
        // The table's language comes from the culture's name, which the invariant culture lacks.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        File.WriteAllText(ErrorTable.File, """
        [MACRO_INK]
        0=Yellow
        1=Magenta
        2=Cyan
        3=Black
        4=Light Cyan
        5=Light Magenta
        6=Gray
        7=Light Gray
        [1304]
        ErrorID=W-1304
        Message1=Top cover open.
        Message2=Replace the $MACRO_INK$ and $MACRO_INK$ ink.
        Message3=Close it within $MACRO_NUMBER$ minutes.
        NumberOfButton=2
        ButtonString1=OK
        ButtonString2=Cancel
        AutoRecovery=1
        AutoRecoveryForDriver=0
        Comment=
        [2201]
        ErrorID=E-2201
        Message1=Ink end.
        Message2=Check the $MACRO_INK$ ink.
        Message3=
        NumberOfButton=1
        ButtonString1=OK
        AutoRecovery=0
        AutoRecoveryForDriver=0
        """);
        return table;
    }

    private sealed class ErrorTable(CultureInfo culture) : IDisposable
    {
        public static readonly string File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSM_ErrorCtrl_EN.ert");

        private readonly string _standIn = System.IO.File.ReadAllText(File);

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
            System.IO.File.WriteAllText(File, _standIn);
        }
    }
}
