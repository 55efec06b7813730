using CommunityToolkit.Mvvm.ComponentModel;

namespace SLDConnector.ViewData;

/// <summary>
/// One order printing on a printer, shown in that printer's panel.
/// </summary>
public partial class PrintingOrderStatus : ObservableObject
{
    public PrintingOrderStatus(Guid splitOrderId, string orderNumber)
    {
        SplitOrderId = splitOrderId;
        OrderNumber = orderNumber;
    }

    public Guid SplitOrderId { get; }
    public string OrderNumber { get; }

    [ObservableProperty] private DateTime _lastDateTime;
    [ObservableProperty] private string _message = string.Empty;
    [ObservableProperty] private int _printed;
    [ObservableProperty] private int _total;
}
