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
using SldControl;
using SLDOutput;
using SLDStatus;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace Tests;

/// <summary>
/// 016 OrderProcessing on the printer SDK stand-in: printers opened through the print engine, their
/// paper set in the status cache that 020's poller fills. Rendering beneath is WPF and does not run
/// here, so the order ends as failed after the hand-off.
/// </summary>
[Collection("SldControl")]
public class OrderProcessingTests
{
    /// <summary>A remote order of one print, the width being the roll width it needs.</summary>
    internal static WaitingOrder Order(string image, double width, double height) =>
        new(SenderType.Remote, "Remote", Guid.NewGuid(), $"R{width}x{height}",
            new List<SldPrint> { new(image, 1, width, height) }, false, false, SurfaceTypeEnum.Any, "", "", DateTime.Now, "")
        { WidthInOrMm = width };

    [Fact]
    public async Task The_next_order_goes_to_a_printer_with_its_paper_and_one_nobody_can_take_stays_queued()
    {
        while (QueueHandling.GetNextOrder() is { } old) QueueHandling.RemoveQueuedOrder(old.WaitingOrderId);
        using var folder = new TempFolder();
        var orderProcessing = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        var statuses = new List<PrinterOrderStatus>();
        orderProcessing.OrderProcessingStatusEvent += (_, status) => { lock (statuses) statuses.Add(status); };
        var opened = new List<string>();
        orderProcessing.PrinterStatusEvent += (_, status) => { lock (opened) opened.Add(status.PrinterDetail.PrinterName); };
        Assert.True(PrinterInstance.Instance.Start());
        var tooBig = Order(folder.File("big.jpg", "jpg"), 10, 12);
        try
        {
            orderProcessing.OpenPrinters(false);
            Assert.Contains("SL-D1000", opened);
            // the stand-in's default printers: the D700 (A) has a 6 in roll, the others an 8 in roll; the D1000 (C) takes the 8x10
            foreach (var printer in SldPrintController.OpenPrinterList.Values)
            {
                var roll = new PaperWidth { WidthMmx10 = printer.PrinterModelEnum == BeltaLix.Data.PrinterModelEnum.D700 ? 1524 : 2032 };
                GetCurrentStatus.PrinterStatusDict[new PrinterStatusId(printer.Handle, printer.PrinterModelEnum)] =
                    new CurrentStatus("Glossy", 1, roll, "", new PaperWidth(), 0, PSM_STATUS.PSM_STATUS_STANDBY, 0, 0);
            }

            var order = Order(folder.File("a.jpg", "jpg"), 8, 10);
            orderProcessing.AddToQueue(tooBig);
            orderProcessing.AddToQueue(order);
            var print = orderProcessing.PrintNextOrder(IndexIdPrint.None, SLDPrintQuality.Standard, false, false, 0, 0);
            Assert.Same(print, await Task.WhenAny(print, Task.Delay(TimeSpan.FromSeconds(60))));

            Assert.Equal(new MachineSpec("C", false), order.MachineSpec);
            List<PrinterOrderStatus> seen;
            lock (statuses) seen = statuses.ToList();
            Assert.Equal(new[] { SuccessStatus.NotPrinted, SuccessStatus.Warning },
                seen.Where(s => s.SplitOrderId == tooBig.WaitingOrderId).Select(s => s.OrderStatus));
            var forOrder = seen.Where(s => s.SplitOrderId == order.WaitingOrderId).ToList();
            Assert.Equal(SuccessStatus.NotPrinted, forOrder[0].OrderStatus);
            var preparing = Assert.Single(forOrder, s => s.OrderStatus == SuccessStatus.Preparing);
            Assert.Equal(("SL-D1000", "C"), (preparing.Printer, preparing.PrinterLetter));
            Assert.True(forOrder.Last().OrderStatus >= SuccessStatus.Successful);

            // the printed order has left the queue and the busy list; the one too big waits on
            Assert.Null(QueueHandling.GetQueuedOrder(order.WaitingOrderId));
            Assert.Equal(0, ManageBusyOrders.GetBusyCount("C"));
            Assert.True(QueueHandling.GetQueuedOrder(tooBig.WaitingOrderId)?.Queued);
        }
        finally
        {
            QueueHandling.RemoveQueuedOrder(tooBig.WaitingOrderId);
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            SldPrintController.OpenPrinterList.Clear();
            GetCurrentStatus.PrinterStatusDict.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }
}
