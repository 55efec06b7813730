/*
 * Describes a numbered, named media source on one printer, its MediaSource kind, and the lookup
 * rows that pair it with media.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BeltaLix.Enums;

namespace SldData2;

public class Source
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterId { get; set; }
    public Printer Printer { get; set; }
    public short SourceNumber { get; set; }
    public string SourceName { get; set; }
    public MediaSource MediaSource { get; set; }
    public ICollection<PrinterSourceMediaLookup> PrinterMediaSourceLookups { get; set; } = new List<PrinterSourceMediaLookup>();
}
