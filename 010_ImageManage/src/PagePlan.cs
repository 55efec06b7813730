using BeltaLix;
using BeltaLix.Enums;
using BeltaLix.Order;
using System;
using System.Windows;


namespace ImageManage
{
    public class PagePlan
    {
        /// <summary>
        /// Converts a print size in inches to pixels at dpi and returns the page size together with
        /// the rectangle where the image goes. A negative border grows the page by twice the
        /// border's size on each axis, and the image sits at the origin, clamped to the page.
        /// Otherwise the page stays realPageSize and the image is inset by the border on all sides.
        /// </summary>
        public ValueTuple<Int32Size,Int32Rect> Calculate(Int32Size realPageSize, double printWidthIn, double printHeightIn, int borderPx, int dpi)
        {
            // Example: 6 x 4 in at 300 dpi gives 1800 x 1200 px.
            var printWidthPx = (int) Math.Round(printWidthIn * dpi, 0);
            var printHeightPx = (int) Math.Round(printHeightIn * dpi, 0);

            Int32Size pageRect;
            Int32Rect imageRect;

            if (borderPx < 0)
            {
                // Subtracting a negative border enlarges the page. Border -20 on 1800x1200 gives
                // 1840x1240, with imageRect 0,0,1800,1200.
                pageRect = new Int32Size(realPageSize.Width - (borderPx * 2),
                    realPageSize.Height- (borderPx * 2));

                if (printWidthPx > pageRect.Width) printWidthPx = pageRect.Width;
                if (printHeightPx > pageRect.Height) printHeightPx = pageRect.Height;
                imageRect = new Int32Rect(0, 0,
                    printWidthPx,
                    printHeightPx);
            }
            else
            {
                pageRect = new Int32Size(realPageSize.Width, realPageSize.Height);
                // Example: border 20 on 1800x1200 gives imageRect (20, 20, 1760, 1160).
                imageRect = new Int32Rect(borderPx, borderPx,
                    printWidthPx - (borderPx * 2),
                    printHeightPx - (borderPx * 2));
            }

            return new ValueTuple<Int32Size, Int32Rect>(pageRect, imageRect);
        }
    }
}
