/*
 * Holds one percentage for each of the printer's six ink channels.
 */
namespace BeltaLix.PrinterMedia;

public struct InkLevel
{
    public int YellowPercent;
    public int LCyanPercent;
    public int CyanPercent;
    public int LMagentaPercent;
    public int MagentaPercent;
    public int BlackPercent;
}
