/*
 * Keeps status messages in one static observable list, each stamped with the time it was added and
 * a display title mapped from its MessageTitle. Adding skips a message whose title and text are
 * already present, and drops the oldest entries first once the list is full. Each add or clear
 * then raises MessageAddedEvent, even when a clear removed nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MessageAdded = SLDStatus.MessageAdded;

namespace SLDController;

public class MessageDef
{
    public DateTime DateTimeMessage { get; set; }
    public string Title { get; set; }
    public string Message { get; set; }

    public string ToString => $"{DateTimeMessage}: {Title}: {Message}";
}

public class MessageMonitor
{
    public enum MessageTitle
    {
        Error,
        Mivolix,
        Server,
        SqlServer,
        Data,
    }

    private const int MaxMessages = 100;

    public static ObservableCollection<MessageDef> Messages { get; set; } = new();

    public static event MessageAdded MessageAddedEvent;

    public static void AddMessage(MessageTitle title, string message)
    {
        var titleString = GetTitle(title);
        {
            // Duplicates are matched on title and text only, so a repeat is dropped however much
            // time has passed since the first one.
            if (Messages.Any(p => p.Message == message && p.Title == titleString))
            {
                return;
            }

            // Trimming runs before the add, so the list settles at 101: with 101 entries, the one
            // at index 0 is removed and the new one is appended.
            if (Messages.Count > MaxMessages)
            {
                var diff = Messages.Count - MaxMessages;
                for (var i = 0; i < diff; i++)
                {
                    Messages.RemoveAt(0);
                }
            }
            Messages.Add(new MessageDef { DateTimeMessage = DateTime.Now, Title = titleString, Message = message});
            MessageAddedEvent?.Invoke();
        }
    }

    public static void ClearMessage(MessageTitle title)
    {
        var titleString = GetTitle(title);
        // ToList takes a snapshot first, because removing items while enumerating the collection
        // directly would throw.
        foreach (var messageDef in Messages.Where(p => p.Title == titleString).ToList())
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

    private static string GetTitle(MessageTitle title)
    {
        switch (title)
        {
            case MessageTitle.Mivolix:
                return "Mivolix interface";
            case MessageTitle.Server:
                return "Imageflow server";
            case MessageTitle.SqlServer:
                return "Imageflow SqlServer";
            case MessageTitle.Data:
                return "Data";
        }
        // MessageTitle.Error, and any value not listed above, falls through to "Error".
        return "Error";
    }
}
