namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// プリントコマンドSDK用定義構造体
	/// </summary>
	public struct PSMPoint
	{
		/// <summary>
		/// Two 4-byte ints, 8 bytes in all.
		/// </summary>
		public int nX;								//!< ＸＹ座標
		public int nY;								//!< ＸＹ座標
	};

	/// <summary>
	/// プリントコマンドSDK用定義構造体
	/// </summary>
	public struct PSMRect
	{
		/// <summary>
		/// Four ints in the order left, top, right, bottom, 16 bytes in all.
		/// </summary>
		public int nLeft;							//!< 左座標
		public int nTop;							//!< 上座標
		public int nRight;							//!< 右座標
		public int nBottom;							//!< 下座標
	};

	/// <summary>
	/// プリントコマンドSDK用定義構造体
	/// </summary>
	public struct PSMSize
	{
		/// <summary>
		/// Two ints, 8 bytes in all.
		/// </summary>
		public int nWidth;							//!< 幅
		public int nHeight;							//!< 高さ
	};

	/// <summary>
	/// Ｘ/Ｙ解像比を保つ有理数（分数）
	/// </summary>
	public struct PSMRational
	{
		/// <summary>
		/// 分子
		/// </summary>
		public int nNumerator;							//!< 分子
		/// <summary>
		/// 分母
		/// </summary>
		public int nDenominator;							//!< 分母
	};
}
