/*
 * Describes a media entry of one printer model, with its number and name, and the lookup rows that
 * pair it with printers and sources.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SldData2;
/// <summary>
/// The index is non-unique, so many media can share one model.
/// </summary>
[Index(nameof(PrinterModelId), IsUnique = false)]
public class Media
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterModelId { get; set; }
    public PrinterModel PrinterModel { get; set; }
    public int MediaNumber { get; set; }
    public string MediaName { get; set; }
    public ICollection<PrinterSourceMediaLookup> PrinterMediaSourceLookups { get; set; } = new List<PrinterSourceMediaLookup>();
}
