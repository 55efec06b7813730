using BeltaLix.Enums;
using BeltaLix.PrinterMedia;

namespace BeltaLix.Status;

/// <summary>
/// Callback for reporting an order's progress with its current status.
/// </summary>
public delegate void Progress(object sender, PrinterOrderStatus printerOrderStatus);
public delegate void AlertOrder(PrinterOrderStatus printerOrderStatus);
