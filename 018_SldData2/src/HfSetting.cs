using BeltaLix.Enums;

namespace SldData2;

/// <summary>
/// A hot-folder lookup rule as the order side reads it.
/// </summary>
public class HfSetting
{
    public Guid Id { get; set; }
    public string FolderName { get; set; }
    public double WidthIn { get; set; }
    public double LengthIn { get; set; }
    public int? Border { get; set; }
    public IndexIdPrint IndexIdPrint { get; set; }
    public SurfaceTypeEnum? Surface { get; set; }
    public string Printer { get; set; }
}
