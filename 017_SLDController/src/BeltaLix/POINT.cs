using System;

namespace BeltaLix
{
    /// <summary>
    /// Point構造体 X,Y
    /// </summary>
    [Serializable]
    public struct POINT
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="x">Xの値</param>
        /// <param name="y">Yの値</param>
        public POINT(int x,int y) 
        { 
            // As a struct, assignment copies X and Y, so editing a copy leaves the original
            // unchanged.
            X = x; 
            Y = y;
        }
        /// <summary>
        /// X座標
        /// </summary>
        public int X;
        /// <summary>
        /// Y座標
        /// </summary>
        public int Y;
    }
}
