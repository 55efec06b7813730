/*
 * Immutable data for one queued printer event, identified by Id.
 */
using BeltaLix.Data;
using BeltaLix.Enums;

namespace SLDOutput.Event;

public sealed record EventArg(
    Guid Id,
    EventInfo Eventinfo,
    string PrinterName,
    PrinterModelEnum PrinterModel,
    string KioskPath);
