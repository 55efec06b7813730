/*
 * Holds a rectangle's left, top, right and bottom edges as four integers in a serializable value
 * type.
 */
using System;
namespace BeltaLix
{
    [System.Serializable]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
