/*
 * Holds an error report laid out sequentially for interop, with every string field marshaled as a
 * BSTR: an event id, an error id, three message lines, a button count with four button labels, an
 * auto-recovery value and a comment.
 */
using System.Runtime.InteropServices;

namespace BrariVex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ErrorInfo
    {
        public int EventID;
        [MarshalAs(UnmanagedType.BStr)]
        public string ErrorID;
        [MarshalAs(UnmanagedType.BStr)]
        public string Message1;
        [MarshalAs(UnmanagedType.BStr)]
        public string Message2;
        [MarshalAs(UnmanagedType.BStr)]
        public string Message3;

        public uint NumberOfButton;
        [MarshalAs(UnmanagedType.BStr)]
        public string ButtonString1;
        [MarshalAs(UnmanagedType.BStr)]
        public string ButtonString2;
        [MarshalAs(UnmanagedType.BStr)]
        public string ButtonString3;
        [MarshalAs(UnmanagedType.BStr)]
        public string ButtonString4;

        public uint AutoRecovery; 

        [MarshalAs(UnmanagedType.BStr)]
        public string Comment;
    }
}
