// Stand-in for the types of PicWrapper64, the printer driver's managed media/DEVMODE wrapper
// (a 64-bit wrapper around the driver's "CPic" object, not available here). Only the members
// that GarveVex.PicInterop uses.
namespace PicWrapper64
{
    /// <summary>One media, quality, colour-management, source or paper-size entry of the driver.</summary>
    public struct MgdMediaData
    {
        public string name;
        public int number;
        public bool isEnabled;
        /// <summary>Paper width in 0.1 mm (paper-size entries only).</summary>
        public int width;
        /// <summary>Paper length in 0.1 mm (paper-size entries only).</summary>
        public int height;
    }

    /// <summary>Settings read back from a DEVMODE block by GetDevModeInfo.</summary>
    public struct DevModeData
    {
        public int mediaNumber;
        public short source;
        /// <summary>A PaperColorManagement value.</summary>
        public int cm;
    }

    public enum PaperColorManagement
    {
        PIC_PWS_COLOR_NONE = 0,
        PIC_PWS_COLOR_SYSTEM = 1,
    }

    public enum PrintBorderSetting
    {
        PIC_PWS_BORDERLESS = 0,
        PIC_PWS_WITHBORDER = 1,
    }
}
