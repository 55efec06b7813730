using System.Xml.Serialization;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using GarveVex;
using ImageManage;
using PrinterController;
using SLDConnector.RalrenoKioskPoller;
using SLDOutput;
using SLDStatus;
using SLDStatus.BarChart;
using XmlLibrary;

namespace Tests;

/// <summary>
/// 014's kiosk poller (XmlManage) on real kiosk folders: order files, command.xml and the files it
/// writes back. The poller, the order queue and the stop token are process-wide, so each test stops
/// the timers and takes its orders out of the queue again.
/// </summary>
public class KioskPollerTests
{
    /// <summary>
    /// Two prints: a.jpg with quantity 2 and b.jpg with quantity 1. The tests expect one kiosk
    /// order built from this block to yield two queued orders.
    /// </summary>
    internal const string Prints =
        "<Prints><Print><File>a.jpg</File><Width>4</Width><Height>6</Height><Qty>2</Qty><Border>0</Border><Surface>0</Surface></Print>" +
        "<Print><File>b.jpg</File><Width>5</Width><Height>7</Height><Qty>1</Qty><Border>0</Border><Surface>0</Surface></Print></Prints>";

    /// <summary>
    /// Checks the condition every 100 ms until it holds or the deadline passes, so the default 20 s
    /// allows about 200 checks. The final Assert rechecks it so that a timeout fails the test.
    /// </summary>
    internal static void WaitFor(Func<bool> condition, int seconds = 20)
    {
        var deadline = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < deadline)
        {
            Thread.Sleep(100);
        }
        Assert.True(condition());
    }

    /// <summary>
    /// Selects the static queue's orders whose Sender is the kiosk folder path, sorted by
    /// PrintCount so that the order is stable.
    /// </summary>
    internal static List<WaitingOrder> Queued(string kiosk) =>
        QueueHandling.QueuedOrders.Values.Where(p => p.Sender == kiosk).OrderBy(p => p.PrintCount).ToList();

    /// <summary>
    /// Stops the timers before removing the orders so the poller cannot queue new ones in the
    /// meantime.
    /// </summary>
    internal static void CleanUp(string kiosk)
    {
        XmlManage.XmlManageInstance().StopTimers(true);
        foreach (var order in Queued(kiosk))
        {
            QueueHandling.RemoveQueuedOrder(order.WaitingOrderId);
        }
    }

    [Fact]
    public void Stop_cancels_the_kiosk_queued_orders_and_holds_new_orders_until_restart()
    {
        using var kiosk = new TempFolder();
        kiosk.File("rendering/T2/a.jpg", "a");
        kiosk.File("rendering/T2/b.jpg", "b");
        // The TaskID T2 matches the rendering/T2 folder that holds the images.
        var order = kiosk.File("DX100-1.xml", $"<DX100><TaskID>T2</TaskID>{Prints}</DX100>");
        var xml = XmlManage.XmlManageInstance();
        try
        {
            xml.StartTimers(new List<string> { kiosk.Path });
            // The kiosk order's two prints become two queued orders.
            WaitFor(() => Queued(kiosk.Path).Count == 2);

            SendXmlStatus.SaveCommand(kiosk.Path, CommandInstruction.Stop);
            // A processed command file is renamed with a ".processed." suffix, so exactly one such
            // file shows that Stop was handled.
            WaitFor(() => Directory.GetFiles(kiosk.Path, "command.xml.processed.*").Length == 1);
            Assert.All(Queued(kiosk.Path), p =>
            {
                Assert.Equal(SuccessStatus.Cancelling, p.SuccessStatus);
                Assert.True(p.TokenSource.IsCancellationRequested);
            });

            // a stopped kiosk's next order waits in its folder
            kiosk.File("rendering/T3/a.jpg", "a");
            kiosk.File("rendering/T3/b.jpg", "b");
            // A new order is written under the same file name once the kiosk is stopped.
            File.WriteAllText(order, $"<DX100><TaskID>T3</TaskID>{Prints}</DX100>");
            // Waits 4.5 s. The file still being there afterwards shows the stopped kiosk did not
            // take it.
            Thread.Sleep(4500);
            Assert.True(File.Exists(order));

            // After Restart, the waiting T3 order is queued and its file is taken away.
            SendXmlStatus.SaveCommand(kiosk.Path, CommandInstruction.Restart);
            WaitFor(() => Queued(kiosk.Path).Count(p => p.OrderNumber == "T3") == 2);
            Assert.False(File.Exists(order));
        }
        finally
        {
            CleanUp(kiosk.Path);
            // Stop leaves the process-wide SendXmlStatus token cancelled, so a fresh source is set
            // for later tests.
            if (SendXmlStatus.CancellationTokenSource.IsCancellationRequested)
                SendXmlStatus.CancellationTokenSource = new CancellationTokenSource();
        }
    }

    [Fact]
    public void A_D700_order_is_queued_and_set_aside_and_an_unreadable_order_is_set_aside_and_reported()
    {
        using var kiosk = new TempFolder();
        // a.jpg is placed one level below rendering/T4, and the order is still processed.
        kiosk.File("rendering/T4/sub/a.jpg", "a");
        kiosk.File("rendering/T4/b.jpg", "b");
        var d700 = kiosk.File("D700-1.xml", $"<D700><TaskID>T4</TaskID>{Prints}</D700>");
        // Truncated XML that cannot be read.
        var dx100 = kiosk.File("DX100-1.xml", "<DX100><TaskID>");
        var xml = XmlManage.XmlManageInstance();
        var statuses = new List<PrinterOrderStatus>();
        EventHandler<PrinterOrderStatus> handler = (_, e) => { lock (statuses) statuses.Add(e); };
        // Statuses may arrive on the poller's threads, so the list is locked on each add and on
        // each read.
        xml._xmlOrderProcessing.OrderMessageNotify += handler;
        try
        {
            xml.StartTimers(new List<string> { kiosk.Path });
            // A handled D700 file gets ".done.processed", while the unreadable one gets
            // ".error.processed".
            WaitFor(() => File.Exists(d700 + ".done.processed") && File.Exists(dx100 + ".error.processed"));

            lock (statuses)
            {
                // One NotPrinted status is expected per print of T4, so two in all. The failure is
                // reported with the kiosk folder path.
                Assert.Equal(2, statuses.Count(p => p.OrderNumber == "T4" && p.OrderStatus == SuccessStatus.NotPrinted));
                Assert.Contains(statuses, p => p.OrderStatus == SuccessStatus.Failed && p.OrderPath == kiosk.Path);
            }
            // The message list is shared, so it is locked while searched.
            lock (MessageMonitor.Messages)
            {
                Assert.Contains(MessageMonitor.Messages, p => p.ToString.Contains($"Kiosk {kiosk.Path}: DX100-1.xml: Cannot process kiosk order"));
            }
        }
        finally
        {
            // The handler is detached before cleanup so later tests do not add to this list.
            xml._xmlOrderProcessing.OrderMessageNotify -= handler;
            CleanUp(kiosk.Path);
        }
    }
}

