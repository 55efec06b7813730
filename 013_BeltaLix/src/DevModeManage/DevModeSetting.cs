namespace BeltaLix.DevModeManage;

/// <summary>
/// A driver DEVMODE block kept for one printer, page size (mm x10), media, quality and border,
/// with the real paper size, offsets and resolution the driver gave for it.
/// </summary>
public class DevModeSetting
{
    public string PrinterName { get; init; }
    public Int32Size PageSize { get; init; }
    public int Media { get; init; }
    public int Quality { get; init; }
    public bool Border { get; init; }
    public byte[] DevMode { get; init; }
    public Int32Size ReInt32Size { get; init; }
    public int X { get; init; }
    public int Y { get; init; }
    public int Dpi { get; init; }
}
