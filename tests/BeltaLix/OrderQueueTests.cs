/*
 * Tests for the static waiting-order queue, cancelling by kiosk folder, and the registry of
 * printing orders. One helper builds a WaitingOrder with one print, and another converts an order
 * into a registered printing SldOrder. Each test adds its own orders, checks what the lookups and
 * cancels return, and then removes those orders so the shared static state is left as it was
 * found.
 */
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;

namespace Tests;

// The queue and the printing-order registry are static, so these tests run one at a time.
[Collection("BeltaLix statics")]
public class OrderQueueTests
{
    /// <summary>
    /// Each call passes a new Guid and the given sender and folder. The order has a single print
    /// "a.jpg" and width 6.
    /// </summary>
    private static WaitingOrder Order(string folder, SenderType sender = SenderType.RalrenoKiosk) =>
        new(sender, "kiosk", Guid.NewGuid(), "T1", new List<SldPrint> { new("a.jpg", 2, 6, 4) }, false, null,
            SurfaceTypeEnum.Glossy, "", folder, DateTime.Now, "P1") { WidthInOrMm = 6 };

    /// <summary>
    /// Converts the order and gives it a printer with the given handle and model plus a job id,
    /// then registers it. The Assert fails the test if registration returns false.
    /// </summary>
    private static SldOrder Printing(WaitingOrder order, uint jobId, PrinterModelEnum model, nint handle = 7)
    {
        var sldOrder = ConvertSplitOrder.Convert2SldOrder(order, IndexIdPrint.None, SLDPrintQuality.Standard, false);
        sldOrder.PrinterDetail = new PrinterDetail("P1", "A", handle, model);
        sldOrder.JobId = jobId;
        Assert.True(PrintingOrdersManage.AddPrintingOrder(sldOrder));
        return sldOrder;
    }

    [Fact]
    public void QueueHandsOutWaitingOrdersInArrivalOrderAndSkipsCancelledOnes()
    {
        // Drains orders left by earlier tests so that the first GetNextOrder below returns this
        // test's first order.
        while (QueueHandling.GetNextOrder() != null) { }
        var first = Order("f1");
        var cancelled = Order("f1");
        var last = Order("f2");
        QueueHandling.AddPrints2Queue(new List<WaitingOrder> { first, cancelled, last });

        // An order that is still waiting can be found by its id, and adding it sets Queued.
        Assert.Same(cancelled, QueueHandling.GetQueuedOrder(cancelled.WaitingOrderId));
        Assert.True(first.Queued);
        // The middle order is cancelled before it is taken, so GetNextOrder must pass over it.
        cancelled.TokenSource.Cancel();

        // Orders come out in the order they were added: first, then last, then null once the queue
        // is empty.
        Assert.Same(first, QueueHandling.GetNextOrder());
        Assert.Same(last, QueueHandling.GetNextOrder());
        Assert.Null(QueueHandling.GetNextOrder());
        // Taken orders stay findable for cancel until removed; the cancelled waiting one is gone.
        Assert.Same(first, QueueHandling.GetQueuedOrder(first.WaitingOrderId));
        // Taking an order clears Queued, but it stays findable until RemoveQueuedOrder is called.
        Assert.False(first.Queued);
        Assert.Null(QueueHandling.GetQueuedOrder(cancelled.WaitingOrderId));
        // Removing a present order returns true. The second removal is only cleanup, so its result
        // is ignored.
        Assert.True(QueueHandling.RemoveQueuedOrder(first.WaitingOrderId));
        Assert.Null(QueueHandling.GetQueuedOrder(first.WaitingOrderId));
        QueueHandling.RemoveQueuedOrder(last.WaitingOrderId);
    }

    [Fact]
    public void CancelByFolderStopsWaitingAndPrintingOrdersOfThatFolderOnly()
    {
        // A unique folder under "kiosk" makes Cancel match only this test's orders.
        var folder = Path.Combine("kiosk", Guid.NewGuid().ToString());
        var waiting = Order(folder);
        var other = Order("elsewhere");
        QueueHandling.AddPrints2Queue(new List<WaitingOrder> { waiting, other });
        // This order sits in the printing registry, not in the queue, but has the same folder.
        // Cancel must reach both places.
        var printing = Printing(Order(folder), 901, PrinterModelEnum.D800);

        CancelHandling.Cancel(folder);

        Assert.True(waiting.TokenSource.IsCancellationRequested);
        Assert.Equal(SuccessStatus.Cancelling, waiting.SuccessStatus);
        Assert.True(printing.CancellationTokenSource.IsCancellationRequested);
        Assert.False(other.TokenSource.IsCancellationRequested);
        // Cleanup of all three orders, so later tests in the collection start empty.
        PrintingOrdersManage.RemovePrintingOrder(printing.Id);
        QueueHandling.RemoveQueuedOrder(waiting.WaitingOrderId);
        QueueHandling.RemoveQueuedOrder(other.WaitingOrderId);
    }

    [Fact]
    public void PrintingOrdersAreFoundByIdJobIdAndKioskPath()
    {
        var kioskFolder = Path.Combine("kiosk", Guid.NewGuid().ToString());
        // Both orders use job id 501 but differ in model and handle (11 and 12). This sender is
        // SenderType.Sld, yet it still counts as a kiosk order for GetKioskPath.
        var kiosk = Printing(Order(kioskFolder, SenderType.Sld), 501, PrinterModelEnum.D700, 11);
        var remote = Printing(Order("remote", SenderType.Remote), 501, PrinterModelEnum.D1000, 12);

        Assert.Same(kiosk, PrintingOrdersManage.GetPrintingOrderById(kiosk.Id).Value);
        // An unknown id gives a pair whose Key is Guid.Empty, not null.
        Assert.Equal(Guid.Empty, PrintingOrdersManage.GetPrintingOrderById(Guid.NewGuid()).Key);
        // The same job id on two models: the model picks the order.
        Assert.Same(remote, PrintingOrdersManage.GetSldOrder(501, PrinterModelEnum.D1000));
        Assert.Same(kiosk, PrintingOrdersManage.GetSldOrder(501, PrinterModelEnum.D700));
        // Kiosk orders (whatever name the sender used) give their folder; other senders give none.
        Assert.Equal(kioskFolder, PrintingOrdersManage.GetKioskPath(11, PrinterModelEnum.D700));
        Assert.Null(PrintingOrdersManage.GetKioskPath(12, PrinterModelEnum.D1000));
        // Handle 11 with the wrong model gives null, so the lookup needs both handle and model to
        // match.
        Assert.Null(PrintingOrdersManage.GetKioskPath(11, PrinterModelEnum.D800));

        Assert.True(PrintingOrdersManage.RemovePrintingOrder(kiosk.Id));
        // A second removal of the same id returns null, not false.
        Assert.Null(PrintingOrdersManage.RemovePrintingOrder(kiosk.Id));
        PrintingOrdersManage.RemovePrintingOrder(remote.Id);
    }
}
