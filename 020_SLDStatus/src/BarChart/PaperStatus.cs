using BeltaLix.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SLDStatus.BarChart;

/// <summary>
/// The paper bar of one media source of a printer: remaining prints, surface, paper state
/// (GPaperPrintState number) and size in tenths of a millimetre.
/// </summary>
public partial class PaperStatus : ObservableObject
{
    public PaperStatus(MediaSource source)
    {
        Source = source;
    }

    public MediaSource Source { get; }

    [ObservableProperty] private int _remaining;
    [ObservableProperty] private string _surfaceName = string.Empty;
    [ObservableProperty] private byte _status;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(WidthMm))] private int _widthMmx10;
    [ObservableProperty] private int _lengthMmx10;

    public double WidthMm => WidthMmx10 / 10.0;
}
