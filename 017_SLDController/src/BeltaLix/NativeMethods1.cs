/*
 * Imports two user32 functions that copy a WINDOWPLACEMENT to or from a window handle, each
 * returning a Win32 BOOL marshalled to bool.
 */
using System;
using System.Runtime.InteropServices;

namespace BeltaLix
{
    /// <summary>
    /// The user32 window placement functions that WindowPlacement calls.
    /// </summary>
    internal static class NativeMethods1
    {
        /// <summary>
        /// The structure goes in by reference for input only; false means Windows did not apply it.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Windows fills the structure on success; on false its contents should not be used.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);
    }
}
