using BeltaLix.Enums;
using BeltaLix.HotFolder;
using SldData2;

namespace SLDController.HotFolder;

/// <summary>
/// Pairs a hot folder order with its matched hot folder configuration.
/// WidthIn, LengthIn, and SurfaceTypeEnum are delegated to HotfolderSetting.
/// </summary>
public record LookupPrint(HotFolderPrint Print, HfSetting HotfolderSetting)
{
    /// <summary>
    /// Read from HotfolderSetting on each access, so record equality compares only Print and
    /// HotfolderSetting.
    /// </summary>
    public double WidthIn => HotfolderSetting.WidthIn;
    public double LengthIn => HotfolderSetting.LengthIn;
    public SurfaceTypeEnum? SurfaceTypeEnum => HotfolderSetting.Surface;
}
