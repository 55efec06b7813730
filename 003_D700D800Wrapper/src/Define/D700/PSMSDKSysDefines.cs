using System;
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D700
{
	/// <summary>
	/// システム情報取得
	/// </summary>
	public enum PSM_SYSINFO_ID
	{
		/// <summary>
		/// ログ
		/// <para> </para>
		/// sysinfo param:<see cref="PSM_SYSINFO_LOG"/>
		/// </summary>
		PSM_SYSINFO_ID_LOG                     = 0,

		/// <summary>
		/// 言語情報IDを返す
		/// <para> </para>
		/// sysinfo param:<see cref="PSM_SYSINFO_LANGUAGE"/>
		/// </summary>
		PSM_SYSINFO_ID_LCID

	}

	/// <summary>
	/// 言語情報
	/// </summary>
	public struct PSM_SYSINFO_LANGUAGE
	{
		/// <summary>
		/// 構造体のサイズ
		/// </summary>
		public uint StructureSize;
		/// <summary>
		/// 言語ID
		/// </summary>
		public int lcid;
	};

	/// <summary>
	/// LOG取得用有効フラグ
	/// </summary>
	[Flags]
	public enum PSM_LOGTYPE : ushort
	{
		/// <summary>
		/// SYSLOGを取得する
		/// </summary>
		PSM_LOG_SYSLOG                         = 0x0001,
		/// <summary>
		/// SYSDATALOGを取得する
		/// </summary>
		PSM_LOG_SYSDATA                        = 0x0002,
		/// <summary>
		/// PRINTDATALOGを取得する
		/// </summary>
		PSM_LOG_PRINTDATA                      = 0x0004,
		/// <summary>
		/// OSINFOLOGを取得する
		/// </summary>
		PSM_LOG_OSINFO                         = 0x0008,
		/// <summary>
		/// PRINTERINFOLOGを取得する
		/// </summary>
		PSM_LOG_PRINTERINFO                    = 0x0010,
	}

	/// <summary>
	/// LOG取得情報
	/// </summary>
	[StructLayout( LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PSM_SYSINFO_LOG
	{
		/// <summary>
		/// 構造体のサイズ
		/// </summary>
		public uint StructureSize;
		/// <summary>
		/// ログ種類
		/// <para> </para>
		/// <see cref="PSM_LOGTYPE"/>
		/// </summary>
		public ushort LogTypeBits;
		/// <summary>
		/// 保存先最上部ディレクトリ
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst = 260)]
		public string SavePATH;
	}
}
