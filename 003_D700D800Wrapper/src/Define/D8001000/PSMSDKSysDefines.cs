using System;
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// PSMError
	/// </summary>
	public enum PSMERROR
	{
		/// <summary>
		/// No error occurred in SDK
		/// </summary>
		PSMERROR_NO_ERROR = 0,
		/// <summary>
		/// A parameter passed to the function is invalid
		/// </summary>
		PSMERROR_PARAMETER = -1,
		/// <summary>
		/// A specified printer is invalid
		/// </summary>
		PSMERROR_INVALIDPRINTER = -2,
		/// <summary>
		/// Printer is not opened
		/// </summary>
		PSMERROR_NOTOPENPRINTER = -3,
		/// <summary>
		/// Printer is not closed
		/// </summary>
		PSMERROR_NOTCLOSEPRINTER = -4,
		/// <summary>
		/// SDK version is not acquired
		/// </summary>
		PSMERROR_NOTGETSDKVER = -5,
		/// <summary>
		/// Failed to use state monitoring by other functions
		/// </summary>
		PSMERROR_NOTUSESTATUSMONITOR = -6,
		/// <summary>
		/// Failed to acquire status of the printer
		/// </summary>
		PSMERROR_NOTGETSTATUS = -7,
		/// <summary>
		/// Failed to receive printer information
		/// </summary>
		PSMERROR_NOTGETINFORMATION = -8,
		/// <summary>
		/// Failed to prepare for printing
		/// </summary>
		PSMERROR_NOTPREPAREPRINT = -9,
		/// <summary>
		/// Failed to cancel preparation for printing
		/// </summary>
		PSMERROR_NOTCANCELPREPAREPRINT = -10,
		/// <summary>
		/// Failed to clear waiting event
		/// </summary>
		PSMERROR_NOTRESETEVENT = -11,
		/// <summary>
		/// Failed to set printer information
		/// </summary>
		PSMERROR_NOTSETINFORMATION = -12,
		/// <summary>
		/// Failed to execute head cleaning or nozzle check
		/// </summary>
		PSMERROR_NOTPERFORMMAINTENANCE = -13,
		/// <summary>
		/// Only one execution of maintenace function is allowed in one application
		/// </summary>
		PSMERROR_RUNNINGMAINTENANCE = -14,
		/// <summary>
		/// Failed to initialize printer
		/// </summary>
		PSMERROR_NOTINITIALIZE = -15,
		/// <summary>
		/// The set informationis not same as the one of options of other printer
		/// </summary>
		PSMERROR_DIFFERENT_STATUS = -16,
		/// <summary>
		/// Firmware update is unnecessary
		/// </summary>
		PSMERROR_NOTNEED_FIRMUPDATE = -17,
		/// <summary>
		/// Ink is running short
		/// </summary>
		PSMERROR_NOTENOUGH_INK = -18,
		/// <summary>
		/// Maintenace box is running short
		/// </summary>
		PSMERROR_NOTENOUGH_MAINTEBOX = -19,
		/// <summary>
		/// Roll paper running out or out of roll paper
		/// </summary>
		PSMERROR_NOPAPER = -20,
		/// <summary>
		/// Printer is offline
		/// </summary>
		PSMERROR_OFFLINE = -21,
		/// <summary>
		/// Printing data remains in printer's queue
		/// </summary>
		PSMERROR_EXIST_JOBS = -22,
		/// <summary>
		/// Busy status because process had not completed
		/// </summary>
		PSMERROR_BUSY = -23,
		/// <summary>
		/// Communication turns off
		/// </summary>
		PSMERROR_AID_OFF = -24,
		/// <summary>
		/// Instance of SDK is not created
		/// </summary>
		PSMERROR_NOTINITINSTANCE = -25,
		/// <summary>
		/// Failed to release an instance of SDK
		/// </summary>
		PSMERROR_NOTEXITINSTANCE = -26,
		/// <summary>
		/// Failed to enumerate printers
		/// </summary>
		PSMERROR_NOTENUMPRINTERS = -27,
		/// <summary>
		/// Command of this version printer is disabled
		/// </summary>
		PSMERROR_NOTSUPPORT = -28,
		/// <summary>
		/// The printer has already been registered (added) with same name
		/// </summary>
		PSMERROR_ALREADYREGISTERED = -29,
		/// <summary>
		/// Sequence error(There is no specified printer)
		/// </summary>
		PSMERROR_SEQUENCE = -30,
		/// <summary>
		/// Failed to restore settings
		/// </summary>
		PSMERROR_NOTRESTORESETTING = -31,
		/// <summary>
		/// The invocations thread of these functions is more than one
		/// </summary>
		PSMERROR_MULTI_LOGIN = -32,
		/// <summary>
		/// Failed to get event message
		/// </summary>
		PSMERROR_NOTGETEVENTMESSAGE = -33,
		/// <summary>
		/// From here on the codes are grouped by range: -100 for memory, -200s for printing, -1000s
		/// for locking and -2000s for library loading.
		/// </summary>
		PSMERROR_MEMORY							 = -100,//メモリエラー
		PSMERROR_PRINT_FAILED_REQUEST			 = -200,//印刷実行の失敗
		PSMERROR_PRINT_SEQUENCE					 = -201,//印刷手順の誤り
		PSMERROR_PRINT_FATAL					 = -202,//印刷のFatal
		/// <summary>
		/// Returned while a maintenance tool holds the lock shared across processes; the request is
		/// refused rather than made to wait.
		/// </summary>
		PSMERROR_LOCK_REJECT_REQUEST			 = -1000,//ロック不可	メンテナンスツールの処理中(広域mutex中)
		PSMERROR_LOCK_FILEMAPPING				 = -1001,//ロック不可	排他オブジェクト作成に失敗した
		PSMERROR_LOCK_REJECT_REQUEST_MAINTENANCETOOL = -1002,//メンテナンスツールからの排他取得
		/// <summary>
		/// The -2000 range reports failures loading, unpacking or moving the native library itself,
		/// before any printer call is made.
		/// </summary>
		PSMERROR_DLL_LOADERROR					 = -2000,	//Dllのロードエラー
		PSMERROR_DLL_ARCHIVEERROR				 = -2001,	//Dllの解凍エラー
		PSMERROR_DLL_FILEMOVEERROR				 = -2002,	//Dllファイルの移動エラー
	}
	/// <summary>
	/// イベント情報
	/// </summary>
	public struct PSM_EVENTINFO
	{
		/// <summary>
		/// PSMPrinterHandle
		/// </summary>
		public nint PrinterHandle;
		/// <summary>
		/// 通知したイベント種別<br/>
		/// <see cref="PSM_EVENT_CODE"/>
		/// </summary>
		public int EventCode;
		/// <summary>
		/// 通知したFatal事象の内容を示すエラー番号<br/>
		/// <see cref="PSM_EVENT_FATAL_CODE"/>
		/// </summary>
		public int FatalErrorCode;
		/// <summary>
		/// Fatal事象通知を行った時刻
		/// </summary>
		public long EventTime;
		/// <summary>
		/// イベント発生フラグ	※用途依存のフラグ。用途によっては、無視。
		/// <para> </para>
		/// <see cref="PSM_FLAG"/>
		/// </summary>
		public PSM_FLAG IsEventOccurred;
		/// <summary>
		/// Fatal状態でリセットが必要か、否か<br/>
		/// <see cref="PSM_FLAG"/>
		/// </summary>
		public PSM_FLAG IsResetRequired;
		/// <summary>
		/// イベントパラメータ
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public int[] EventParameter;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;
	} ;

	/// <summary>
	/// イベントメッセージ
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_EVENT_MESSAGE
	{
		/// <summary>
		/// Fill this in with the marshalled size before the call so the native side can check the
		/// layout.
		/// </summary>
		public uint StructureSize;									//!< PSM_EVENT_MESSAGEのサイズ
		/// <summary>
		/// A fixed buffer of 8 UTF-16 characters including the terminator.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 8 )]
		public string szErrorID;													//!< コード
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 561 )]
		public string szMessage1;													//!< メッセージ1
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 561 )]
		public string szMessage2;													//!< メッセージ2
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 561 )]
		public string szMessage3;													//!< メッセージ3
		/// <summary>
		/// Tells how many of the four button titles are in use.
		/// </summary>
		public int nButtonCount;													//!< ボタンの数
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton1;													//!< ボタンタイトル1
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton2;													//!< ボタンタイトル2
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton3;													//!< ボタンタイトル3
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 24 )]
		public string szButton4;													//!< ボタンタイトル4
	};

	/// <summary>
	/// LOG取得用有効フラグ
	/// </summary>
	[Flags]
	public enum PSM_LOGTYPE : ushort
	{
		/// <summary>
		/// These are bit flags; combine them with OR into the ushort LogTypeBits of the log
		/// request.
		/// </summary>
		PSM_LOG_SYSLOG                         = 0x0001,	//!< SYSLOGを取得する
		PSM_LOG_SYSDATA                        = 0x0002,	//!< SYSDATALOGを取得する
		PSM_LOG_PRINTDATA                      = 0x0004,	//!< PRINTDATALOGを取得する
		PSM_LOG_OSINFO                         = 0x0008,	//!< OSINFOLOGを取得する
		PSM_LOG_PRINTERINFO                    = 0x0010,	//!< PRINTERINFOLOGを取得する
	}

	/// <summary>
	/// Passed by ref to PSM_NOTIFYPRINTCOMPLETION_EX on the OS message thread; read it inside the
	/// callback.
	/// </summary>
	public struct PSM_PRINTCOMPLETIONINFO_EX
	{
		public nint pPrinterHandle;
		public uint nJobID;
		public uint nPageID;
		
		/// <summary>
		/// Says whether the notice is for a whole job or one page.
		/// </summary>
		public PSM_PRINT_COMPLETE_OBJECT eCompleteObject;
		public PSM_PRINT_COMPLETE_RESULT eCompleteResult;
		
		/// <summary>
		/// Progress is a fraction; for example 3 over 10 means 30 percent. Check for a zero
		/// denominator before dividing.
		/// </summary>
		public PSMRational stPrintProgress;
		
		/// <summary>
		/// Reserve must stay 32 bytes to keep the native size.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 32 )]
		public byte[] Reserve;
	};

	/// <summary>
	/// プリンタ変更通知情報
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_PRINTERCHANGEDINFO
	{
		/// <summary>
		/// Both enums marshal as 4-byte ints.
		/// </summary>
		public PSM_PRINTERCHANGED_TYPE CompleteObject;		//!< 変更種別
		public PSM_PRINTERCHANGED_RESULT CompleteResult;	//!< 結果
		/// <summary>
		/// Number of elements that pstPrinterInfo points to; when it is 0, do not read the pointer.
		/// </summary>
		public uint unPrinterCount;							//!< プリンタ数
		/// <summary>
		/// Read element i at pstPrinterInfo + i * Marshal.SizeOf of PSM_PRINTERCHANGEDINFO_PRINTER.
		/// The memory belongs to the native side, so read it inside the callback.
		/// </summary>
		public nint pstPrinterInfo;							//!< PSM_PRINTERCHANGEDINFO_PRINTER 配列へのポインタ
	};

	/// <summary>
	/// プリンタ変更通知のプリンタ情報
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_PRINTERCHANGEDINFO_PRINTER
	{
		/// <summary>
		/// The whole element is 1088 bytes, (256+32+256)*2, which sets the stride used when walking
		/// the array.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
		public string szPrinterName;						//!< プリンタ名
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
		public string szPrinterSerialNo;					//!< シリアル番号
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
		public string szPrinterRename;						//!< 変更後のプリンタ名
	};

	/// <summary>
	/// プリンタ変更（結果）
	/// </summary>
	public enum PSM_PRINTERCHANGED_RESULT
	{
		/// <summary>
		/// Explicit values must match the native result codes.
		/// </summary>
		PSM_PRINTERCHANGED_COMPLETE_RESULT_SUCCESS = 0,	//!< 成功
		PSM_PRINTERCHANGED_COMPLETE_RESULT_FAILED = 1,	//!< 失敗
	}

	/// <summary>
	/// プリンタ変更（種別）
	/// </summary>
	public enum PSM_PRINTERCHANGED_TYPE
	{
		/// <summary>
		/// Explicit values must match the native change codes.
		/// </summary>
		PSM_PRINTERCHANGED_COMPLETE_REGISTER = 0,			//!< 登録
		PSM_PRINTERCHANGED_COMPLETE_UNREGISTER = 1,		//!< 登録解除
		PSM_PRINTERCHANGED_COMPLETE_RENAME = 2,			//!< 名前変更
		PSM_PRINTERCHANGED_COMPLETE_REPLACE = 3,			//!< 置き換え
	}
}
