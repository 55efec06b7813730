using System.Collections.ObjectModel;
using BeltaLix.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using GarveVex;
using SLDStatus;
using SLDStatus.BarChart;

namespace SLDConnector.ViewData;

/// <summary>
/// One opened printer in the printer panel: its status text, the orders printing on it and its
/// status bars. Setting printerStatusSelection registers the bars with the status poller.
/// </summary>
public partial class PrinterPrintingStatus : ObservableObject
{
    private PrinterStatusSelection _printerStatusSelection = null!;

    public nint PrinterHandle { get; set; }
    public PrinterModelEnum PrinterModelEnum { get; set; }

    [ObservableProperty] private string _message = string.Empty;
    [ObservableProperty] private bool _isMetric;

    public ObservableCollection<PrintingOrderStatus> PrintingOrderStatuses { get; } = new();

    public BarViewData BarViewData { get; } = new();

    public PrinterStatusSelection printerStatusSelection
    {
        get => _printerStatusSelection;
        set
        {
            _printerStatusSelection = value;
            BarViewData.printerStatusSelection = value;
            GetCurrentStatus.GetCurrentStatusInstance.StartViewData(BarViewData);
        }
    }
}
