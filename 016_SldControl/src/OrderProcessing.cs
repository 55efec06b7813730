using System.Collections.Concurrent;
using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.OrderStatus;
using BeltaLix.Status;
using GarveVex;
using ImageManage;
using SLDOutput;

namespace SldControl;

/// <summary>
/// Joins the order queue, the printer choice and the print engine (ConnectPrint) for both programs.
/// </summary>
public class OrderProcessing : IOrderProcessing
{
    private readonly ConnectPrint _connectPrint;

    /// <summary>
    /// The last reason reported for each order that no printer could take, so it is said once.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, string> _waitReasons = new();

    public event EventHandler<PrinterOrderStatus>? OrderProcessingStatusEvent;
    public event EventHandler<PrinterStatusEventArgs>? PrinterStatusEvent;

    public OrderProcessing(string tempPath, ProfileSource profileSource, string logoFile, bool isMetric)
    {
        _connectPrint = new ConnectPrint(tempPath, profileSource, logoFile, isMetric);
        _connectPrint.ConnectPrintOrderStatusEvent += (_, status) => OrderProcessingStatusEvent?.Invoke(this, status);
        _connectPrint.ConnectPrintPrinterStatus += (_, status) => PrinterStatusEvent?.Invoke(this, status);
    }

    public bool Cancel { get; set; }

    public void OpenPrinters(bool nozzleCheck) => _connectPrint.OpenPrinters(nozzleCheck);

    public void Initialise(bool nozzleCheck) => _connectPrint.Initialize(true, nozzleCheck);

    public void AddToQueue(WaitingOrder waitingOrder)
    {
        QueueHandling.AddPrints2Queue(new List<WaitingOrder> { waitingOrder });
        OnOrderStatus(waitingOrder, SuccessStatus.NotPrinted, $"Queued {waitingOrder.PrintCount} prints");
    }

    /// <summary>
    /// Takes the oldest waiting order that a ready printer can take, prints it and reports the result;
    /// the task ends when the order has finished. Orders that no printer can take stay queued in
    /// their place and say why.
    /// </summary>
    public async Task PrintNextOrder(IndexIdPrint indexIdPrint, SLDPrintQuality quality, bool allowPrinterSelect,
        bool archive, double border, double borderLess)
    {
        var (waitingOrder, printer) = TakeNextOrder(allowPrinterSelect);
        if (waitingOrder is null || printer is null) return;

        ManageBusyOrders.AddBusyOrder(printer.RalrenoCode!, waitingOrder.WaitingOrderId);
        try
        {
            waitingOrder.SuccessStatus = await Task.Run(() =>
                _connectPrint.PrintOrder(waitingOrder, indexIdPrint, quality, true, border, borderLess));
        }
        catch (Exception ex)
        {
            waitingOrder.SuccessStatus = SuccessStatus.Failed;
            OnOrderStatus(waitingOrder, SuccessStatus.Failed, $"{waitingOrder.OrderNumber} Error {printer.Name} {ex.Message}",
                printer);
        }
        finally
        {
            // The print engine clears the busy mark when a job ends; an order that failed before that
            // is cleared here.
            ManageBusyOrders.RemoveBusyOrder(printer.RalrenoCode!, waitingOrder.WaitingOrderId);
            QueueHandling.RemoveQueuedOrder(waitingOrder.WaitingOrderId);
        }
    }

    /// <summary>
    /// Goes through the waiting orders, oldest first, until one gets a printer. That order carries
    /// its MachineSpec and has left the waiting state; the ones passed over are waiting again.
    /// </summary>
    private (WaitingOrder? waitingOrder, PrinterStatusSelection? printer) TakeNextOrder(bool allowPrinterSelect)
    {
        var passedOver = new List<WaitingOrder>();
        try
        {
            IList<PrinterStatusSelection>? printers = null;
            while (QueueHandling.GetNextOrder() is { } waitingOrder)
            {
                printers ??= ConnectPrintStatic.GetEnabledPrinterStatuses().Where(p => p.IsReady).ToList();
                var (printer, isCassette, reason) = ChoosePrinter(waitingOrder, printers, allowPrinterSelect);
                if (printer is null)
                {
                    passedOver.Add(waitingOrder);
                    if (!_waitReasons.TryGetValue(waitingOrder.WaitingOrderId, out var said) || said != reason)
                    {
                        _waitReasons[waitingOrder.WaitingOrderId] = reason;
                        OnOrderStatus(waitingOrder, SuccessStatus.Warning, reason);
                    }

                    continue;
                }

                _waitReasons.TryRemove(waitingOrder.WaitingOrderId, out _);
                waitingOrder.MachineSpec = ConnectPrintStatic.GetMachineSpec(printer, isCassette);
                return (waitingOrder, printer);
            }

            return (null, null);
        }
        finally
        {
            foreach (var waitingOrder in passedOver)
            {
                waitingOrder.Queued = true;
            }
        }
    }

    /// <summary>
    /// The order's own printer when printer select is allowed and the order names one, otherwise
    /// the best printer for its size and surface.
    /// </summary>
    private static (PrinterStatusSelection? printer, bool isCassette, string reason) ChoosePrinter(
        WaitingOrder waitingOrder, IList<PrinterStatusSelection> printers, bool allowPrinterSelect)
    {
        var size = $"{waitingOrder.WidthIn}x{waitingOrder.HeightIn}";
        PrinterStatusSelection? printer;
        bool isCassette;
        if (allowPrinterSelect && !string.IsNullOrEmpty(waitingOrder.PrinterName))
        {
            var ownPrinter = printers.FirstOrDefault(p => p.Name == waitingOrder.PrinterName);
            if (ownPrinter is null)
            {
                return (null, false, $"Waiting: printer {waitingOrder.PrinterName} is not ready");
            }

            printer = FindPrinterId.GetMachineId(ownPrinter, waitingOrder.WidthIn, waitingOrder.HeightIn,
                waitingOrder.Surface, out _, out _, out _, out isCassette);
            return printer is null
                ? (null, false, $"Waiting: printer {waitingOrder.PrinterName} has no paper for {size}")
                : (printer, isCassette, string.Empty);
        }

        printer = FindPrinterId.GetMachineId(printers, waitingOrder.WidthIn, waitingOrder.HeightIn,
            waitingOrder.Surface, waitingOrder.Flexible ?? false, out var allBusy, out _, out _, out isCassette);
        if (printer is not null) return (printer, isCassette, string.Empty);
        return (null, false, allBusy ? "Waiting: no printer is ready" : $"Waiting: no printer has paper for {size}");
    }

    private void OnOrderStatus(WaitingOrder waitingOrder, SuccessStatus successStatus, string message,
        PrinterStatusSelection? printer = null)
    {
        OrderProcessingStatusEvent?.Invoke(this, new PrinterOrderStatus(waitingOrder.WaitingOrderId,
            waitingOrder.SenderType, waitingOrder.OrderNumber, waitingOrder.Sender, printer?.Handle,
            printer?.PrinterModelEnum ?? PrinterModelEnum.Unknown, waitingOrder.WorkingFolder, waitingOrder.PrintCount,
            successStatus)
        {
            Printer = printer?.Name,
            PrinterLetter = printer?.RalrenoCode,
            Message = message
        });
    }
}
