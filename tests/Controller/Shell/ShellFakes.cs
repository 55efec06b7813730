using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderStatus;
using BeltaLix.Status;

namespace Tests;

/// <summary>
/// Stands for SldControl.OrderProcessing under SLDController's order timer and order server:
/// records the PrintNextOrder calls and the queued orders.
/// </summary>
internal sealed class ShellOrderProcessing : IOrderProcessing
{
    public List<(IndexIdPrint indexIdPrint, SLDPrintQuality quality, bool allowPrinterSelect, bool archive,
        double border, double borderLess)> PrintCalls { get; } = new();

    public TaskCompletionSource<WaitingOrder> FirstQueued { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public event EventHandler<PrinterOrderStatus>? OrderProcessingStatusEvent;
    public event EventHandler<PrinterStatusEventArgs>? PrinterStatusEvent;
    public bool Cancel { get; set; }
    public void OpenPrinters(bool nozzleCheck) { }
    public void Initialise(bool nozzleCheck) { }

    public void AddToQueue(WaitingOrder waitingOrder) => FirstQueued.TrySetResult(waitingOrder);

    public Task PrintNextOrder(IndexIdPrint indexIdPrint, SLDPrintQuality quality, bool allowPrinterSelect, bool archive,
        double border, double borderLess)
    {
        lock (PrintCalls) PrintCalls.Add((indexIdPrint, quality, allowPrinterSelect, archive, border, borderLess));
        return Task.CompletedTask;
    }

    public int PrintCallCount
    {
        get { lock (PrintCalls) return PrintCalls.Count; }
    }
}
