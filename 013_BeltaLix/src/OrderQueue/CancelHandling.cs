using BeltaLix.Enums;
using BeltaLix.OrderStatus;

namespace BeltaLix.OrderQueue;

public static class CancelHandling
{
    /// <summary>
    /// Cancels every order of one order folder: waiting orders are marked Cancelling and their token
    /// cancelled, printing orders get their token cancelled.
    /// </summary>
    public static void Cancel(string path)
    {
        foreach (var waitingOrder in QueueHandling.QueuedOrders.Values.Where(p => p.WorkingFolder == path))
        {
            waitingOrder.SuccessStatus = SuccessStatus.Cancelling;
            waitingOrder.TokenSource.Cancel();
        }

        foreach (var sldOrder in PrintingOrdersManage.GetPrintingOrdersByPath(path))
        {
            sldOrder.CancellationTokenSource.Cancel();
        }
    }
}
