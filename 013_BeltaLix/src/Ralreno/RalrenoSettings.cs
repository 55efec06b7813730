/*
 * Record bundling IndexIdPrint, print quality and folder strings; record equality compares the
 * Folders list by reference.
 */
using BeltaLix.Enums;

namespace BeltaLix.Ralreno;

public record RalrenoSettings(IndexIdPrint IndexIdPrint, SLDPrintQuality Quality, IList<string> Folders);
