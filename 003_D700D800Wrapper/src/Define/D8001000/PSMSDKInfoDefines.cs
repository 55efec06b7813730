using System;
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// The values have gaps (5, 6, 8, 10), so do not iterate this enum as a dense range.
	/// </summary>
	public enum	PSM_INFO_ID
	{
		/// <summary>
		/// Values from here to MAINTENANCETANK count up from 0, so PAPER is 2 and MAINTENANCETANK
		/// is 4.
		/// </summary>
		PSM_INFO_ID_PRINTER                    = 0,
		PSM_INFO_ID_FIRMWAREVERSION,
		PSM_INFO_ID_PAPER,
		PSM_INFO_ID_INKCARTRIDGE,
		PSM_INFO_ID_MAINTENANCETANK,
		/// <summary>
		/// Explicit values here must match the native info IDs.
		/// </summary>
		PSM_INFO_ID_TOTALNUMBERPRINT              = 7,
		PSM_INFO_ID_PACK1                         = 9,
		PSM_INFO_ID_PRINTER_LIFE                  = 11,
		PSM_INFO_ID_PACK2                         = 12,
		/// <summary>
		/// The error history IDs count up from 1000, so FATAL is 1001 and PAPERJAM is 1002.
		/// </summary>
		PSM_INFO_ID_ERROR_HISTORY_NORMAL          = 1000,
		PSM_INFO_ID_ERROR_HISTORY_FATAL,
		PSM_INFO_ID_ERROR_HISTORY_PAPERJAM,
		/// <summary>
		/// Query with PSM_INFO_PAPERSOURCE as the result structure.
		/// </summary>
		PSM_INFO_ID_PAPERSOURCE = 1010
	}
	/// <summary>
	/// The version string of 32 UTF-16 characters comes before the status, so it sets the offset of
	/// VersionStatus.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct	PSM_INFO_FIRMWAREVERSION
	{
		/// <summary>
		/// Fixed buffer; a longer version text is cut off.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string FirmwareVersion;										//!< ファームウェアバージョン
		/// <summary>
		/// -1 means the state could not be determined.
		/// </summary>
		public PSM_FIRMWARE_VERSION VersionStatus;							//!< ファームウェアの状態
	};

	/// <summary>
	/// Without explicit values DISABLE is 0 and ENABLE is 1.
	/// </summary>
	public enum PSM_HEATERCONTROL
	{
		/// <summary>
		/// The native side sends a raw int for this, held in PSM_INFO_HEATERCONTROL.
		/// </summary>
		PSM_AUTO_HEATER_DISABLE,
		PSM_AUTO_HEATER_ENABLE
	}

	/// <summary>
	/// 給紙情報<br/>
	/// PSM_INFO_ID_PAPERSOURCE
	/// </summary>
	public struct
	PSM_INFO_PAPERSOURCE
	{
		/// <summary>
		/// 給紙方向<br/>
		/// <see cref="PSM_PAPERSOURCE_TYPE"/>
		/// </summary>
		public PSM_PAPERSOURCE_TYPE ePaperSource;
	
		/// <summary>
		/// 用紙残量フラグ
		/// </summary>
		public bool bPaperRemain;
		/// <summary>
		/// 用紙の残り
		/// </summary>
		public Int32 nPaperRemain;	//!< ロールの残量(cm)を返却する。1cm単位。
		/// <summary>
		/// 用紙の種類
		/// </summary>
		public Int32 nPaperType;	//!< 用紙の種類
		/// <summary>
		/// 用紙規格サイズ
		/// </summary>
		public Int32 nPaperSize;       // 用紙規格サイズ
		/// <summary>
		/// 用紙幅（mm単位）　カットシートの場合はカット紙の幅。ロールの場合は現在セットしているロールの幅で返す
		/// </summary>
		public Int32 nPaperWidth;	//!< 用紙幅
		/// <summary>
		/// 用紙長さ
		/// </summary>
		public Int32 nPaperLength;	//!< 用紙長さ
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;	//!< 予約
	};

}
