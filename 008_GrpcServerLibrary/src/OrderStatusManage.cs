/*
 * Holds a process-wide table of order states keyed by order id, shared by progress writers and
 * polling readers. AddOrderStatus creates an entry, UpdateOrderStatus writes progress onto its
 * GOrderStatus and sets IsUpdated only when something changed, and GetOrderStatus hands that
 * change out once and clears the flag. Progress for an id without an entry is dropped, so the
 * entry must exist first.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GrpcServerLibrary;
using ProtoLibrary.ImageflowServices;
using BeltaLix.Enums;

namespace GrpcServerLibrary;

public static class OrderStatusManage
{
    /// <summary>
    /// Static and shared by every caller in the process; ConcurrentDictionary makes single add,
    /// remove and lookup calls thread-safe, but the status objects it holds are changed in place
    /// without locking.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SldOrderService.OrderStatus> OrderStatusDict =
        new ConcurrentDictionary<string, SldOrderService.OrderStatus>();
    internal static void AddOrderStatus(string key, SldOrderService.OrderStatus status)
    {
        OrderStatusDict.AddOrUpdate(key, status, (k, v) => status);
    }

    internal static void AddOrderStatus(string key)
    {
        var gOrderStatus = new GOrderStatus
        {
            IsUpdated = false
        };
        SldOrderService.OrderStatus status = new SldOrderService.OrderStatus(gOrderStatus)
        {
            IsPrinted = false
        };
        // Replacing an existing entry here discards its recorded progress and resets both flags to
        // false.
        OrderStatusDict.AddOrUpdate(key, status, (k, v) => status);
    }
    
    internal static void RemoveOrderStatus(string key)
    {
        OrderStatusDict.TryRemove(key, out _);
    }

    internal static KeyValuePair<string, SldOrderService.OrderStatus>? GetOrder(string id)
    {
        if (!OrderStatusDict.ContainsKey(id))
        {
            return null;
        }
        var order = OrderStatusDict
            .Where(e => e.Key == id)
            .Select(e => e)
            .FirstOrDefault();
        return order;
    }

    internal static (string, SldOrderService.OrderStatus)? GetOrder1(string id)
    {
        if (!OrderStatusDict.ContainsKey(id))
        {
            return null;
        }
        var order = OrderStatusDict
            .Where(e => e.Key == id)
            .Select(e => e)
            .FirstOrDefault();
        return (order.Key,order.Value);
    }
    
    internal static GOrderStatus? GetGOrderStatus(string key)
    {
        if (!OrderStatusDict.TryGetValue(key, out var status))
        {
            return null;
        }

        return status.GOrderStatus;
    }
    
    //修改打印状态
    public static void UpdateOrderStatus(string orderId, int count, int total, string message, SuccessStatus finishCode)
    {
        // Only OrderFinish marks the order finished; every other code, including the end codes
        // mapped in GetGPrintingStatus, leaves Isfinished false.
        bool isFinished = finishCode == SuccessStatus.OrderFinish;
        var orderFirstOrDefault = GetGOrderStatus(orderId);
        if (orderFirstOrDefault == null)
        {
            return;
        }
        // Skips the writes when nothing visible changed, so IsUpdated stays as it was and a poller
        // is not handed a repeat; Total alone is not compared, so a new total with the same count,
        // status, message and finished flag is not stored.
        if (!CheckUpdate(orderFirstOrDefault, count, message, isFinished, finishCode))
        {
            return;
        }
        orderFirstOrDefault.Printed = count;
        orderFirstOrDefault.Total = total;
        orderFirstOrDefault.Progress = message;
        orderFirstOrDefault.Isfinished = isFinished;
        orderFirstOrDefault.PrintingStatus = GetGPrintingStatus(finishCode);
        orderFirstOrDefault.OrderId = orderId;
        // Flags the change for GetOrderStatus, which clears it when it reads.
        orderFirstOrDefault.IsUpdated = true;
    }

    private static bool CheckUpdate(GOrderStatus orderFirstOrDefault, int count, string message, bool isFinished,
        SuccessStatus finishCode)
    {
        var printingStatus = GetGPrintingStatus(finishCode);
        // Example: stored Printed 3, status Printing, same message and finished flag, and a call
        // with count 3 and NodePrinting falls through every check and returns false.
        if (orderFirstOrDefault.Printed != count)
        {
            return true;
        }        
        if (orderFirstOrDefault.PrintingStatus != printingStatus)
        {
            return true;
        }        
        if (orderFirstOrDefault.Progress != message)
        {
            return true;
        }        
        if (orderFirstOrDefault.Isfinished != isFinished)
        {
            return true;
        }
        return false;
    }

    private static GPrintingStatus GetGPrintingStatus(SuccessStatus finishCode)
    {
        // Codes not listed here map to Reprinting, the same as ReprintMaking. The end codes take
        // SldOrderService's mapping, which yields the end states of the order streams.
        return finishCode switch
        {
            SuccessStatus.None => GPrintingStatus.NotStart,
            SuccessStatus.Completed or SuccessStatus.FinishedPartly or SuccessStatus.Error => SldOrderService.GetGPrintingStatus(finishCode),
            SuccessStatus.NodeCutting => GPrintingStatus.Cutting,
            SuccessStatus.CameraBusy => GPrintingStatus.CameraBusy,
            SuccessStatus.NodePrinting => GPrintingStatus.Printing,
            SuccessStatus.ReprintMaking => GPrintingStatus.Reprinting,
            SuccessStatus.NodeEncoding => GPrintingStatus.Encoding,
            SuccessStatus.CameraReady => GPrintingStatus.Ready,
            _ => GPrintingStatus.Reprinting
        };
    }

    public static GOrderStatus? GetOrderStatus(string remoteOrderId)
    {
        var status = GetGOrderStatus(remoteOrderId);
        if (status == null)
        {
            return null;
        }
        if (!status.IsUpdated)
        {
            return null;
        }
        // Clearing before returning makes each change readable once; later calls return null until
        // UpdateOrderStatus records another change.
        status.IsUpdated = false;

        return new GOrderStatus
        {
            OrderId = remoteOrderId,
            Progress = $"{status.Progress} {status.Printed}/{status.Total}",
            Printed = status.Printed,
            Isfinished = status.Isfinished,
            Total = status.Total,
            PrintingStatus = status.PrintingStatus
        };
    }

    internal static bool GetIsReady(string key)
    {
        if (!OrderStatusDict.TryGetValue(key, out var status))
        {
            // An id with no entry counts as ready.
            return true;
        }
        // Relies on the enum order: PrintFinish and every value declared after it count as ready.
        return status.GOrderStatus.PrintingStatus >= GPrintingStatus.PrintFinish;
    }

    internal static void SetIsPrinted(string key, bool printed)
    {
        if (OrderStatusDict.TryGetValue(key, out var status))
        {
            status.IsPrinted = printed;
        }
    }

    internal static bool SetIsUpdated(string key, bool update)
    {
        if (OrderStatusDict.TryGetValue(key, out var status))
        {
            status.GOrderStatus.IsUpdated = update;
            // The return value tells the caller whether the id had an entry.
            return true;
        }
        else
        {
            return false;
        }
    }

    internal static bool GetIsUpdated(string key)
    {
        if (OrderStatusDict.TryGetValue(key, out var status))
        {
           return status.GOrderStatus.IsUpdated;
        }
        return false;
    }
}
