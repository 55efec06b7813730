using System;
using System.Runtime.InteropServices;
namespace D700D800Wrapper.Define.D8001000
{
	/// <summary>
	/// 完了レスポンス
	/// </summary>
	public enum PSM_COMPLETION
	{
		/// <summary>
		/// 失敗        
		/// </summary>
		PSM_COMPLETION_NG = 0,    
		/// <summary>
		/// 成功        
		/// </summary>
		PSM_COMPLETION_OK = 1     
	}

	/// <summary>
	/// エラー情報（優先度:低）
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_ERROR_NORMAL
	{
		/// <summary>
		/// 構造体のサイズ
		/// </summary>
		public uint StructureSize;
		/// <summary>
		/// エラーコード
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string SysErrorCode;
		/// <summary>
		/// エラーコード<br/>
		/// ※過去互換用
		/// </summary>
		public ushort ErrorCode;
		/// <summary>
		/// エラー発生日時
		/// </summary>
		public long ErrorDate;
		/// <summary>
		/// エラーメッセージ
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 561)]
		public string Message;
	};

	/// <summary>
	/// エラー情報（優先度:中）
	/// </summary>
	public struct PSM_ERROR_FATAL
	{
		/// <summary>
		/// 構造体のサイズ
		/// </summary>
		public uint StructureSize;
		/// <summary>
		/// エラーコード
		/// </summary>
		public ushort ErrorCode;
		/// <summary>
		/// エラー発生日時
		/// </summary>
		public long ErrorDate;
	};

	/// <summary>
	/// ファームウェアの状態
	/// </summary>
	public enum PSM_FIRMWARE_VERSION
	{
		/// <summary>
		/// 不明
		/// </summary>
		PSM_FIRMWARE_VERSION_UNKNOWN = -1,
		/// <summary>
		/// 同一
		/// </summary>
		PSM_FIRMWARE_VERSION_SAME = 0,
		/// <summary>
		/// 旧
		/// </summary>
		PSM_FIRMWARE_VERSION_OLD,
		/// <summary>
		/// 新
		/// </summary>
		PSM_FIRMWARE_VERSION_NEW
	}

	/// <summary>
	/// フラグ
	/// </summary>
	public enum PSM_FLAG
	{
		/// <summary>
		/// いいえ
		/// </summary>
		PSM_FLAG_NO = 0,
		/// <summary>
		/// はい
		/// </summary>
		PSM_FLAG_YES = 1,
		/// <summary>
		/// 通知のみ
		/// </summary>
		PSM_FLAG_NOTIFY_ONLY
	}
	/// <summary>
	/// The heater mode is kept as a plain int rather than PSM_HEATERCONTROL, so any value the
	/// native side returns passes through unchecked.
	/// </summary>
	public struct PSM_INFO_HEATERCONTROL
	{
		/// <summary>
		/// 自動ヒーター制御モード<br/>
		/// <see cref="PSM_HEATERCONTROL"/>
		/// </summary>
		public int eHeaterControl;
	};

	/// <summary>
	/// インク情報（照会結果）
	/// </summary>
	public struct PSM_INFO_INKCARTRIDGE
	{
		/// <summary>
		/// インク容量(0～100)<br/>
		/// インクインジケータ表示値<br/>
		/// ※取得不可の場合は、-1が入る。
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public int[] InkRemainingAmount;
	};

	/// <summary>
	/// メンテナンスタンク情報（照会結果）
	/// </summary>
	public struct PSM_INFO_MAINTENANCETANK
	{
		/// <summary>
		/// 交換年月日(取得不可時は-1)
		/// </summary>
		public int MaintenanceTank;
	};

	/// <summary>
	/// 用紙情報
	/// <br/>
	/// PSM_INFO_ID_PAPER
	/// </summary>
	public struct PSM_INFO_PAPER
	{
		/// <summary>
		/// 用紙の種類<br/>
		/// <see cref="PSM_PAPERPRODUCT"/>
		/// </summary>
		public int PaperType;           
		/// <summary>
		/// 用紙の残り<br/>
		/// ロールの残量(cm)を返却する。1cm単位。<br/>
		/// ※取得不可の場合は、-1が入る。
		/// </summary>
		public int PaperRemaining;       
		/// <summary>
		/// 用紙幅<br/>
		/// 用紙幅（mm単位）<br/>
		/// カットシートの場合はカット紙の幅。<br/>
		/// ロールの場合は現在セットしているロールの幅で返す<br/>
		/// ※取得不可の場合は、-1が入る。
		/// </summary>
		public int PaperWidth;           
	}

	/// <summary>
	/// 用紙の種類文字列付き<br/>
	/// PSM_INFO_ID_PACK1
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_INFO_PAPER_2
	{
		/// <summary>
		/// 用紙の種類<br/>
		/// <see cref="PSM_PAPERPRODUCT"/>
		/// </summary>
		public int PaperType;
		/// <summary>
		/// 用紙の残り<br/>
		/// ロールの残量(cm)を返却する。1cm単位。<br/>
		/// ※取得不可の場合は、-1が入る。
		/// </summary>
		public int PaperRemaining;
		/// <summary>
		/// 用紙幅<br/>
		/// 用紙幅（mm単位）<br/>
		/// カットシートの場合はカット紙の幅。<br/>
		/// ロールの場合は現在セットしているロールの幅で返す<br/>
		/// ※取得不可の場合は、-1が入る。
		/// </summary>
		public int PaperWidth;
		/// <summary>
		/// 用紙の種類を示す文字列を返す。
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst = 64)]
		public string PaperTypeName;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] Reserve;
	}

	/// <summary>
	/// プリンタ情報（照会結果）
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_INFO_PRINTER
	{
		/// <summary>
		/// プリンタモデル名(PrinterName)
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string ModelName;
		/// <summary>
		/// 製造番号(SerialNumber)
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string SerialNumber;
	};

	/// <summary>
	/// プリンタ寿命検知情報（照会結果）
	/// </summary>
	public struct PSM_INFO_PRINTER_LIFE
	{
		/// <summary>
		/// プリンタの寿命検知フラグ<br/>
		/// ※寿命検知設定を行っていないプリンタの場合は常に0。<br/>
		/// <see cref="PSM_FLAG"/>
		/// </summary>
		public PSM_FLAG nIsPrinterLifeEnd;
	};

	/// <summary>
	/// 印字総数情報
	/// </summary>
	public struct PSM_INFO_TOTALNUMBERPRINT
	{
		/// <summary>
		/// 印字総数
		/// </summary>
		public uint TotalNumberPrint;
	};

	/// <summary>
	/// 初期化完了通知情報
	/// </summary>
	public struct PSM_INITIALIZECOMPLETEINFO
	{
		/// <summary>
		/// PrinterHandle
		/// </summary>
		public nint PrinterHandle;
		/// <summary>
		/// 終了を通知した初期化モード
		/// <para> </para>
		/// <see cref="PSM_INITIALIZE_FLAG"/>
		/// </summary>
		public uint InitializeFlag;
		/// <summary>
		/// 実行結果
		/// <para> </para>
		/// <see cref="PSM_COMPLETION"/>
		/// </summary>
		public PSM_COMPLETION Result;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;

	};

	/// <summary>
	/// 初期化フラグ
	/// </summary>
	public enum PSM_INITIALIZE_FLAG : ushort
	{
		/// <summary>
		/// 標準初期化が行われる。<br/>
		/// 処理が開始する直前に、プリンタの初期化が行われる。
		/// </summary>
		PSM_INIT_STANDARD                           = 0x0000,
		/// <summary>
		/// ノズルチェックが行われない。<br/>
		/// この初期化が指定された場合、ノズルチェックは行われない。
		/// </summary>
		PSM_INIT_PREPAREPRINT_NOZZLECHECK_OFF           = 0x0002,
		/// <summary>
		/// ノズルチェックが行われる。<br/>
		/// この初期化が指定された場合、必ずノズルチェックが行われる。
		/// </summary>
		PSM_INIT_PREPAREPRINT_NOZZLECHECK_ON = 0x0004,
	}

	/// <summary>
	/// インクID
	/// </summary>
	public enum PSM_INK_ID
	{
		/// <summary>
		/// イエロー
		/// </summary>
		PSM_INK_ID_YELLOW                      = 0,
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
	/// メンテナンス完了情報
	/// </summary>
	public struct PSM_MAINTENANCECOMPLETEINFO
	{
		/// <summary>
		/// PrinterHandle
		/// </summary>
		public nint PrinterHandle;
		/// <summary>
		/// メンテナンスID<br/>
		/// <see cref="PSM_MAINTENANCEID"/>
		/// </summary>
		public PSM_MAINTENANCEID MaintenanceID;
		/// <summary>
		/// 完了レスポンス<br/>
		/// ヘッドクリーニング、ノズルチェック：	0… NG,1… OK<br/>
		/// 上記以外：戻り値が返却されます<br/>
		/// <see cref="PSM_COMPLETION"/>
		/// </summary>
		public PSM_COMPLETION Result;
		/// <summary>
		/// 戻り値情報ポインタ<br/>
		/// <see cref="PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK"/>
		/// </summary>
		public nint Return;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;
	};

	/// <summary>
	/// 自動クリーニング
	/// <br/>
	/// PSM_MAINTENANCE_ID_AUTOCLEANING
	/// </summary>
	public struct PSM_MAINTENANCE_AUTOCLEANING
	{
		/// <summary>
		/// 構造体サイズ
		/// </summary>
		public uint unStructureSize;
		/// <summary>
		/// メンテナンス自動実行タイミング<br/>
		/// <see cref="PSM_AUTOCLEANING_TYPE"/>
		/// </summary>
		public PSM_AUTOCLEANING_TYPE eCleaningType;
	};

	/// <summary>
	/// クリーニング種別
	/// </summary>
	public struct PSM_MAINTENANCE_CLEANING
	{
		/// <summary>
		/// <see cref="PSM_CLEANING"/>
		/// </summary>
		public PSM_CLEANING CleaningType;
	};

	/// <summary>
	/// ノズルチェック
	/// </summary>
	public struct PSM_MAINTENANCE_NOZZLECHECK
	{
		/// <summary>
		/// 構造体サイズ
		/// </summary>
		public uint unStructureSize;
		/// <summary>
		/// 印刷経路
		/// <para> </para>
		/// <see cref="PSM_PAPERSOURCE_TYPE"/>
		/// </summary>
		public PSM_PAPERSOURCE_TYPE ePaperSource;
	};

	/// <summary>
	/// ノズルチェックの戻り値
	/// <br/>
	/// PSM_MAINTENANCE_ID_AUTONOZZLECHECK
	/// </summary>
	public struct PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK
	{
		/// <summary>
		/// Head部ノズルチェック
		/// <br/>
		/// PSM_NOZZLECHECK
		/// </summary>
		public PSM_NOZZLECHECK Head;
	};

	/// <summary>
	/// ノズルチェックの戻り値
	/// </summary>
	public enum PSM_NOZZLECHECK
	{
		/// <summary>
		/// OK
		/// </summary>
		PSM_NOZZLECHECK_OK = 0,
		/// <summary>
		/// NG
		/// </summary>
		PSM_NOZZLECHECK_NG,
		/// <summary>
		/// 不明
		/// </summary>
		PSM_NOZZLECHECK_UNKNOWN
	};

	/// <summary>
	/// オプション描画情報
	/// </summary>
	public struct PSM_OPTIONAL_PRINT_DRAW_INFO
	{
		/// <summary>
		/// PSMPrinterHandle
		/// </summary>
		public nint pPrinterHandle;
		/// <summary>
		/// プリンタドキュメントコンテキスト
		/// </summary>
		public nint pDC;
		/// <summary>
		/// ジョブID
		/// </summary>
		public uint nJobID;
		/// <summary>
		/// 印刷ID
		/// </summary>
		public uint nPrintID;
		/// <summary>
		/// オプション情報ポインタ
		/// </summary>
		public nint pOptional;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;
	};

	/// <summary>
	/// 用紙の種類
	/// </summary>
	public enum PSM_PAPERPRODUCT
	{
		/// <summary>
		/// 不明
		/// </summary>
		PSM_PAPERPRODUCT_UNKNOWN      = -1
	}

	/// <summary>
	/// 印刷経路
	/// </summary>
	public enum PSM_PAPERSOURCE_TYPE
	{
		/// <summary>
		/// ロール
		/// </summary>
		PSM_PAPERSOURCE_ROLL           = 541,
		/// <summary>
		/// 給紙カセット 
		/// </summary>
		PSM_PAPERSOURCE_ASF            = 0x0102,
		/// <summary>
		/// 手差し
		/// </summary>
		PSM_PAPERSOURCE_MANUAL					= 0x0111,
		/// <summary>
		/// Names 020 tests: the first source is the roll, the other one (Roll2) the paper cassette.
		/// </summary>
		PSM_PAPERSOURCE_TYPE_PAPER_ROLL1 = PSM_PAPERSOURCE_ROLL,
		PSM_PAPERSOURCE_TYPE_PAPER_ROLL3 = PSM_PAPERSOURCE_ASF
	}

	/// <summary>
	/// 印刷完了情報
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_PRINTCOMPLETIONINFO
	{
		/// <summary>
		/// PrinterHandle
		/// </summary>
		public nint PrinterHandle;
		/// <summary>
		/// ジョブ名
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
		public string DocumentName;
		/// <summary>
		/// 印刷番号
		/// </summary>
		public uint Number;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;
	};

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

	/// <summary>
	/// イメージソース
	/// </summary>
	public enum PSM_PRINT_IMAGE_SOURCE
	{
		/// <summary>
		/// スプール処理
		/// </summary>
		PSM_PRINT_IMAGE_SOURCE_FILE = 0,
		/// <summary>
		/// RIP処理
		/// </summary>
		PSM_PRINT_IMAGE_SOURCE_STREAM,
	}

	/// <summary>
	/// 登録プリンタ情報
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_REGISTEREDPRINTER
	{
		/// <summary>
		/// プリンタ名
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
		public string szPrinterName;
		/// <summary>
		/// モデル名
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string szModelName;
		/// <summary>
		/// シリアル番号
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string szSerialNo;
		/// <summary>
		/// USBプリンタID
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string szUSBID;
		/// <summary>
		/// 予約
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Reserve;
	};

	/// <summary>
	/// プリンタの登録フラグ
	/// </summary>
	[Flags]
	public enum PSM_REGISTERPRINTER_TYPE : ushort
	{
		/// <summary>
		/// プリンタの固定化を行う
		/// </summary>
		PSM_REGISTERPRINTER_PRINTERNAME_FIX    = 0x0001
	}

	/// <summary>
	/// 戻りボタン識別子<br/>
	/// psm_replybutton
	/// </summary>
	public enum PSM_REPLY_BUTTON
	{
		/// <summary>
		/// ボタン１
		/// </summary>
		PSM_REPLY_BUTTON_1 = 1,
		/// <summary>
		/// ボタン２
		/// </summary>
		PSM_REPLY_BUTTON_2,
		/// <summary>
		/// ボタン３
		/// </summary>
		PSM_REPLY_BUTTON_3,
		/// <summary>
		/// ボタン４
		/// </summary>
		PSM_REPLY_BUTTON_4,
	} ;

}
