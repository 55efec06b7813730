using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D700
{
	/// <summary>
	/// Layout and field order must match the native event message structure exactly, since the
	/// marshaller copies the fields in declared order with Unicode strings.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_EVENT_MESSAGE
	{
		/// <summary>
		/// Set this to the marshalled size of the struct before passing it in, for example with
		/// Marshal.SizeOf, so the native side can check which layout it received.
		/// </summary>
		public uint StructureSize;									//!< PSM_EVENT_MESSAGEのサイズ
		/// <summary>
		/// ByValTStr with SizeConst reserves a fixed inline buffer of that many UTF-16 characters,
		/// including the terminator, so a longer text is cut off.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 8 )]
		public string szErrorID;													//!< コード
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 561)]
		public string szMessage1;													//!< メッセージ1
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 561 )]
		public string szMessage2;													//!< メッセージ2
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 561 )]
		public string szMessage3;													//!< メッセージ3
		/// <summary>
		/// Tells how many of the four button titles below hold a value; the unused titles may come
		/// back empty.
		/// </summary>
		public int nButtonCount;													//!< ボタンの数
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton1;													//!< ボタンタイトル1
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton2;													//!< ボタンタイトル2
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
		public string szButton3;													//!< ボタンタイトル3
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton4;													//!< ボタンタイトル4
	};

	/// <summary>
	/// メンテナンスID
	/// </summary>
	public enum PSM_MAINTENANCEID
	{
		/// <summary>
		/// クリーニング
		/// </summary>
		PSM_MAINTENANCE_ID_CLEANING            = 0,
		/// <summary>
		/// ノズルチェック
		/// </summary>
		PSM_MAINTENANCE_ID_NOZZLECHECK,
		/// <summary>
		/// 自動クリーニング
		/// </summary>
		PSM_MAINTENANCE_ID_AUTOCLEANING,
		/// <summary>
		/// 自動ノズルチェック
		/// </summary>
		PSM_MAINTENANCE_ID_AUTONOZZLECHECK
	}

	/// <summary>
	/// 印刷完了（対象）
	/// </summary>
	public enum PSM_PRINT_COMPLETE_OBJECT
	{
		/// <summary>
		/// ジョブ
		/// </summary>
		PSM_PRINT_COMPLETE_OBJECT_JOB          = 0,
		/// <summary>
		/// ページ
		/// </summary>
		PSM_PRINT_COMPLETE_OBJECT_PRINT        = 1
	}

	/// <summary>
	/// 印刷完了（結果）
	/// </summary>
	public enum PSM_PRINT_COMPLETE_RESULT
	{
		/// <summary>
		/// 成功
		/// </summary>
		PSM_PRINT_COMPLETE_RESULT_SUCCESS      = 0,
		/// <summary>
		/// キャンセル
		/// </summary>
		PSM_PRINT_COMPLETE_RESULT_CANCEL       = 1,
		/// <summary>
		/// 失敗
		/// </summary>
		PSM_PRINT_COMPLETE_RESULT_FAILED       = 2
	}
}
