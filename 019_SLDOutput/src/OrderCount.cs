/*
 * Keeps an order counter per name in a concurrent map; increments and decrements go through
 * AddOrUpdate.
 */
using System.Collections.Concurrent;

namespace SLDOutput;

public static class OrderCount
{
    private static readonly ConcurrentDictionary<string, int> PrinterOrderCount = new();

    public static int GetCount(string name)
    {
        // A name that is not in the map reads as 0.
        PrinterOrderCount.TryGetValue(name, out var count);
        return count;
    }

    public static void IncrementCount(string name)
    {
        PrinterOrderCount.AddOrUpdate(name, 1, (k, v) => v + 1);
    }

    public static void DecrementCount(string name)
    {
        // A name that was never counted stays at 0.
        PrinterOrderCount.AddOrUpdate(name, 0, (k, v) => v - 1);
    }
}
