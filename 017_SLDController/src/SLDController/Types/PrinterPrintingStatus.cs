using System.Collections.ObjectModel;
using System.ComponentModel;
using BeltaLix.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using SLDStatus;
using SLDStatus.BarChart;

namespace SLDController.Types;

/// <summary>
/// One row of the printer panel: the opened printer, its status message, the orders it is printing
/// and, from BarViewData, its ink, tank and paper bars.
/// </summary>
public partial class PrinterPrintingStatus : BarViewData
{
    public nint PrinterHandle { get; set; }

    public PrinterModelEnum PrinterModelEnum { get; set; }

    [ObservableProperty] private string _message = string.Empty;

    public ObservableCollection<PrintingOrderStatus> PrintingOrderStatuses { get; } = new();

    /// <summary>
    /// Once the row has its printer it registers with the status poller, which then fills its bars
    /// every poll. The poller keys rows by printer name, so a row built on a rescan replaces the
    /// earlier one.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(printerStatusSelection) && printerStatusSelection != null)
            GetCurrentStatus.GetCurrentStatusInstance.StartViewData(this);
    }
}
