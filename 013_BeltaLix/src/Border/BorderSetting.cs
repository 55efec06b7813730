/*
 * Holds a page border as four pixel distances, either one value for all edges or one per edge, and
 * reports whether every edge is negative.
 */
namespace BeltaLix.Border;

public class BorderSetting
{
    // distances from edge of finished page
    public int LeftPx;
    public int TopPx;
    public int RightPx;
    public int BottomPx;

    public BorderSetting(int border)
    {
        LeftPx = border;
        RightPx = border;
        TopPx = border;
        BottomPx = border;
    }
    public BorderSetting(int borderX1, int borderX2, int borderY1, int borderY2)
    {
        LeftPx = borderX1;
        RightPx = borderX2;
        TopPx = borderY1;
        BottomPx = borderY2;
    }
    /// <summary>
    /// True only when all four edges are below zero; one zero or positive edge, as in (-1, -1, -1,
    /// 0), gives false.
    /// </summary>
    public bool AllNegative
    {
        get
        {
            if (LeftPx < 0 && TopPx < 0 && RightPx < 0 && BottomPx < 0) { return true; }
            return false;
        }
    }
}
