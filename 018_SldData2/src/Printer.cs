/*
 * Describes a named printer of one model and the lookup rows that tie it to media and sources.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SldData2;


/// <summary>
/// No two printers may share a name.
/// </summary>
[Index(nameof(PrinterName), IsUnique = true)]
public class Printer
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }

    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterModelId { get; set; }
    public PrinterModel PrinterModel { get; set; }
    public string PrinterName { get; set; }
    public ICollection<PrinterSourceMediaLookup> PrinterMediaSourceLookups { get; set; } = new List<PrinterSourceMediaLookup>();
}
