/*
 * Joins one printer, one media and one source, with four optional coordinates X1, X2, Y1 and Y2
 * for that combination.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace SldData2;

public class PrinterSourceMediaLookup
{
    /// <summary>
    /// The Id and all three foreign keys are stored as UNIQUEIDENTIFIER columns.
    /// </summary>
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid PrinterId { get; set; }
    public Printer Printer { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid MediaId { get; set; }
    public Media Media { get; set; }
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid SourceId { get; set; }
    public Source Source { get; set; }
    public double? X1 { get; set; }
    public double? X2 { get; set; }
    public double? Y1 { get; set; }
    public double? Y2 { get; set; }
    
}
