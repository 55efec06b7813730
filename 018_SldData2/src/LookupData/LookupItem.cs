using BeltaLix.Enums;

namespace SldData2.LookupData;

/// <summary>
/// One row of the lookup list in Settings.
/// </summary>
public record LookupItem(Guid Id, string FolderName, double WidthIn, double LengthIn, PageBorderless Border,
    IndexIdPrint IndexIdPrint, SurfaceTypeEnum? Surface);
