/*
 * Holds a printer's raw bytes and its nominal and real page sizes in 96-per-inch units. The Mm
 * properties convert these, so 96 gives 25.4.
 */
namespace ObveDex
{
    public class DevModeItem
    {
        public string PrinterName;


        public byte[] bytes;
        public double Width96;
        public double Height96;

        public double RealWidth96;
        public double RealHeight96;

        public double RealWidthMm => RealWidth96 * 25.4 / 96;
        public double RealHeightMm => RealHeight96 * 25.4 / 96;
    }
}
