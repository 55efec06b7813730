using BeltaLix.Data;

namespace BeltaLix.PrinterMedia;

/// <summary>
/// The driver's media table of one printer, media number to media name.
/// </summary>
public class MediaPrinter
{
    public MediaPrinter(string printerName, PrinterModelEnum modelEnum, nint handle)
    {
        PrinterName = printerName;
        ModelEnum = modelEnum;
        Handle = handle;
    }

    public string PrinterName { get; }
    public PrinterModelEnum ModelEnum { get; }
    public nint Handle { get; }
    public Dictionary<int, string> MediaRecords { get; } = new();

    /// <summary>
    /// An unknown media number gives an empty string.
    /// </summary>
    public string GetMediaName(int mediaNumber) =>
        MediaRecords.TryGetValue(mediaNumber, out var name) ? name : string.Empty;
}
