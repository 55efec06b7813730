using System.ComponentModel;

namespace BeltaLix.Enums;

public enum CmSetting
{
    Undefined,
    Control,
    Icm,
    None
}

/// <summary>
/// Explicit values keep stored or transmitted numbers stable if members are reordered.
/// </summary>
public enum Duplexing
{
    Unknown = 0,
    OneSided = 1,
    TwoSidedShortEdge = 2,
    TwoSidedLongEdge = 3
}

public enum FitSetting
{
    FillBoth,
    FillWidth,
    FillHeight
}

/// <summary>
/// Description text is what the user sees; None means no extra print in the order.
/// </summary>
public enum IndexIdPrint
{
    [Description("None")] None,
    [Description("ID print at start of order")] FirstId,
    [Description("ID print at end of order")] LastId,
    [Description("Index print at start of order")] FirstIndex,
    [Description("Index print at end of order")] LastIndex,
}

/// <summary>
/// Declaration order fixes each ink's byte value, so reordering changes the mapping.
/// </summary>
public enum InkNumber : byte
{
    Yellow, LCyan, Cyan, LMagenta, Black, Magenta
}

public enum JobStatus
{
    Unloaded,
    /// <summary>
    /// Send back by HID_C4u_PrintJob_GetInformation if print job has been successfully loaded
    /// </summary>
    Loaded,
    /// <summary>
    /// Sent first by HID_C4u_PrintJob_GetInformation hen actual status is in JobStatusRegister (0x0B14)
    /// </summary>
    Waiting,
    Preparing,
    MissingChannels,
    Skipped,
    Printing,
    WaitingPrinting,
    Printed,
    Paused,
    Cancelling,
    Cancelled,
    Error,
    /// <summary>
    /// Media load or another error
    /// </summary>
    OrderError,
    /// <summary>
    /// After clean up, moving to deletable jobs
    /// </summary>
    Deleted
}

/// <summary>
/// Roll is zero, so it cannot be tested as a flag and is what an empty combination reads as.
/// </summary>
[Flags]
public enum MediaSource
{
    /// <summary>
    /// Paper in a core providing full bleed roll (8.25in/210mm) output
    /// </summary>
    Roll = 0,
    /// <summary>
    /// Media sheets manually inserted into a printer
    /// </summary>
    Manual = 1,
    /// <summary>
    /// Paper in a core providing various sheet sizes
    /// </summary>
    Cassette = 2
}

/// <summary>
/// Zero is kept for Unknown so a default value never claims a border mode.
/// </summary>
public enum PageBorderless
{
    Unknown = 0, Borderless = 1, None = 2
}

/// <summary>
/// Starts at 1, so a default zero matches no named quality.
/// </summary>
public enum SLDPrintQuality
{
    Speed = 1, Standard = 2, Quality = 3
}

public enum SuccessStatus
{
    NotPrinted,
    Preparing,
    IsPrinting,
    Event,
    Warning,
    Cancelling,
    Printed,
    Error,
    Cancelled
}

public enum SurfaceTypeEnum
{
    Any, Glossy, Luster, Matte
}
