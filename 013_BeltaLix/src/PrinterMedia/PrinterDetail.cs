using BeltaLix.Data;

namespace BeltaLix.PrinterMedia;

/// <summary>
/// An opened printer: name, its kiosk letter code, SDK handle and model.
/// </summary>
public record PrinterDetail(string PrinterName, string? PrinterLetter, nint Handle, PrinterModelEnum PrinterModelEnum);
