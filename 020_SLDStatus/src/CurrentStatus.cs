/*
 * Holds one snapshot of printer state: roll and cassette media names, numbers and widths, the
 * printer status, a print total and a spooler count, all fixed when the object is built.
 */
namespace SLDStatus
{
    public class CurrentStatus
    {
        /// <summary>
        /// Roll arguments come as name, number, width, but cassette arguments come as name, width,
        /// number, so positional callers must follow each order.
        /// </summary>
        public CurrentStatus( string paperSurfaceRollName, int paperSurfaceRollNumber, BeltaLix.PrinterMedia.PaperWidth paperWidthRoll, 
                                string paperSurfaceCassName, BeltaLix.PrinterMedia.PaperWidth paperWidthCass, int paperSurfaceCassNumber,
                                D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS printerStatus, uint totalPrints, int spoolerCount)
        {
            PaperSurfaceRollName = paperSurfaceRollName;
            PaperSurfaceRollNumber =paperSurfaceRollNumber;
            PaperWidthRoll = paperWidthRoll;
            PaperSurfaceCassetteName = paperSurfaceCassName;
            PaperWidthCassette = paperWidthCass;
            PaperSurfaceCassetteNumber = paperSurfaceCassNumber;
            PrinterStatus= printerStatus;
            TotalPrints = totalPrints;
            SpoolerCount = spoolerCount;
        }

        /// <summary>
        /// Each property is get-only and set only in the constructor, so a changed reading needs a
        /// new instance.
        /// </summary>
        public D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS PrinterStatus { get; }

        public string PaperSurfaceRollName { get; }
        public int PaperSurfaceRollNumber { get; }
        public BeltaLix.PrinterMedia.PaperWidth PaperWidthRoll { get; }
        public string PaperSurfaceCassetteName { get; }
        public BeltaLix.PrinterMedia.PaperWidth PaperWidthCassette { get; }
        public int PaperSurfaceCassetteNumber { get; }
        public uint TotalPrints { get; }
        public int SpoolerCount { get; }
    }
}
