/*
 * Tests the main window's logic through OrderTimerManage and MainViewData, without WPF. The first
 * test queues an order while no printer is open and reads the status messages the order processing
 * raises on each timer tick. The second puts fake printer rows into the shared static printer
 * lists, applies the saved disabled-printer setting, and checks which printers the order
 * processing may still choose. Both tests restore the statics and settings they changed.
 */
using System.Collections.Specialized;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using GarveVex;
using SLDConnector.OrderTimer;
using SLDConnector.ViewData;
using SLDConnector.Views;
using ImageManage;
using SldControl;
using SLDOutput;
using SLDStatus;
using ConnectorSettings = SLDConnector.Properties.Settings;

namespace Tests;

/// <summary>
/// 014 shell: the order timer and the disabled printers, through the view data the main window binds
/// (the window itself needs WPF).
/// </summary>
[Collection("BeltaLix statics")]
public class ConnectorShellTests
{
    [Fact]
    public async Task OrderTimer_OffersTheWaitingOrderOnlyWhileEnabled_WithLivePrinterSelect()
    {
        // the program's order processing with no printer open: each tick says why the order waits
        using var folder = new TempFolder();
        // Order processing on a temporary folder, with no printer opened.
        var orderProcessing = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        // The order is a record copied with a fixed PrinterName, which the later message names.
        var order = OrderProcessingTests.Order(folder.File("a.jpg", "jpg"), 6, 4) with { PrinterName = "Timer printer" };
        var messages = new List<string>();
        orderProcessing.OrderProcessingStatusEvent += (_, status) =>
        {
            // Only messages for this order are kept, since the queue is shared.
            if (status.SplitOrderId == order.WaitingOrderId) lock (messages) messages.Add(status.Message);
        };
        using var timer = new OrderTimerManage(orderProcessing, false);
        try
        {
            orderProcessing.AddToQueue(order);
            // With the timer not yet enabled, after 1.5 s the only message is the one from
            // queuing.
            await Task.Delay(1500);
            lock (messages) Assert.Equal(new[] { "Queued 1 prints" }, messages);

            // Once the timer is enabled, a tick reports that no printer is ready.
            timer.TimerEnabled = true;
            KioskPollerTests.WaitFor(() => { lock (messages) return messages.Contains("Waiting: no printer is ready"); }, 10);
            // printer select set from the window takes effect on the next tick: the order keeps its printer
            timer.AllowPrinterSelect = true;
            KioskPollerTests.WaitFor(() => { lock (messages) return messages.Contains("Waiting: printer Timer printer is not ready"); }, 10);
        }
        finally
        {
            // The timer is disabled before the order is removed, so no tick offers it in between.
            timer.TimerEnabled = false;
            QueueHandling.RemoveQueuedOrder(order.WaitingOrderId);
        }
    }

    [Fact]
    public void SavedDisabledPrinters_AreLeftOutOfThePrintersTheOrderProcessingMayChoose()
    {
        var saved = ConnectorSettings.Default.DisabledPrinters;
        // Two rows with handles 900 and 901, named ShellA and ShellB.
        var rows = new[] { "ShellA", "ShellB" }.Select((name, i) => new PrinterPrintingStatus
        {
            printerStatusSelection = new PrinterStatusSelection(new PrinterStatusDetail { Name = name, RalrenoCode = name, Handle = 900 + i })
        }).ToList();
        try
        {
            foreach (var row in rows)
            {
                // Each row is registered in both static lists under its RalrenoCode.
                SldPrintController.OpenPrinterList[row.printerStatusSelection.RalrenoCode] = row.printerStatusSelection;
                MainViewData.PrinterStatuses.Add(row);
            }
            // ShellB is disabled. The list also holds a name that matches no row.
            ConnectorSettings.Default.DisabledPrinters = new StringCollection { "ShellB", "NotConnected" };

            // SetDisabled applies the saved setting to the rows.
            new MainViewData().SetDisabled();

            // ShellA stays among the printers that may be chosen, while ShellB is left out.
            var enabled = ConnectPrintStatic.GetEnabledPrinterStatuses();
            Assert.Contains(rows[0].printerStatusSelection, enabled);
            Assert.DoesNotContain(rows[1].printerStatusSelection, enabled);
        }
        finally
        {
            // The setting and both static lists are restored, and each row's status view is
            // removed.
            ConnectorSettings.Default.DisabledPrinters = saved;
            foreach (var row in rows)
            {
                SldPrintController.OpenPrinterList.TryRemove(row.printerStatusSelection.RalrenoCode, out _);
                MainViewData.PrinterStatuses.Remove(row);
                GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData(row.BarViewData);
            }
        }
    }

}
