/*
 * Small geometry helpers for WPF integer rectangles and sizes, where a rectangle's X and Y are
 * read as a margin on each side. TotalSize, TotalWidth and TotalHeight add that margin twice, and
 * the MinusBorder pair subtract it twice. Rotate swaps the axes, ScaleUp multiplies each value and
 * rounds it, and IsPortrait tests orientation.
 */
using BeltaLix;
using System.Windows;

namespace ImageManage
{
    public static class Extensions
    {
        public static Int32Size Size(this Int32Rect int32Rect)
        {
            return new Int32Size(int32Rect.Width, int32Rect.Height);
        }

        public static Int32Size TotalSize(this Int32Rect int32Rect)
        {
            // For example, X 50, Y 40, width 1000 and height 800 give a size of 1100 by 880.
            return new Int32Size(int32Rect.Width + int32Rect.X * 2, int32Rect.Height + int32Rect.Y * 2);
        }
        public static Int32Rect ScaleUp(this Int32Rect int32Rect, double p)
        {
            // Math.Round rounds halves to even, so with p of 0.5 a value of 5 becomes 2.
            int Mult(int val) => (int)Math.Round(val * p);

            Int32Rect returnValue = int32Rect;
            returnValue.X = Mult(int32Rect.X);
            returnValue.Y = Mult(int32Rect.Y);
            returnValue.Width = Mult(int32Rect.Width);
            returnValue.Height = Mult(int32Rect.Height);
            return returnValue;
        }

        public static int TotalWidth(this Int32Rect int32Rect)
        {
            return int32Rect.Width + (int32Rect.X * 2);
        }

        public static int WidthMinusBorder(this Int32Rect int32Rect)
        {
            // With X 50 and width 1000 the result is 900. A margin wider than half the width gives
            // a negative value.
            return int32Rect.Width - (int32Rect.X * 2);
        }

        public static int TotalHeight(this Int32Rect int32Rect)
        {
            return int32Rect.Height + (int32Rect.Y * 2);
        }

        public static int HeightMinusBorder(this Int32Rect int32Rect)
        {
            return int32Rect.Height - (int32Rect.Y * 2);
        }

        public static Int32Rect Rotate(this Int32Rect int32Rect)
        {
            // The offsets are swapped along with the sizes, so each margin stays attached to its
            // axis after a quarter turn.
            return new Int32Rect(int32Rect.Y, int32Rect.X, int32Rect.Height, int32Rect.Width);
        }

        public static Int32Size Rotate(this Int32Size int32Rect)
        {
            return new Int32Size(int32Rect.Height, int32Rect.Width);
        }

        public static Int32Size ScaleUp(this Int32Size int32Rect, double scale)
        {
            int Mult(int val) => (int)Math.Round(val * scale);
            return new Int32Size(Mult(int32Rect.Width), Mult(int32Rect.Height));
        }

        public static bool IsPortrait(this Int32Rect int32Rect)
        {
            // The height must be strictly greater, so a square counts as landscape.
            return int32Rect.Height > int32Rect.Width;
        }

        public static bool IsPortrait(this Int32Size int32Rect)
        {
            return int32Rect.Height > int32Rect.Width;
        }

        public static bool IsPortrait(this Size size)
        {
            return size.Height > size.Width;
        }
    }
}
