/*
 * Keeps a process-wide registry of orders that are currently printing, keyed by order Id in one
 * concurrent dictionary that every method here shares. Orders are registered with AddPrintingOrder
 * and found by path, id, job id plus printer model, or printer name. CancelAll and NotifyEvent act
 * on each matching entry.
 */
using System.Collections.Concurrent;
using BeltaLix.Data;
using BeltaLix.Order;

namespace BeltaLix.OrderStatus;

public static class PrintingOrdersManage
{
    private static readonly ConcurrentDictionary<Guid, SldOrder> PrintingOrders = new();

    public static string GetKioskPath(nint handle, PrinterModelEnum printerModelEnum)
    {
        // The first match wins, and if several orders share a handle and model, which one comes
        // first is not defined. The method returns null when nothing matches or the sender is not
        // RalrenoKiosk.
        var sldOrder = PrintingOrders.FirstOrDefault(p => p.Value.PrinterDetail.Handle == handle && p.Value.PrinterDetail.PrinterModelEnum == printerModelEnum).Value;
        if (sldOrder == null)
            return null;
        return sldOrder.SenderType == SenderType.RalrenoKiosk ? sldOrder.Path : null;
    }

    public static KeyValuePair<Guid, SldOrder> GetPrintingOrderByPath(string path)
    {
        // When no order matches, this returns a default pair whose Value is null.
        return PrintingOrders.FirstOrDefault(o => o.Value.Path == path);
    }
    
    internal static IEnumerable<SldOrder> GetPrintingOrdersByPath(string path)
    {
        // ToList takes a snapshot, so later changes to the registry don't affect the result.
        return PrintingOrders.Where(o => o.Value.Path == path).Select(o => o.Value).ToList();
    }

    public static KeyValuePair<Guid, SldOrder> GetPrintingOrderById(Guid id)
    {
        return PrintingOrders.FirstOrDefault(o => o.Key == id);
    }

    public static bool AddPrintingOrder(SldOrder sldOrder)
    {
        return PrintingOrders.TryAdd(sldOrder.Id, sldOrder);
    }

    public static bool? RemovePrintingOrder(Guid id)
    {
        // Null means the id was never present, while false means another thread removed it between
        // this check and TryRemove.
        if (!PrintingOrders.ContainsKey(id)) return null;

        return PrintingOrders.TryRemove(id, out _);
    }

    public static SldOrder? GetSldOrder(uint jobId, PrinterModelEnum printerModelEnum)
    {
        return PrintingOrders.Where(p => p.Value.JobId == jobId && p.Value.PrinterDetail.PrinterModelEnum == printerModelEnum)
            .Select(p => p.Value).FirstOrDefault();
    }

    public static IEnumerable<SldOrder> GetPrintingOrdersByPrinter(string printerName)
    {
        // This is lazy and scans the live dictionary each time it is enumerated.
        return PrintingOrders
                    .Where(p => p.Value.PrinterDetail.PrinterName == printerName)
                    .Select(p => p.Value);
    }

    public static void CancelAll()
    {
        foreach (var pair in PrintingOrders)
        {
            pair.Value.CancellationTokenSource.Cancel();
        }
    }

    public static void NotifyEvent(string printerName, string eventString)
    {
        foreach (var sldOrder in GetPrintingOrdersByPrinter(printerName))
        {
            sldOrder.Event = eventString;
        }
    }
}
