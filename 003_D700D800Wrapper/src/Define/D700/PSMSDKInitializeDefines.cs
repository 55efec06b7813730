/*
 * Holds the interop layouts for printing progress, SDK instance setup and printer-change notices,
 * plus the change type and result codes. Structs with string fields use sequential Unicode layout,
 * so each string travels as a fixed UTF-16 buffer.
 */
using System;
using System.Runtime.InteropServices;
using D700D800Wrapper.Common;

namespace D700D800Wrapper.Define.D700
{
	public struct	PSM_PRINTING_INFO
	{
		/// <summary>
		/// nint matches the native pointer width in both 32-bit and 64-bit processes.
		/// </summary>
		public nint pPrinterHandle;
		public int nSDKTotal;
		public int nInSpooler;												//!< Spooler にKickされているPrintが0の時、ステータス値を参考情報として使用可
		/// <summary>
		/// When marshalled to native code, this array must have exactly 32 elements.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 32 )]
		public byte[] Reserve;											//!< 予約
	};

	/// <summary>
	/// プリンタの登録フラグ
	/// </summary>
	[Flags]
	public enum PSM_REGISTERPRINTER_TYPE : ushort
	{
		/// <summary>
		/// The ushort-backed flag values combine bitwise.
		/// </summary>
		PSM_REGISTERPRINTER_PRINTERNAME_FIX = 0x0001						//!< プリンタの固定化を行う
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct	PSM_SDKINSTANCEINFO
	{
		/// <summary>
		/// SizeConst counts characters including the terminating null, so at most 15 characters
		/// survive and longer text is cut off.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 16 )]
		public string SDKVersion;											//!< SDKバージョン
		public D700D800Wrapper.Common.PSMSDKEvents.PSM_NOTIFY_PRINTERCHANGED pNotifyPrinterChanged;	//!< プリンタ変更通知
		public uint FunctionBit;											//!< 機能ビット
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 32 )]
		public byte[] Reserve;											//!< 予約
	};

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct	PSM_PRINTERCHANGEDINFO_PRINTER
	{
		/// <summary>
		/// The 256-character buffer includes the terminating null, so names keep at most 255
		/// characters.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
		public string szPrinterName;										//!< プリンタ名
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string szPrinterSerialNo;									//!< シリアル番号
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
		public string szPrinterRename;										//!< 変更後のプリンタ名
	};

	/// <summary>
	/// プリンタ変更（結果）
	/// </summary>
	public enum PSM_PRINTERCHANGED_RESULT
	{
		/// <summary>
		/// The values are set explicitly so they match the integers the native side reports.
		/// </summary>
		PSM_PRINTERCHANGED_COMPLETE_RESULT_SUCCESS = 0,					//!< 成功
		PSM_PRINTERCHANGED_COMPLETE_RESULT_FAILED = 1,					//!< 失敗
	}

	/// <summary>
	/// プリンタ変更（種別）
	/// </summary>
	public enum PSM_PRINTERCHANGED_TYPE
	{
		PSM_PRINTERCHANGED_COMPLETE_REGISTER = 0,							//!< 登録
		PSM_PRINTERCHANGED_COMPLETE_UNREGISTER = 1,						//!< 登録解除
		PSM_PRINTERCHANGED_COMPLETE_RENAME = 2,							//!< 名前変更
		PSM_PRINTERCHANGED_COMPLETE_REPLACE = 3,							//!< 置き換え
	}
}
