using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;
using XmlLibrary;

namespace SLDConnector;

/// <summary>
/// Field order follows the Win32 RECT layout, and public fields let XmlSerializer write them.
/// </summary>
[Serializable]
public struct RECT
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    public RECT(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}

#nullable disable
/// <summary>
///     Functions for setting and getting the placement of a Window.
/// </summary>
public static class WindowPlacement
{
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;

    private static readonly Encoding encoding = new UTF8Encoding();

    /// <summary>
    /// Built once and reused, because constructing an XmlSerializer is costly.
    /// </summary>
    private static readonly XmlSerializer serializer = new(typeof(WINDOWPLACEMENT));

    /// <summary>
    ///     Sets the placement of a window, given its handle and the placement.
    /// </summary>
    private static void SetPlacement(nint windowHandle, string placementXml)
    {
        // Null or empty means nothing was saved, so the window keeps its current placement.
        if (string.IsNullOrEmpty(placementXml))
        {
            return;
        }

        var xmlBytes = encoding.GetBytes(placementXml);
        // Malformed XML makes Deserialize throw InvalidOperationException, caught below, which
        // leaves the window unchanged.
        try
        {
            WINDOWPLACEMENT placement;
            using (var memoryStream = new MemoryStream(xmlBytes))
            {
                placement = (WINDOWPLACEMENT) serializer.Deserialize(memoryStream);
            }

            // The size comes from the struct itself rather than from the XML, and any stored flags
            // are dropped.
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            placement.flags = 0;
            // A window saved while minimized reopens in its normal state.
            placement.showCmd = placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd;
            NativeMethods1.SetWindowPlacement(windowHandle, ref placement);
        }
        catch (InvalidOperationException)
        {
            // Parsing placement XML failed. Fail silently.
        }
    }

    /// <summary>
    ///     Retrieves a Placement and convert to a string that contains the XML structure
    /// </summary>
    /// <param name="windowHandle"></param>
    /// <returns>A string that contains the Placement XML structure</returns>
    private static string GetPlacement(nint windowHandle)
    {
        var placement = new WINDOWPLACEMENT();
        NativeMethods1.GetWindowPlacement(windowHandle, out placement);
        MemoryStream memoryStream = null;
        try
        {
            memoryStream = new MemoryStream();
            using var writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
            serializer.Serialize(writer, placement);
            var xmlBytes = memoryStream.ToArray();
            return encoding.GetString(xmlBytes);
        }
        finally
        {
            memoryStream?.Dispose();
        }
    }

    /// <summary>
    ///     Sets the placement for a WPF's Window by a given string
    /// </summary>
    /// <param name="window"></param>
    /// <param name="placementXml">A string wit a valid placement placementXml, format that contains placementXml structure as the parameter</param>
    public static void SetPlacement(this Window window, string placementXml)
    {
        // Handle is zero until the window's source is initialized, so call this from
        // SourceInitialized or later.
        SetPlacement(new WindowInteropHelper(window).Handle, placementXml);
    }

    /// <summary>
    ///     Retrieves a Placement and convert to a string that contains the XML structure
    /// </summary>
    public static string GetPlacement(this Window window)
    {
        // Gives a zero handle before the window's source is initialized, so read this while the
        // window is still open.
        return GetPlacement(new WindowInteropHelper(window).Handle);
    }
}
