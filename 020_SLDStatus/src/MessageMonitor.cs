/*
 * Keeps one shared, capped log of titled messages and notifies listeners after each change.
 * AddMessage turns the title enum into display text and builds the entry. It then adds the entry
 * directly under a lock, or through the dispatcher once one is set, and raises MessageAddedEvent.
 * Clearing by title or in full raises the same event.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace SLDStatus;

public delegate void MessageAdded();

public class MessageMonitor
{
    /// <summary>
    /// The collection is static, so every caller shares one log.
    /// </summary>
    public static ObservableCollection<MessageDef> Messages { get; set; } = [];

    /// <summary>
    /// Set by the program at start. Kept as object so that the log also works, without loading
    /// WPF, when no dispatcher is set.
    /// </summary>
    private static object? _mainDispatcher;

    public static Dispatcher? MainDispatcher
    {
        get => (Dispatcher?)_mainDispatcher;
        set => _mainDispatcher = value;
    }
    /// <summary>
    /// The cap is checked before each add, so the count can end one over. At 201 entries, one is
    /// removed, and the add brings it back to 201.
    /// </summary>
    private const int MaxMessages = 200;

    public static event MessageAdded? MessageAddedEvent;

    public enum MessageTitle
    {
        Error,
        Mivolix,
        Server,
        SqlServer,
        Data
    }

    public static void AddMessage(MessageTitle title, string message)
    {
        string titleString = GetTitle(title);
        var msg = new MessageDef(titleString, message);
        if (_mainDispatcher == null)
        {
            // Without a dispatcher (no UI) the entry is added at once.
            lock (Messages)
            {
                TrimMessages();
                Messages.Add(msg);
            }
        }
        else
        {
            AddThroughDispatcher(msg);
        }

        // On the dispatcher path the add is only queued, so handlers may run before the new entry
        // is in the collection.
        MessageAddedEvent?.Invoke();
    }

    private static void TrimMessages()
    {
        if (Messages.Count > MaxMessages)
        {
            var toRemove = Messages.Count - MaxMessages;
            for (var i = 0; i < toRemove; i++)
            {
                // Removing at index 0 drops the oldest entries first.
                Messages.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// A separate method, so that WPF is loaded only when a dispatcher is set.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void AddThroughDispatcher(MessageDef msg)
    {
        if (Messages.Count > MaxMessages)
        {
            MainDispatcher?.Invoke(TrimMessages);
        }

        // The add is queued on the thread pool, so the caller does not wait for the dispatcher to
        // run it.
        Task.Run(() =>
        {
            MainDispatcher?.Invoke(() => { Messages.Add(msg); });
        });
    }

    public static void ClearMessage(MessageTitle title)
    {
        var titleString = GetTitle(title);
        // The matches are copied with ToList first, because removing items while enumerating the
        // collection would throw.
        var toRemove = Messages.Where(p => p.Title == titleString).ToList();
        foreach (var messageDef in toRemove)
        {
            Messages.Remove(messageDef);
        }

        MessageAddedEvent?.Invoke();
    }

    public static void ClearMessages()
    {
        Messages.Clear();
        MessageAddedEvent?.Invoke();
    }

    public static void ShowMessage(string title, string message)
    {
        // The dialog is shown on a pool thread, so the caller is not blocked until it is closed.
        Task.Run(() =>
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
        });
    }

    private static string GetTitle(MessageTitle title)
    {
        return title switch
        {
            MessageTitle.Mivolix => "Mivolix interface",
            MessageTitle.Server => "Imageflow server",
            MessageTitle.SqlServer => "Imageflow SqlServer",
            MessageTitle.Data => "Data",
            _ => "Error",
        };
    }
}
