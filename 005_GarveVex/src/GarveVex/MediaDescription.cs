using System.Collections.Generic;
using BeltaLix.Data;
using MediaSource = BeltaLix.Enums.MediaSource;

namespace GarveVex;

/// <summary>
/// One media of a printer as PicInterop.GetPrinterMedias reports it: driver name and number, the
/// printer model and the sources it is loaded from.
/// </summary>
public class MediaDescription
{
    public string MediaName { get; set; } = string.Empty;
    public int MediaNumber { get; set; }
    public PrinterModelEnum PrinterModelEnum { get; set; }
    public List<MediaSource> MediaSources { get; set; } = new();
}
