/*
 * Holds one split order for printing. The constructor fixes what the order is: its id, source,
 * folder, width, quality, fit and prints. The settable properties are filled in later, as the
 * order is matched to a printer, media and driver DEVMODE block and as its job runs.
 * CancelHandling finds printing orders by their path and cancels their CancellationTokenSource.
 */
using BeltaLix.DevModeManage;
using BeltaLix.Enums;
using BeltaLix.PrinterMedia;

namespace BeltaLix.Order;

/// <summary>
/// A split order as the print engine prints it, converted from a WaitingOrder by ConvertSplitOrder.
/// </summary>
public class SldOrder
{
    public SldOrder(Guid id, SenderType senderType, string path, string orderNumber, int widthMm, bool border,
        SLDPrintQuality quality, DateTime timeReceived, IndexIdPrint indexIdPrint, bool colorManage,
        List<SldPrint> sldPrints, FitSetting fitSetting)
    {
        Id = id;
        SenderType = senderType;
        Path = path;
        OrderNumber = orderNumber;
        WidthMm = widthMm;
        Border = border;
        Quality = quality;
        TimeReceived = timeReceived;
        IndexIdPrint = indexIdPrint;
        ColorManage = colorManage;
        SldPrints = sldPrints;
        FitSetting = fitSetting;
    }

    public Guid Id { get; }
    public SenderType SenderType { get; }
    public string Path { get; }
    public string OrderNumber { get; }
    public int WidthMm { get; }
    /// <summary>
    /// Worked out from WidthMm on every read and never stored, so it always follows the millimetre
    /// width.
    /// </summary>
    public double WidthIn => ConvertWidth.GetIn(WidthMm);
    public bool Border { get; }
    public SLDPrintQuality Quality { get; }
    public DateTime TimeReceived { get; }
    public IndexIdPrint IndexIdPrint { get; }
    public bool ColorManage { get; }
    public List<SldPrint> SldPrints { get; }
    public FitSetting FitSetting { get; }
    public bool Sorted { get; set; }
    public string? CustomerName { get; set; }
    public int MediaNo { get; set; }
    public PrinterDetail PrinterDetail { get; set; }
    public uint JobId { get; set; }
    public string? Event { get; set; }
    public SuccessStatus SuccessStatus { get; set; }
    public DevModeSetting? DevModeSetting { get; set; }
    /// <summary>
    /// Each order gets its own token source when it is created, so cancelling the printing orders
    /// of one folder leaves other orders running; init lets the creator pass a different source
    /// instead.
    /// </summary>
    public CancellationTokenSource CancellationTokenSource { get; init; } = new();
}
