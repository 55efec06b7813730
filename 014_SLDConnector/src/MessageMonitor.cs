/*
 * Keeps one shared, static list of timestamped status messages that any caller can add to or
 * clear, with each message labelled by a fixed title for its source. Exact duplicates are skipped,
 * and changes raise MessageAddedEvent so listeners can refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SLDStatus;

namespace SLDConnector;

public class MessageDef
{
    /// <summary>
    ///     Gets or sets the date and time of the message.
    /// </summary>
    public DateTime DateTimeMessage { get; set; }

    /// <summary>
    ///     Gets or sets the title.
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    ///     Gets or sets the message.
    /// </summary>
    /// <value>
    ///     The message.
    /// </value>
    public string Message { get; set; }

    public override string ToString() => $"{DateTimeMessage}: {Title}: {Message}";
}

public class MessageMonitor
{
    private const int MaxMessages = 100;

    public static ObservableCollection<MessageDef> Messages { get; set; } = [];

    public static event MessageAdded MessageAddedEvent;

    public static void AddMessage(MessageTitle title, string message)
    {
        var titleString = GetTitle(title);
        // Only the title and text are compared, so a repeated message with a new time is dropped
        // and raises no event.
        if (!Messages.Any(p => p.Message == message && p.Title == titleString))
        {
            // The list is trimmed before the add, and only when it holds more than MaxMessages, so
            // it can reach 101 entries. At 101 entries, the oldest one is removed and the add
            // brings it back to 101.
            if (Messages.Count > MaxMessages)
            {
                var removeT = Messages.Count - MaxMessages;
                for (var x = 0; x < removeT; x++)
                {
                    Messages.RemoveAt(0);
                }
            }

            Messages.Add(new MessageDef
            {
                DateTimeMessage = DateTime.Now, Title = titleString, Message = message
            });
            MessageAddedEvent?.Invoke();
        }
    }

    public static void ClearMessage(MessageTitle title)
    {
        var titleString = GetTitle(title);
        // ToList copies the matches first, so removing items does not change the collection while
        // it is being enumerated.
        foreach (var r in Messages.Where(p => p.Title == titleString).ToList())
        {
            Messages.Remove(r);
        }

        MessageAddedEvent?.Invoke();
    }

    public static void ClearMessages()
    {
        Messages.Clear();
        MessageAddedEvent?.Invoke();
    }

    private static string GetTitle(MessageTitle title)
    {
        // Error and any unlisted value map to "Error".
        return title switch
        {
            MessageTitle.Mivolix => "Mivolix interface",
            MessageTitle.Server => "Imageflow server",
            MessageTitle.SqlServer => "Imageflow SqlServer",
            MessageTitle.Data => "Data",
            _ => "Error"
        };
    }

    public enum MessageTitle
    {
        Error,
        Mivolix,
        Server,
        SqlServer,
        Data
    }
}
