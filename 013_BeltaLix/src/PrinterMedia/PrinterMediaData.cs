using BeltaLix.Enums;

namespace BeltaLix.PrinterMedia;

/// <summary>
/// One media of a printer with its ICC profile and the sources it can be fed from.
/// </summary>
public class PrinterMediaData
{
    public int MediaNumber { get; set; }
    public string MediaName { get; set; }
    public string? IccProfileUrl { get; set; }
    public IList<MediaSource> MediaSources { get; set; } = new List<MediaSource>();
}
