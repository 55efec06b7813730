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
    TwoSidedLongEdge = 3,
    // Names used by the duplex converter (002): one-sided, long-edge, short-edge and booklet.
    Single = OneSided,
    Normal = TwoSidedLongEdge,
    TumbleBooklet = TwoSidedShortEdge,
    SpecialBooklet = 4
}

public enum FitSetting
{
    FillBoth,
    FillWidth,
    FillHeight,
    Fit = FillBoth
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
    // Other names callers use for the same choices; each carries its member's description.
    [Description("None")] NoIndexPrinting = None,
    [Description("None")] LeaveNoteDirectl = None,
    [Description("ID print at start of order")] Start = FirstId,
    [Description("ID print at start of order")] IdAtStart = FirstId,
    [Description("ID print at end of order")] End = LastId,
    [Description("ID print at end of order")] IdAtEnd = LastId,
    [Description("Index print at start of order")] IndexStart = FirstIndex,
    [Description("Index print at start of order")] IndexAtStart = FirstIndex,
    [Description("Index print at end of order")] IndexEnd = LastIndex,
    [Description("Index print at end of order")] IndexAtEnd = LastIndex,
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
    Cassette = 2,
    /// <summary>
    /// Trays of sheet printers (T1 front, T2 back).
    /// </summary>
    Front = 4,
    Back = 8,
    // Other names for the same sources: automatic selection and the first/upper roll read as
    // Roll; the spool, second roll and lower source read as Cassette.
    AutoSelect = Roll, Auto = Roll, SelectAutomatically = Roll, B = Roll, Roll1 = Roll, Upper = Roll,
    Spool = Cassette, Roll2 = Cassette, Lower = Cassette,
    T1 = Front, T2 = Back
}

/// <summary>
/// Zero is kept for Unknown so a default value never claims a border mode.
/// </summary>
public enum PageBorderless
{
    Unknown = 0, Borderless = 1, None = 2,
    Single = None
}

/// <summary>
/// Starts at 1, so a default zero matches no named quality.
/// </summary>
public enum SLDPrintQuality
{
    Speed = 1, Standard = 2, Quality = 3,
    Low = Speed, Medium = Standard, High = Quality,
    Normal2 = Standard, PhotoEconomy = Speed
}

/// <summary>
/// Callers compare by order: NotSet &lt; Printing &lt; Cancelling, and everything from Printed on
/// (Printed, Error, Cancelled) counts as finished.
/// </summary>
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
    Cancelled,
    // Other names callers use for the same states.
    NotSet = NotPrinted, Undefined = NotPrinted, None = NotPrinted, OK = NotPrinted,
    Process = Preparing,
    Printing = IsPrinting, NodePrinting = IsPrinting,
    Cancel = Cancelling, UserCancelled = Cancelling,
    Success = Printed, Successful = Printed, Finished = Printed, OrderCompleted = Printed,
    OrderFinish = Printed, Completed = Printed,
    Failed = Error,
    // States with no equivalent above; nothing in the print engine sets them.
    Succeeded = Cancelled + 1,
    FinishedPartly,
    OutOfMedia,
    NodeCutting,
    CameraBusy,
    ReprintMaking,
    NodeEncoding,
    CameraReady,
    Uploaded,
    Downloaded,
    Exported,
    Transformed,
    Modified,
    Ptrans
}

public enum SurfaceTypeEnum
{
    Any, Glossy, Luster, Matte,
    MetallicLeft, MetallicRight, MetallicNone,
    // Other names for the same surfaces; "no particular surface" reads as Any.
    Generic = Any, Empty = Any, Undefined = Any, Default = Any, Paper = Any,
    Gloss = Glossy, Lustre = Luster, LustrousMetallic = Luster, LustrousPlatinumMatte = Matte
}
