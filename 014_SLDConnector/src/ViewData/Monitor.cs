using System.Collections.ObjectModel;
using System.Windows.Threading;
using BeltaLix.Message;

namespace SLDConnector.ViewData;

/// <summary>
/// The printer and order messages shown in the main window, newest last.
/// </summary>
public static class Monitor
{
    private const int MaxMessages = 100;

    public static ObservableCollection<MessageItem> Messages { get; } = new();

    /// <summary>
    /// The list is bound to the window, so the item is added on the dispatcher's thread.
    /// </summary>
    public static void AddMessage(MessageItem messageItem, Dispatcher dispatcher)
    {
        dispatcher.Invoke(() =>
        {
            if (Messages.Count >= MaxMessages)
                Messages.RemoveAt(0);
            Messages.Add(messageItem);
        });
    }
}
