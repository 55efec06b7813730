using System.Collections.ObjectModel;
using BeltaLix.Enums;
using CommunityToolkit.Mvvm.ComponentModel;
using GarveVex;
using SureLabInterfaces;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace SLDStatus.BarChart;

/// <summary>
/// The status data a printer panel shows: ink, tank and paper bars and the online text. A panel
/// sets printerStatusSelection for an opened printer and registers itself with
/// GetCurrentStatus.StartViewData, which then fills it every poll.
/// </summary>
public partial class BarViewData : ObservableObject, IBarViewData
{
    private PrinterStatusSelection _printerStatusSelection = null!;

    public PrinterData PrinterData { get; } = new PrinterData();

    /// <summary>
    /// The opened printer; its name, handle and model are copied into PrinterData.
    /// </summary>
    public PrinterStatusSelection printerStatusSelection
    {
        get => _printerStatusSelection;
        set
        {
            // Copied before the change is raised: a row registers with the poller, which keys rows
            // by PrinterData.Name, in its change handler.
            PrinterData.Name = value.Name;
            PrinterData.Handle = value.Handle;
            PrinterData.PrinterModelEnum = value.PrinterModelEnum;
            SetProperty(ref _printerStatusSelection, value);
        }
    }

    [ObservableProperty] private PSM_STATUS _printerStatus;
    [ObservableProperty] private PrinterState _printerState;
    [ObservableProperty] private InkJetStatus _inkStatusYellow = new();
    [ObservableProperty] private InkJetStatus _inkStatusLCyan = new();
    [ObservableProperty] private InkJetStatus _inkStatusCyan = new();
    [ObservableProperty] private InkJetStatus _inkStatusLMagenta = new();
    [ObservableProperty] private InkJetStatus _inkStatusMagenta = new();
    [ObservableProperty] private InkJetStatus _inkStatusBlack = new();
    [ObservableProperty] private InkJetStatus _maintTankStatus = new();

    private readonly List<PaperStatus> _papers = new();

    /// <summary>
    /// One paper bar per media source the printer has reported.
    /// </summary>
    public IEnumerable<PaperStatus> Papers
    {
        get
        {
            lock (_papers)
            {
                return _papers.ToList();
            }
        }
    }

    /// <summary>
    /// The paper bar of a media source; the first call for a source adds its bar.
    /// </summary>
    public PaperStatus GetMediaType(MediaSource mediaSource)
    {
        PaperStatus? paperStatus;
        lock (_papers)
        {
            paperStatus = _papers.FirstOrDefault(p => p.Source == mediaSource);
            if (paperStatus != null)
            {
                return paperStatus;
            }

            paperStatus = new PaperStatus(mediaSource);
            _papers.Add(paperStatus);
        }

        OnPropertyChanged(nameof(Papers));
        return paperStatus;
    }
}
