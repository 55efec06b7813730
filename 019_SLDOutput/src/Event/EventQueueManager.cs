using System.Collections.Concurrent;

namespace SLDOutput.Event;

/// <summary>
/// The queue of printer events waiting for SldEventManager, shared by every SDK callback thread.
/// </summary>
public static class EventQueueManager
{
    private static readonly ConcurrentQueue<EventArg> Events = new();

    public static void Add2Queue(EventArg eventArg) => Events.Enqueue(eventArg);

    /// <summary>
    /// Returns null when the queue is empty.
    /// </summary>
    public static EventArg? Dequeue() => Events.TryDequeue(out EventArg? eventArg) ? eventArg : null;

    public static bool IsEmpty() => Events.IsEmpty;
}
