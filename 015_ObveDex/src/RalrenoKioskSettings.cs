using System.ComponentModel.DataAnnotations.Schema;
using BeltaLix.Enums;

namespace ObveDex;

/// <summary>
/// The kiosk's index/ID print and quality; the store keeps one row.
/// </summary>
public class RalrenoKioskSettings
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public IndexIdPrint IndexPrint { get; set; }
    public SLDPrintQuality Quality { get; set; }
}

/// <summary>
/// One kiosk folder that is watched for orders.
/// </summary>
public class RalrenoKioskFolder
{
    [Column(TypeName = "UNIQUEIDENTIFIER")]
    public Guid Id { get; set; }
    public string FolderName { get; set; } = string.Empty;
}
