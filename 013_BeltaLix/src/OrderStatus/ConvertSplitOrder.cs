/*
 * Builds an SldOrder from a WaitingOrder. The waiting order's own print quality and index print,
 * when set, replace the defaults the caller passed in.
 */
using BeltaLix.Order;
using BeltaLix.Enums;

namespace BeltaLix.OrderStatus;

public static class ConvertSplitOrder
{
    public static SldOrder Convert2SldOrder(WaitingOrder waitingOrder, IndexIdPrint indexIdPrint,
        SLDPrintQuality printQuality, bool colorManage)
    {
        if (waitingOrder.PrintQuality != null)
        {
            printQuality = waitingOrder.PrintQuality.Value;
        }

        if (waitingOrder.IndexPrint != null)
        {
            indexIdPrint = waitingOrder.IndexPrint.Value;
        }


        // Sorted is stored as a number on the waiting order, and only 1 becomes true. The waiting
        // order's token source is handed to the SldOrder, so cancelling through either one cancels
        // the same order.
        var sldOrder =
            new SldOrder(waitingOrder.WaitingOrderId,waitingOrder.SenderType, waitingOrder.WorkingFolder, waitingOrder.OrderNumber, waitingOrder.WidthMm,
                waitingOrder.Border, printQuality, waitingOrder.TimeQueued, indexIdPrint, colorManage,waitingOrder.Prints,waitingOrder.FitSetting)
                {Sorted = waitingOrder.Sorted == 1, CancellationTokenSource = waitingOrder.TokenSource};

        return sldOrder;
    }
}
