namespace BeltaLix.PrinterMedia;

/// <summary>
/// The printer chosen for an order (its letter code) and whether it prints from the cassette.
/// </summary>
public record MachineSpec(string MachineId, bool IsCassette);
