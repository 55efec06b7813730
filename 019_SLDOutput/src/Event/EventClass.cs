using System.Collections.Concurrent;
using BeltaLix.Data;
using D700D800Wrapper.Common;
using GarveVex;
using XmlLibrary;

namespace SLDOutput.Event;

/// <summary>
/// Printer events as the programs see them: each event is reported through D700Message, and the
/// events that wait for a reset are kept until the printer reports them over or ResetEvents resets
/// them.
/// </summary>
public static class EventClass
{
    public delegate void D700MessageDel(string printerName, Error d700Error);

    public static event D700MessageDel? D700Message;

    /// <summary>
    /// Occurring events that need a reset, keyed by the event's id.
    /// </summary>
    public static ConcurrentDictionary<Guid, EventArg> NotifyEventArgsToReset { get; } = new();

    /// <summary>
    /// The kiosk error for an event: its text from the printer's error table, the printer's letter
    /// code as machine id, and whether it waits for a reset.
    /// </summary>
    public static Error GetError(PrinterModelEnum modelEnum, EventInfo eventInfo)
    {
        ErrorData errorData = ErrorCode.GetErrorMessageIni(modelEnum, eventInfo.EventCode, eventInfo.EventParameter);
        PrinterStatusSelection? printer = SldPrintController.OpenPrinterList.Values.FirstOrDefault(p =>
            p.Handle == eventInfo.PrinterHandle && p.PrinterModelEnum == modelEnum);
        return new Error
        {
            EventCode = eventInfo.EventCode,
            FatalEventCode = eventInfo.FatalErrorCode,
            EventTime = eventInfo.EventTime,
            IsReset = eventInfo.IsResetRequired == EventFlag.Yes ? ErrorReset.NeedsReset : ErrorReset.NoReset,
            // The level of the kiosk's own sample error (ConnectPrintStatic.FakeErrorString).
            ErrorLevel = "2",
            MachineID = printer?.RalrenoCode ?? "",
            WarningCode = errorData.Message1,
            ErrorString1 = errorData.Message1,
            ErrorString2 = errorData.Message2,
            ErrorString3 = errorData.Message3,
            ErrorNo = errorData.ErrorID,
            Recovery = $"{errorData.AutoRecovery}"
        };
    }

    /// <summary>
    /// Called for every queued event. An occurring event that needs a reset is kept; an event that
    /// is over drops the kept events of the same printer and code, and is reported as reset.
    /// </summary>
    public static void AddEvent(EventArg eventArg)
    {
        bool isOver = eventArg.Eventinfo.IsEventOccurred == EventFlag.No;
        if (isOver)
        {
            foreach (var kept in NotifyEventArgsToReset.Where(p => p.Value.PrinterName == eventArg.PrinterName &&
                                                                    p.Value.Eventinfo.EventCode == eventArg.Eventinfo.EventCode))
                NotifyEventArgsToReset.TryRemove(kept.Key, out _);
        }
        else if (eventArg.Eventinfo.IsResetRequired == EventFlag.Yes)
        {
            NotifyEventArgsToReset.TryAdd(eventArg.Id, eventArg);
        }

        Report(eventArg, isOver);
    }

    /// <summary>
    /// Resets every kept event on its printer, as its first button would.
    /// </summary>
    public static void ResetEvents()
    {
        foreach (var (id, eventArg) in NotifyEventArgsToReset)
        {
            SldPrintController.ResetEx(eventArg.Eventinfo.PrinterHandle, eventArg.Eventinfo.EventCode,
                eventArg.PrinterModel, PSMSDKCommonDefines.PSM_REPLY_BUTTON.PSM_REPLY_BUTTON_A);
            NotifyEventArgsToReset.TryRemove(id, out _);
            Report(eventArg, true);
        }
    }

    private static void Report(EventArg eventArg, bool isReset)
    {
        Error error;
        try
        {
            error = GetError(eventArg.PrinterModel, eventArg.Eventinfo);
        }
        catch (Exception)
        {
            // A code missing from the error table is still reported, by its number. This runs on
            // the SDK's callback thread, where an exception must not escape.
            error = new Error { EventCode = eventArg.Eventinfo.EventCode, ErrorString1 = $"Event {eventArg.Eventinfo.EventCode}" };
        }

        if (isReset)
            error.IsReset = ErrorReset.HasReset;
        D700Message?.Invoke(eventArg.PrinterName, error);
    }
}
