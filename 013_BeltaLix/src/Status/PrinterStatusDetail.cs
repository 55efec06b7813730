using BeltaLix.Data;

namespace BeltaLix.Status;

/// <summary>
/// A registered printer as found on the machine. IsEnabled starts true; a printer is left out of
/// printing only when it is switched off.
/// </summary>
public class PrinterStatusDetail
{
    public nint Handle { get; set; }
    public string Name { get; set; }
    public string? RalrenoCode { get; set; }
    public string Serial { get; set; }
    public string ModelName { get; set; }
    public PrinterModelEnum PrinterModelEnum { get; set; }
    public bool IsEnabled { get; set; } = true;
}
