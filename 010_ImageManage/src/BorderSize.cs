/*
 * Holds four margin widths in pixels and converts between millimetres and pixels at a given dpi,
 * using 25.4 mm per inch. IsSet reports whether any side is non-zero.
 */
namespace ImageManage
{
    public class BorderSize
    {
        public readonly int TopPx;
        public readonly int LeftPx;
        public readonly int RightPx;
        public readonly int BottomPx;

        public double TopMm(int dpi)
        {
            return TopPx * 25.4 / dpi;
        }

        public double LeftMm(int dpi)
        {
            return LeftPx * 25.4 / dpi;
        }
        public int WidthPx { get { return LeftPx + RightPx; } }
        public int HeightPx { get { return TopPx + BottomPx; } }
        /// <summary>
        /// The arguments run top, bottom, left, right, which is not the order the fields are
        /// declared in.
        /// </summary>
        public BorderSize(int topPx, int bottomPx, int leftPx, int rightPx)
        {
            TopPx = topPx;
            BottomPx = bottomPx;
            LeftPx = leftPx;
            RightPx = rightPx;
        }
        public BorderSize(int allPx)
        {
            TopPx = allPx;
            BottomPx = allPx;
            LeftPx = allPx;
            RightPx = allPx;
        }

        /// <summary>
        /// Each side is rounded to the nearest pixel. For example, 3 mm at 300 dpi is 35.43, so
        /// every side gets 35 px, and TopMm(300) then gives back about 2.96 mm.
        /// </summary>
        public BorderSize(double borderMm, double dpi)
        {
            int doubleBorderPx = (int)Math.Round((borderMm / 25.4) * dpi);
            TopPx = doubleBorderPx;
            BottomPx = doubleBorderPx;
            LeftPx = doubleBorderPx;
            RightPx = doubleBorderPx;
        }

        public bool IsSet
        {
            get
            {
                if (TopPx == 0 && BottomPx == 0 && LeftPx == 0 && RightPx == 0)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
