/*
 * Declares plain data types for the D700 interface: geometry structs, two small enums and two
 * error-history records. The field order of each record is the memory layout the marshaller
 * copies.
 */
using System.Runtime.InteropServices;

namespace D700D800Wrapper.Define.D700
{
    public struct PSMPoint
    {
        public int nX;
        public int nY;
    }
    public struct PSMSize
    {
        public int nWidth;
        public int nHeight;
    }
    public struct PSMRect
    {
        public int nLeft;
        public int nTop;
        public int nRight;
        public int nBottom;
    }
    public struct PSMRational
    {
        public int nNumerator;
        public int nDenominator;
    }
    public enum PSM_CANCELJOB_TYPE
    {
        PSM_CANCELJOB_IMMEDIATELY = 0,
        PSM_CANCELJOB_UNPRINTED = 1
    }

    public enum PSM_COMPLETION
    {
        PSM_COMPLETION_NG =0,
        PSM_COMPLETION_OK =1
    }
 
    /// <summary>
    /// There is no StructLayout attribute, but C# structs default to sequential layout. ErrorCode
    /// sits at offset 4 and ErrorDate aligns to offset 8, which gives 16 bytes.
    /// </summary>
    public struct PSM_ERROR_FATAL
    {
        public uint StructureSize;
        public ushort ErrorCode;
        public long ErrorDate;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct PSM_ERROR_NORMAL
    {
        public uint StructureSize;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string SysErrorCode;
        public ushort ErrorCode;
        public long ErrorDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 561)]
        public string Message;
    }
}
