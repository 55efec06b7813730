using System.ComponentModel.DataAnnotations.Schema;
using BeltaLix.Enums;

namespace SldData2;

/// <summary>
/// One hot-folder lookup rule. MediaNumber holds the surface type as its number.
/// </summary>
public class HotfolderSetting
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public string FolderName { get; set; }
    public double WidthIn { get; set; }
    public double LengthIn { get; set; }
    public int? MediaNumber { get; set; }
    public int? Border { get; set; }
    public IndexIdPrint IndexIdPrint { get; set; }
    public string Printer { get; set; }
}
