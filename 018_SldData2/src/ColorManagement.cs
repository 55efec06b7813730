/*
 * Links one printer and one media to an ICC profile location and a correction string, as a
 * database entity with Guid keys.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace SldData2;

public class ColorManagement
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterId { get; set; }
    public Printer Printer { get; set; }

    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid MediaId { get; set; }
    public Media Media { get; set; }
    public string IccProfileUrl { get; set; }
    public string Correction { get; set; }
}
