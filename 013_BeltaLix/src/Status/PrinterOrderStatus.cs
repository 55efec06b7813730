using BeltaLix.Enums;
using BeltaLix.PrinterMedia;
using BeltaLix.Data;
using BeltaLix.Order;

namespace BeltaLix.Status;

/// <summary>
/// Callback for reporting an order's progress with its current status.
/// </summary>
public delegate void Progress(object sender, PrinterOrderStatus printerOrderStatus);
public delegate void AlertOrder(PrinterOrderStatus printerOrderStatus);

/// <summary>
/// One status report of a split order: where it came from, the printer it is on and how far it got.
/// </summary>
public record PrinterOrderStatus(Guid SplitOrderId, SenderType SenderType, string OrderNumber, string Sender,
    nint? Handle, PrinterModelEnum PrinterModelEnum, string? OrderPath, int TotalPages, SuccessStatus OrderStatus)
{
    public string? Printer { get; set; }
    public string? PrinterLetter { get; set; }
    public string? Message { get; set; }
    public int PagesPrinted { get; set; }
}