/// <summary>
/// The status command on the printer SDK stand-in's default printers (one per model).
/// </summary>
[Collection("PsmSdk")]
public class KioskPrinterStatusTests
{
    [Fact]
    public void Get_status_writes_the_printer_list_of_the_stand_in_printers()
    {
        using var kiosk = new TempFolder();
        // The printer instance must start before any printer can be opened.
        Assert.True(PrinterInstance.Instance.Start());
        var bars = new List<BarViewData>();
        try
        {
            new ConnectPrint(PrepareOrder.GetTempPath(), ProfileSource.sRgb, "", true).OpenPrinters(false);
            // a status panel for each printer, as the main window builds them
            foreach (var printer in SldPrintController.OpenPrinterList.Values)
            {
                var bar = new BarViewData { printerStatusSelection = printer };
                bars.Add(bar);
                GetCurrentStatus.GetCurrentStatusInstance.StartViewData(bar);
            }
            // Loads media for every open printer, by name, model and handle.
            MediaData.MediaPrinters = PicInterop.GetMedias(SldPrintController.OpenPrinterList.Values
                .Select(p => (p.Name, p.PrinterModelEnum, p.Handle)).ToList());
            // The status timer starts only after every bar is registered.
            GetCurrentStatus.GetCurrentStatusInstance.StartTimer();

            // The command is written before polling starts, so the first poll finds it.
            SendXmlStatus.SaveCommand(kiosk.Path, CommandInstruction.GetStatus);
            XmlManage.XmlManageInstance().StartTimers(new List<string> { kiosk.Path });
            // Allows up to 60 s for the reply file.
            KioskPollerTests.WaitFor(() => Directory.GetFiles(kiosk.Path, "printer_list.xml.*.done").Length == 1, 60);

            // The list is read from the name without the ".done" suffix.
            var file = Directory.GetFiles(kiosk.Path, "printer_list.xml.*.done").Single()[..^".done".Length];
            using var stream = File.OpenRead(file);
            var list = (PrinterStatusList)new XmlSerializer(typeof(PrinterStatusList)).Deserialize(stream)!;
            Assert.Equal(new[] { "A", "B", "C", "D" }, list.Printers.Select(p => p.ID).Order());
            Assert.All(list.Printers, p => Assert.StartsWith("Standby", p.Status));
            Assert.Single(Directory.GetFiles(kiosk.Path, "command.xml.processed.*"));
            // Once handled, command.xml is renamed, not left in place.
            Assert.False(File.Exists(Path.Combine(kiosk.Path, "command.xml")));
        }
        finally
        {
            // Teardown runs in order: stop polling and the status timer, drop the bars, close the
            // printers, clear both printer lists, then exit both SDK instances.
            XmlManage.XmlManageInstance().StopTimers(true);
            GetCurrentStatus.StopTimer();
            bars.ForEach(GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData);
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            SldPrintController.OpenPrinterList.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }
}
