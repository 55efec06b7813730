using BeltaLix.Enums;
using SLDController.OrderTimer;
using Settings = SLDController.Properties.Settings;

namespace Tests;

public class OrderTimerManageTests
{
    [Fact]
    public async Task While_enabled_the_timer_prints_the_next_order_with_the_settings_and_not_when_disabled()
    {
        var settings = Settings.Default;
        var saved = (settings.IndexPrint, settings.AllowPrinterSelect, settings.ArchiveOrders, settings.Border, settings.NoBorder);
        settings.IndexPrint = (int)IndexIdPrint.LastIndex;
        settings.AllowPrinterSelect = true;
        settings.ArchiveOrders = true;
        settings.Border = 1.5;
        settings.NoBorder = 0.25;
        var orders = new ShellOrderProcessing();
        using var timer = new OrderTimerManage(orders) { Quality = SLDPrintQuality.Quality };
        try
        {
            // a new timer waits until the rescan enables it
            await Task.Delay(1500);
            Assert.Equal(0, orders.PrintCallCount);

            timer.TimerEnabled = true;
            var deadline = DateTime.Now.AddSeconds(10);
            while (orders.PrintCallCount == 0 && DateTime.Now < deadline) await Task.Delay(50);
            timer.TimerEnabled = false;

            var call = orders.PrintCalls.First();
            Assert.Equal((IndexIdPrint.LastIndex, SLDPrintQuality.Quality, true, true, 1.5, 0.25), call);

            // a stopped timer asks for no more orders
            await Task.Delay(300);
            int stoppedAt = orders.PrintCallCount;
            await Task.Delay(1500);
            Assert.Equal(stoppedAt, orders.PrintCallCount);
        }
        finally
        {
            (settings.IndexPrint, settings.AllowPrinterSelect, settings.ArchiveOrders, settings.Border, settings.NoBorder) = saved;
        }
    }
}
