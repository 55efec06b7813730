/*
 * Pairs a page rectangle with an image rectangle, both integer-based.
 */
using System.Windows;

namespace ImageManage
{
    public struct PrintPage
    {
        public Int32Rect PageRect;
        public Int32Rect ImageRect;
    }
}
