using BeltaLix.Data;
using D700D800Wrapper.Common;

namespace SLDOutput.Event;

/// <summary>
/// One printer event as the SDK reported it, with the model of the printer it came from. The SDK's
/// PSM_FLAG values (NO 0, YES 1, NOTIFY_ONLY 2) are kept as EventFlag, which has the same numbers.
/// </summary>
public sealed record EventInfo(
    IntPtr PrinterHandle,
    PrinterModelEnum ModelEnum,
    int EventCode,
    int FatalErrorCode,
    long EventTime,
    EventFlag IsEventOccurred,
    EventFlag IsResetRequired,
    int[] EventParameter)
{
    public EventInfo(IntPtr printerHandle, PrinterModelEnum modelEnum, int eventCode, int fatalErrorCode,
        long eventTime, PSMSDKCommonDefines.PSM_FLAG isEventOccurred, PSMSDKCommonDefines.PSM_FLAG isResetRequired,
        int[] eventParameter)
        : this(printerHandle, modelEnum, eventCode, fatalErrorCode, eventTime, (EventFlag)isEventOccurred,
            (EventFlag)isResetRequired, eventParameter)
    {
    }
}
