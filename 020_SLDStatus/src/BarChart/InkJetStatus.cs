namespace SLDStatus.BarChart;

/// <summary>
/// One ink (or maintenance tank) reading of a printer: colour index, level in percent and the
/// ink state (EPSInkState number) at the time of reading.
/// </summary>
public class InkJetStatus
{
    public int Color { get; set; }
    public string SerialNo { get; set; } = string.Empty;
    public byte Percent { get; set; }
    public int Status { get; set; }
    public DateTime DateTime { get; set; }
}
