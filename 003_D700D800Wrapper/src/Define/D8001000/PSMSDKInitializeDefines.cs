/*
 * Holds the printer status wrapper and a printing-progress struct whose fields and layout match
 * the D700 PSM_PRINTING_INFO.
 */
using System;
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D8001000
{
	public struct	PSM_PRINTERSTATUS
	{
		public PSM_STATUS Status;	//!< プリンタステータス
	};
	public struct	PSM_PRINTING_INFO
	{
		public nint pPrinterHandle;
		public int nSDKTotal;
		public int nInSpooler;												//!< Spooler にKickされているPrintが0の時、ステータス値を参考情報として使用可
		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 32 )]
		public byte[] Reserve;											//!< 予約
	};
}
