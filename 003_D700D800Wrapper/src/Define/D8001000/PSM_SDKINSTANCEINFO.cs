/*
 * Declares two blittable-style layouts for exchanging data with the PSM SDK: a sequential,
 * Unicode-marshaled startup record with fixed inline buffers, and a language record holding a size
 * field and an LCID.
 */
namespace D700D800Wrapper.Define.D8001000
{
    /// <summary>
    /// SDK起動情報
    /// PDLHANDLE.pInpraInfoAddress
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public struct PSM_SDKINSTANCEINFO
    {
        /// <summary>
        /// ByValTStr reserves 16 Unicode characters inline, including the terminator, so at most 15
        /// survive marshaling.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 16)]
        public string SDKVersion;              //  *16 =PsmSDKのバージョンfor√(予約)
        public PSM_NOTIFY_PRINTERCHANGED pNotifyPrinterChanged;  //  *pNotifyPrinterChanged = プリンターステータス変更時コールバック要求ポインター
        public uint FunctionBit;                //  = PsmSDKの機能を管理対象プリンターの機能から判断してBITを確保しておく(定義はSdkdef.hを参照)
        public uint TargetPrintersBit;          //  = 選択されているプリンターの数(実装見送り)
        /// <summary>
        /// The managed array must have exactly 28 elements, or marshaling fails.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] Reserve;                 //  *28 = 予約
    };


    /// <summary>
    /// PsmGetInfo(PSM_SYSINFO_ID_LCID)
    /// </summary>
    public struct PSM_SYSINFO_LANGUAGE
    {
        /// <summary>
        /// Both fields are 4 bytes, so the size is 4 + 4 = 8.
        /// </summary>
        public uint StructureSize;       //  = sizeof(PSM_SYSINFO_LANGUAGE)
        public int lcid; //  言語情報
    };
}
