using System.Collections.Concurrent;
using System.Collections.Specialized;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.Status;
using GarveVex;
using SLDConnector.OrderTimer;
using SLDConnector.ViewData;
using SLDConnector.Views;
using SLDOutput;
using SLDStatus;
using ConnectorSettings = SLDConnector.Properties.Settings;

namespace Tests;

/// <summary>
/// 014 shell: the order timer, the disabled printers and the cancel of a waiting order, through
/// the view data the main window binds (the window itself needs WPF).
/// </summary>
[Collection("BeltaLix statics")]
public class ConnectorShellTests
{
    private sealed class RecordingOrderProcessing : IOrderProcessing
    {
        public readonly BlockingCollection<(IndexIdPrint index, SLDPrintQuality quality, bool allowPrinterSelect)> Calls = new();
        public bool ThrowNext;
        public event EventHandler<PrinterOrderStatus>? OrderProcessingStatusEvent;
        public event EventHandler<PrinterStatusEventArgs>? PrinterStatusEvent;
        public bool Cancel { get; set; }
        public void OpenPrinters(bool nozzleCheck) { }
        public void Initialise(bool nozzleCheck) { }
        public void AddToQueue(WaitingOrder waitingOrder) { }

        public Task PrintNextOrder(IndexIdPrint indexIdPrint, SLDPrintQuality quality, bool allowPrinterSelect, bool archive,
            double border, double borderLess)
        {
            Calls.Add((indexIdPrint, quality, allowPrinterSelect));
            if (ThrowNext)
            {
                ThrowNext = false;
                throw new InvalidOperationException("engine");
            }
            return Task.CompletedTask;
        }
    }

    private static (IndexIdPrint index, SLDPrintQuality quality, bool allowPrinterSelect) NextCall(RecordingOrderProcessing processing)
    {
        Assert.True(processing.Calls.TryTake(out var call, 5000), "PrintNextOrder was not called");
        return call;
    }

    [Fact]
    public void OrderTimer_PrintsOnlyWhileEnabled_WithSettingsAndLivePrinterSelect_AndSurvivesAFailedOrder()
    {
        var processing = new RecordingOrderProcessing { ThrowNext = true };
        var savedIndex = ConnectorSettings.Default.IndexPrint;
        ConnectorSettings.Default.IndexPrint = (int)IndexIdPrint.LastIndex;
        using var timer = new OrderTimerManage(processing, false) { Quality = SLDPrintQuality.Quality };
        try
        {
            Assert.False(processing.Calls.TryTake(out _, 1500));

            timer.TimerEnabled = true;
            Assert.Equal((IndexIdPrint.LastIndex, SLDPrintQuality.Quality, false), NextCall(processing));
            Assert.Equal((IndexIdPrint.LastIndex, SLDPrintQuality.Quality, false), NextCall(processing));
            // the failed order is in the log the main window shows
            lock (MessageMonitor.Messages) Assert.Contains(MessageMonitor.Messages, m => m.ToString.Contains("Printing failed: engine"));

            timer.AllowPrinterSelect = true;
            while (!NextCall(processing).allowPrinterSelect) { }

            timer.TimerEnabled = false;
            while (processing.Calls.TryTake(out _, 1500)) { }
            Assert.False(processing.Calls.TryTake(out _, 1500));
        }
        finally
        {
            ConnectorSettings.Default.IndexPrint = savedIndex;
        }
    }

    [Fact]
    public void SavedDisabledPrinters_AreLeftOutOfThePrintersTheOrderProcessingMayChoose()
    {
        var saved = ConnectorSettings.Default.DisabledPrinters;
        var rows = new[] { "ShellA", "ShellB" }.Select((name, i) => new PrinterPrintingStatus
        {
            printerStatusSelection = new PrinterStatusSelection(new PrinterStatusDetail { Name = name, RalrenoCode = name, Handle = 900 + i })
        }).ToList();
        try
        {
            foreach (var row in rows)
            {
                SldPrintController.OpenPrinterList[row.printerStatusSelection.RalrenoCode] = row.printerStatusSelection;
                MainViewData.PrinterStatuses.Add(row);
            }
            ConnectorSettings.Default.DisabledPrinters = new StringCollection { "ShellB", "NotConnected" };

            new MainViewData().SetDisabled();

            var enabled = ConnectPrintStatic.GetEnabledPrinterStatuses();
            Assert.Contains(rows[0].printerStatusSelection, enabled);
            Assert.DoesNotContain(rows[1].printerStatusSelection, enabled);
        }
        finally
        {
            ConnectorSettings.Default.DisabledPrinters = saved;
            foreach (var row in rows)
            {
                SldPrintController.OpenPrinterList.TryRemove(row.printerStatusSelection.RalrenoCode, out _);
                MainViewData.PrinterStatuses.Remove(row);
                GetCurrentStatus.GetCurrentStatusInstance.RemoveViewData(row.BarViewData);
            }
        }
    }

    [Fact]
    public void CancelOfAWaitingOrder_GivesItsRowAFinalStatus_AndDropsItFromTheQueue()
    {
        while (QueueHandling.GetNextOrder() != null) { }
        var order = new WaitingOrder(SenderType.Remote, "remote", Guid.NewGuid(), "R7",
            new List<SldPrint> { new("a.jpg", 1, 6, 4) }, false, null, SurfaceTypeEnum.Glossy, "", "", DateTime.Now, "");
        QueueHandling.AddPrints2Queue(new List<WaitingOrder> { order });
        var row = new WaitingOrderStatus(order.WaitingOrderId, "R7", "remote", "") { FinishType = SuccessStatus.NotPrinted };
        MainViewData.OrderStatuses.Add(row);
        try
        {
            var viewData = new MainViewData { SelectedWaitingOrderStatus = row };
            Assert.True(viewData.CancelCommand.CanExecute(null));

            viewData.CancelCommand.Execute(null);

            Assert.Equal(SuccessStatus.Cancelled, row.FinishType);
            Assert.Equal("Cancelled", row.Message);
            Assert.False(viewData.CancelCommand.CanExecute(null));
            Assert.True(order.TokenSource.IsCancellationRequested);
            Assert.Null(QueueHandling.GetNextOrder());
            Assert.Null(QueueHandling.GetQueuedOrder(order.WaitingOrderId));
        }
        finally
        {
            MainViewData.OrderStatuses.Remove(row);
            QueueHandling.RemoveQueuedOrder(order.WaitingOrderId);
        }
    }
}
