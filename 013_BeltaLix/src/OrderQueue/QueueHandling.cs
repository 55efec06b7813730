using System.Collections.Concurrent;
using BeltaLix.Order;

namespace BeltaLix.OrderQueue;

/// <summary>
/// The queue of waiting (split) orders. Every order source adds to it, cancel looks orders up in it
/// and the print engine takes the next order from it. A taken order stays listed (Queued false)
/// until the engine removes it, so cancel and the status of the order still find it.
/// </summary>
public static class QueueHandling
{
    private static readonly object QueueLock = new();
    private static readonly List<Guid> Arrival = new();

    public static ConcurrentDictionary<Guid, WaitingOrder> QueuedOrders { get; } = new();

    public static void AddPrints2Queue(IList<WaitingOrder> waitingOrders)
    {
        lock (QueueLock)
        {
            foreach (var waitingOrder in waitingOrders)
            {
                if (!QueuedOrders.TryAdd(waitingOrder.WaitingOrderId, waitingOrder)) continue;
                waitingOrder.Queued = true;
                Arrival.Add(waitingOrder.WaitingOrderId);
            }
        }
    }

    public static WaitingOrder? GetQueuedOrder(Guid id)
    {
        return QueuedOrders.TryGetValue(id, out var waitingOrder) ? waitingOrder : null;
    }

    /// <summary>
    /// Takes the oldest order still waiting, in the order they were added. Waiting orders that were
    /// cancelled are dropped from the queue on the way.
    /// </summary>
    public static WaitingOrder? GetNextOrder()
    {
        lock (QueueLock)
        {
            foreach (var id in Arrival.ToList())
            {
                if (!QueuedOrders.TryGetValue(id, out var waitingOrder))
                {
                    Arrival.Remove(id);
                    continue;
                }

                if (!waitingOrder.Queued) continue;
                if (waitingOrder.TokenSource.IsCancellationRequested)
                {
                    RemoveQueuedOrder(id);
                    continue;
                }

                waitingOrder.Queued = false;
                return waitingOrder;
            }

            return null;
        }
    }

    public static bool RemoveQueuedOrder(Guid id)
    {
        lock (QueueLock)
        {
            Arrival.Remove(id);
            return QueuedOrders.TryRemove(id, out _);
        }
    }
}
