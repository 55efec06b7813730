/*
 * Declares the order processing engine: it opens printers, queues waiting orders and prints the
 * next one with given index/ID, quality and border settings, raising order and printer status
 * events.
 */
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.Status;

namespace BeltaLix.OrderStatus;

public interface IOrderProcessing
{
    event EventHandler<PrinterOrderStatus>? OrderProcessingStatusEvent;
    event EventHandler<PrinterStatusEventArgs>? PrinterStatusEvent;
    bool Cancel { get; set; }
    void OpenPrinters(bool nozzleCheck);
    void Initialise(bool nozzleCheck);
    void AddToQueue(WaitingOrder waitingOrder);
    Task PrintNextOrder(IndexIdPrint indexIdPrint, SLDPrintQuality quality, bool allowPrinterSelect, bool archive,
        double border, double borderLess);
}
