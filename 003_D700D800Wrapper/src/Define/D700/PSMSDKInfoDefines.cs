using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D700
{
	/// <summary>
	/// インクID
	/// </summary>
	public enum PSM_INK_ID
	{
		/// <summary>
		/// イエロー
		/// </summary>
		PSM_INK_ID_YELLOW = 0,
		/// <summary>
		/// ライトシアン
		/// </summary>
		PSM_INK_ID_LIGHTCYAN,
		/// <summary>
		/// シアン
		/// </summary>
		PSM_INK_ID_CYAN,
		/// <summary>
		/// ライトマゼンタ
		/// </summary>
		PSM_INK_ID_LIGHTMAGENTA,
		/// <summary>
		/// ブラック
		/// </summary>
		PSM_INK_ID_BLACK,
		/// <summary>
		/// マゼンタ
		/// </summary>
		PSM_INK_ID_MAGENTA,
		/// <summary>
		/// 予約
		/// </summary>
		PSM_INK_ID_RESERVED1,
		/// <summary>
		/// 予約
		/// </summary>
		PSM_INK_ID_RESERVED2,
	}
	/// <summary>
	/// The eight slots are indexed by PSM_INK_ID, from yellow at 0 to the second reserved ink at 7.
	/// </summary>
	public struct	PSM_INFO_INKCARTRIDGE
	{
		/// <summary>
		/// ByValArray needs exactly SizeConst elements when marshalling back to native code, so
		/// keep this array at length 8 if the struct is passed in.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
		public int[] InkRemainingAmount;									//!< インク容量(0~100) <- インクインジケータ表示値<br/>※取得不可時は-1
	};
	/// <summary>
	/// Holds a single int, so the marshalled layout is four bytes with no size field in front.
	/// </summary>
	public struct	PSM_INFO_MAINTENANCETANK
	{
		public int MaintenanceTank;											//!< 交換年月日(取得不可時は-1)
	};

	/// <summary>
	/// 用紙の種類
	/// </summary>
	public enum PSM_PAPERPRODUCT
	{
		/// <summary>
		/// 不明
		/// </summary>
		PSM_PAPERPRODUCT_UNKNOWN = -1
	}
	/// <summary>
	/// All three fields are plain ints, so -1 can come back in any of them when a value cannot be
	/// read.
	/// </summary>
	public struct	PSM_INFO_PAPER
	{
		public int PaperType;           // 用紙の種類
		public int PaperRemaining;       // 用紙の残り
		public int PaperWidth;           // 用紙幅
	}
	/// <summary>
	/// 用紙の種類文字列	付き
	/// <br/>PSM_INFO_ID_PACK1
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct	PSM_INFO_PAPER_2
	{
		/// <summary>
		/// The three ints come first and must keep this order, because the native layout puts the
		/// 64-character name after them.
		/// </summary>
		public int PaperType;				//!< 用紙の種類
		public int PaperRemaining;			//!< 用紙の残り
		public int PaperWidth;				//!< 用紙幅
		/// <summary>
		/// Fixed inline buffer of 64 UTF-16 characters including the terminator, so a longer name
		/// is cut off.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst = 64)]
		public string PaperTypeName;		//!< 用紙の種類を示す文字列を返す。
		/// <summary>
		/// Padding that is part of the native size; removing it or changing its length breaks the
		/// layout.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 20 )]
		public byte[] Reserve;			//!< 予約
	};

	/// <summary>
	/// PSM_FLAG is taken from the Common namespace here, not from this family's definitions.
	/// </summary>
	public struct	PSM_INFO_PRINTER_LIFE
	{
		/// <summary>
		/// Stays at 0 (no) on printers that have no life detection set up, so 0 does not mean the
		/// printer was checked.
		/// </summary>
		public D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_FLAG nIsPrinterLifeEnd;	/*!<		プリンタの寿命検知フラグ		※寿命検知設定を行っていないプリンタの場合は常に0。	*/
	};

}
