namespace SureLabInterfaces;

/// <summary>
/// The printer states a printer panel shows and the status server receives. The numbers go over
/// the wire (cast to uint into GPrinterStatus.PrinterState), so they must not change.
/// </summary>
public enum PrinterState
{
    None = 0,
    PaperOk = 1,
    PrinterError = 2,
    Working = 3,
    Offline = 4,
    Completed = 5,
    Update = 6,
    Busy = 7,
    Printing = 8,
    Stopped = 9,
    Error = 10
}
