namespace BeltaLix.PrinterMedia;

/// <summary>
/// Loaded paper size in millimetres x10.
/// </summary>
public struct PaperWidth
{
    public int WidthMmx10 { get; set; }
    public int LengthMmx10 { get; set; }
}
