using BeltaLix.Enums;
using GarveVex;
using SureLabInterfaces;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace SLDStatus.BarChart;

/// <summary>
/// The status data of one printer that the poller fills and the status server receives.
/// </summary>
public interface IBarViewData
{
    PrinterData PrinterData { get; }
    PrinterStatusSelection printerStatusSelection { get; set; }
    PSM_STATUS PrinterStatus { get; set; }
    PrinterState PrinterState { get; set; }
    InkJetStatus InkStatusYellow { get; set; }
    InkJetStatus InkStatusLCyan { get; set; }
    InkJetStatus InkStatusCyan { get; set; }
    InkJetStatus InkStatusLMagenta { get; set; }
    InkJetStatus InkStatusMagenta { get; set; }
    InkJetStatus InkStatusBlack { get; set; }
    InkJetStatus MaintTankStatus { get; set; }
    IEnumerable<PaperStatus> Papers { get; }
    PaperStatus GetMediaType(MediaSource mediaSource);
}
