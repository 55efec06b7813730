using System.Windows;
using BeltaLix.Data;
using D700D800Wrapper.Common;

namespace SLDOutput.Event;

/// <summary>
/// The operator's window for one printer event. SldEventManager opens it on its own thread and,
/// when it closes, resets the event with the button that was clicked.
/// </summary>
public partial class ErrorWindow : Window
{
    public ErrorWindow(Guid id, EventArg eventArg)
    {
        Id = id;
        PrinterName = eventArg.PrinterName;
        ErrorCode = eventArg.Eventinfo.EventCode;
        ModelEnum = eventArg.PrinterModel;
        InitializeComponent();
        DataContext = new ErrorViewData { NotifyEvent = eventArg, ModelEnum = eventArg.PrinterModel };
    }

    public Guid Id { get; }

    public string PrinterName { get; }

    public int ErrorCode { get; }

    public PrinterModelEnum ModelEnum { get; }

    /// <summary>
    /// Below zero until a button is clicked; a window closed without a button resets nothing.
    /// </summary>
    public PSMSDKCommonDefines.PSM_REPLY_BUTTON ButtonClicked { get; private set; } = (PSMSDKCommonDefines.PSM_REPLY_BUTTON)(-1);

    /// <summary>
    /// Closes the window from any thread.
    /// </summary>
    public void CallClose() => Dispatcher.BeginInvoke(Close);

    private void Button1_Click(object sender, RoutedEventArgs e) => CloseWith(PSMSDKCommonDefines.PSM_REPLY_BUTTON.PSM_REPLY_BUTTON_1);

    private void Button2_Click(object sender, RoutedEventArgs e) => CloseWith(PSMSDKCommonDefines.PSM_REPLY_BUTTON.PSM_REPLY_BUTTON_2);

    private void CloseWith(PSMSDKCommonDefines.PSM_REPLY_BUTTON button)
    {
        ButtonClicked = button;
        Close();
    }
}
