using BeltaLix.Message;
using System.Windows.Threading;

namespace SLDController.ViewData;

/// <summary>
/// Puts printer alerts into the main window's message log (SLDStatus.MessageMonitor.Messages).
/// </summary>
public static class Monitor
{
    /// <summary>
    /// The log adds its entries through its dispatcher; the given one is used until the window has
    /// set it.
    /// </summary>
    public static void AddMessage(MessageItem messageItem, Dispatcher dispatcher)
    {
        SLDStatus.MessageMonitor.MainDispatcher ??= dispatcher;

        string order = string.IsNullOrEmpty(messageItem.Order) ? string.Empty : $" ({messageItem.Order})";
        SLDStatus.MessageMonitor.AddMessage(SLDStatus.MessageMonitor.MessageTitle.Mivolix,
            $"{messageItem.PrinterName}{order}: {messageItem.Message}");
    }
}
