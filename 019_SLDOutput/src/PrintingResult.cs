using BeltaLix.Enums;

namespace SLDOutput;

/// <summary>
/// What one print job came to: its status, the pages printed, a message and the SDK job id.
/// </summary>
public sealed record PrintingResult(SuccessStatus Response, uint Printed, string Message, uint JobId);
