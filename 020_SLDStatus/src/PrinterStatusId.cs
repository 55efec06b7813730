/*
 * Pairs a native handle with a printer model as one identifier; as a record, two instances are
 * equal when both values match.
 */
using System;
using BeltaLix.Data;

namespace SLDStatus
{
    public record PrinterStatusId(nint Handle, PrinterModelEnum PrinterModel)
    { }
}
