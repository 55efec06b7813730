using System;
using System.Runtime.InteropServices;

namespace BeltaLix
{
    /// <summary>
    /// The Win32 WINDOWPLACEMENT structure; public fields so that XmlSerializer writes and reads it.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }
}
