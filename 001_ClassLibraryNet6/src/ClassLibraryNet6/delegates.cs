/*
 * Callback signatures for reporting error messages, printer status lists and order status, each
 * with a sender.
 */
using ProtoLibrary.ImageflowServices;
using System.Collections.Generic;

namespace ClassLibraryNet6;

public delegate void ReportError(object sender, string message);
public delegate void ReportPrinterStatuses(object sender, IList<PrinterStatusx> printerStatuses);
public delegate void ReportOrderStatus(object sender, OrderStatusX orderStatus);
