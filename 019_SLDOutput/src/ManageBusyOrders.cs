/*
 * Tracks busy split orders per printer code in a concurrent map of Guid lists and raises
 * PrintItemEvent on each add or remove. AddBusyOrder appends an id to its printer's list.
 * RemoveBusyOrder takes the id out of whichever list holds it, then drops the printer's entry once
 * that list is empty. The count methods read the lists.
 */
using System.Collections.Concurrent;

namespace SLDOutput;

public static class ManageBusyOrders
{
    private static readonly ConcurrentDictionary<string, List<Guid>> BusyOrders = new();

    /// <summary>
    /// The event argument is the number of printer codes that have an entry, not the number of
    /// orders.
    /// </summary>
    public static event EventHandler<int>? PrintItemEvent;

    /// <summary>
    /// Adds a busy order to the nook. If a busy order already exists for the printer item, the duplicate will be dropped.
    /// </summary>
    /// <param name="ralrenoCode"></param>
    /// <param name="splitOrderId"></param>
    public static void AddBusyOrder(string ralrenoCode, Guid splitOrderId)
    {
        var printerItems = BusyOrders.SingleOrDefault(p => p.Key == ralrenoCode).Value;
        if (printerItems == null)
        {
            printerItems = [];
        }

        // SingleOrDefault gives Guid.Empty when the id is absent, so an id already in the list is
        // not added a second time.
        if (printerItems.SingleOrDefault(p => p == splitOrderId) == Guid.Empty)
        {
            printerItems.Add(splitOrderId);
        }

        // Stores the same list object whether the key is new or already present.
        BusyOrders.AddOrUpdate(ralrenoCode, printerItems, ((k, v) => printerItems));
        OnPrintItemEvent(BusyOrders.Count);
    }

    public static int GetBusyCount(string ralrenoCode)
    {
        var count = BusyOrders.TryGetValue(ralrenoCode, out var printerItems) ? printerItems.Count : 0;
        return count;
    }


    public static void RemoveBusyOrder(string key, Guid sldOrderId)
    {
        // The id is removed from the first list that holds it, which need not be the list under
        // key. The entry for key is removed only if its list is then empty.
        var inUse = BusyOrders.Values
            .FirstOrDefault(p =>
                p.Contains(sldOrderId));

        if (inUse == null) return;

        RemoveOrderItem(sldOrderId);
        RemoveOrderItem(key);

        OnPrintItemEvent(BusyOrders.Count);
    }

    private static bool RemoveOrderItem(Guid sldOrderId)
    {
        foreach (var item in BusyOrders)
        {
            foreach (var id in item.Value.Where(item => item == sldOrderId))
            {
                // Returning right after Remove stops the enumeration of a list that has just
                // changed, which would otherwise throw.
                item.Value.Remove(id);
                return true;
            }
        }

        return false;
    }

    private static bool RemoveOrderItem(string key)
    {
        var keyValuePair = BusyOrders.FirstOrDefault(p => p.Key == key);
        // An unknown key gives a default pair with no list: there is nothing to remove.
        if (keyValuePair.Value is null || keyValuePair.Value.Any())
        {
            return false;
        }

        return BusyOrders.TryRemove(key, out _);
    }

    public static int GetBusyOrderPrintItemCount()
    {
        var count = BusyOrders.Sum(p => p.Value.Count());

        return count;
    }

    static void OnPrintItemEvent(int e)
    {
        PrintItemEvent?.Invoke(null, e);
    }
}
