using BeltaLix.OrderQueue;
using ImageManage;
using SldControl;
using SLDController.OrderTimer;
using Settings = SLDController.Properties.Settings;

namespace Tests;

/// <summary>
/// 017's order timer over the program's order processing, with no printer open: each tick offers the
/// waiting orders to the printers, so an order naming its printer says that printer is not ready.
/// </summary>
public class OrderTimerManageTests
{
    [Fact]
    public async Task While_enabled_the_timer_offers_the_waiting_order_with_the_settings_and_not_before()
    {
        var settings = Settings.Default;
        var saved = settings.AllowPrinterSelect;
        settings.AllowPrinterSelect = true;
        using var folder = new TempFolder();
        var orderProcessing = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        var order = OrderProcessingTests.Order(folder.File("a.jpg", "jpg"), 6, 4) with { PrinterName = "Timer printer" };
        var messages = new List<string>();
        orderProcessing.OrderProcessingStatusEvent += (_, status) =>
        {
            if (status.SplitOrderId == order.WaitingOrderId) lock (messages) messages.Add(status.Message);
        };
        using var timer = new OrderTimerManage(orderProcessing);
        try
        {
            orderProcessing.AddToQueue(order);
            // a new timer waits until the rescan enables it
            await Task.Delay(1500);
            lock (messages) Assert.Equal(new[] { "Queued 1 prints" }, messages);

            timer.TimerEnabled = true;
            // the printer select setting lets the order keep its own printer
            KioskPollerTests.WaitFor(() => { lock (messages) return messages.Contains("Waiting: printer Timer printer is not ready"); }, 10);
        }
        finally
        {
            timer.TimerEnabled = false;
            settings.AllowPrinterSelect = saved;
            QueueHandling.RemoveQueuedOrder(order.WaitingOrderId);
        }
    }
}
