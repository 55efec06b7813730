/*
 * Holds one print order waiting in a queue: who sent it, its prints, finishing options, folders
 * and target printer, plus state filled in later such as width, success status, machine spec, fit
 * setting and whether it is queued. Derived values are computed on each read rather than stored.
 * The print count and height come from the prints list, and the widths are converted from the
 * single width value. Each instance creates and keeps its own cancellation token source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BeltaLix.Enums;
using BeltaLix.PrinterMedia;

#nullable enable

namespace BeltaLix.Order;

public record WaitingOrder
{
    public WaitingOrder(SenderType SenderType,
        string Sender,
        Guid WaitingOrderId,
        string OrderNumber,
        List<SldPrint> Prints,
        bool Border,
        bool? Flexible,
        SurfaceTypeEnum Surface,
        string OriginalFolder,
        string WorkingFolder,
        DateTime TimeQueued,
        string PrinterName)
    {
        this.SenderType = SenderType;
        this.Sender = Sender;
        this.WaitingOrderId = WaitingOrderId;
        this.OrderNumber = OrderNumber;
        this.Prints = Prints;
        this.Border = Border;
        this.Flexible = Flexible;
        this.Surface = Surface;
        this.OriginalFolder = OriginalFolder;
        this.WorkingFolder = WorkingFolder;
        this.TimeQueued = TimeQueued;
        this.PrinterName = PrinterName;
        Sorted = 1;
        // Each order gets its own token source when it is built, so cancelling one order's work
        // leaves other orders' tokens untouched; the property has no setter, so the source cannot
        // be replaced afterwards.
        TokenSource = new CancellationTokenSource();
    }

    public SenderType SenderType { get; init; }
    public string Sender { get; init; }
    public Guid WaitingOrderId { get; init; }
    public string OrderNumber { get; init; }
    public List<SldPrint> Prints { get; init; }
    public bool Border { get; init; }
    public bool? Flexible { get; init; }
    public SurfaceTypeEnum Surface { get; init; }
    public string OriginalFolder { get; init; }
    public string WorkingFolder { get; init; }
    public DateTime TimeQueued { get; init; }
    public string PrinterName { get; init; }
    public double WidthInOrMm { get; set; }
    public SuccessStatus SuccessStatus { get; set; }
    public MachineSpec? MachineSpec { get; set; }
    public IndexIdPrint? IndexPrint { get; init; }
    public string? LogoFile { get; init; }
    public SLDPrintQuality? PrintQuality { get; init; }
    public int Sorted { get; set; }
    /// <summary>
    /// Sums Quantity across all prints, so prints with quantities 3 and 2 give 5, and an empty list
    /// gives 0.
    /// </summary>
    public int PrintCount => Prints.Sum(p => p.Quantity);
    /// <summary>
    /// A value stored in the backing field wins; otherwise the width is converted through
    /// ConvertWidth on every read.
    /// </summary>
    public double WidthIn => _widthIn ?? ConvertWidth.GetIn(WidthInOrMm);
    public int WidthMm => _widthMm ?? ConvertWidth.GetMm(WidthInOrMm);

    public double? HeightIn
    {
        get
        {
            // A height assigned through the setter overrides the value derived from the prints.
            if (_heightIn is not null) return _heightIn;
            var heights = Prints.Select(p => p.LengthIn).Distinct();
            // A height is reported only when every print has the same length: lengths 6, 6, 6 give
            // 6, lengths 6 and 8 give null, and an empty list also gives null.
            return heights.Count() == 1 ? heights.First() : null;
        }
        set => _heightIn = value;
    }

    public Guid LookupId { get; set; }
    public FitSetting FitSetting { get; set; }
    public bool Queued { get; set; }
    public CancellationTokenSource TokenSource { get; }

    /// <summary>
    /// Returns the twelve constructor values in constructor order; the properties set later are
    /// left out.
    /// </summary>
    public void Deconstruct(out SenderType SenderType,
        out string Sender,
        out Guid WaitingOrderId,
        out string OrderNumber,
        out List<SldPrint> Prints,
        out bool Border,
        out bool? Flexible,
        out SurfaceTypeEnum Surface,
        out string OriginalFolder,
        out string WorkingFolder,
        out DateTime TimeQueued,
        out string PrinterName)
    {
        SenderType = this.SenderType;
        Sender = this.Sender;
        WaitingOrderId = this.WaitingOrderId;
        OrderNumber = this.OrderNumber;
        Prints = this.Prints;
        Border = this.Border;
        Flexible = this.Flexible;
        Surface = this.Surface;
        OriginalFolder = this.OriginalFolder;
        WorkingFolder = this.WorkingFolder;
        TimeQueued = this.TimeQueued;
        PrinterName = this.PrinterName;
    }

    /// <summary>
    /// Stays null until the HeightIn setter is used, and while it is null the height is derived
    /// from the prints.
    /// </summary>
    private double? _heightIn;

    private double? _widthIn;

    private int? _widthMm;
}
