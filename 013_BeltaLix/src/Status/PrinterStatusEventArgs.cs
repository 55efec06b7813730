using BeltaLix.PrinterMedia;

namespace BeltaLix.Status;

/// <summary>
/// A printer's status message, raised by the print engine.
/// </summary>
public class PrinterStatusEventArgs : EventArgs
{
    public PrinterStatusEventArgs(PrinterDetail printerDetail, string message)
    {
        PrinterDetail = printerDetail;
        Message = message;
    }

    public PrinterDetail PrinterDetail { get; }
    public string Message { get; }
}
