using System.Runtime.InteropServices;

namespace SLDConnector;

/// <summary>
/// Win32 POINT, used by WINDOWPLACEMENT.
/// </summary>
[Serializable]
public struct POINT
{
    public int X;
    public int Y;
}

/// <summary>
/// Win32 WINDOWPLACEMENT; public fields so that XmlSerializer writes them.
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

internal static class NativeMethods1
{
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool SetWindowPlacement(nint hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool GetWindowPlacement(nint hWnd, out WINDOWPLACEMENT lpwndpl);
}
