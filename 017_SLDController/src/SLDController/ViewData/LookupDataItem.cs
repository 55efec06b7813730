/*
 * Record keyed by an id, with settings held in public fields set after construction; record
 * equality compares those fields as well.
 */
using System;
using BeltaLix.Enums;

namespace SLDController.ViewData
{
    public record LookupDataItem(Guid Id)
    {
        public string? Folder;
        public string? Width;
        public string? Length;
        public SurfaceTypeEnum Surface;
        public string? Printer;
        public IndexIdPrint IndexPrint;
    }
}
