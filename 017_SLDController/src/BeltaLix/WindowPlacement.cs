/*
 * Saves a WPF window's placement as an XML string and restores it from one. Each extension method
 * takes the window's native handle and passes it to a private overload. That overload reads or
 * writes a WINDOWPLACEMENT through NativeMethods1, using the one XmlSerializer that both
 * directions share. Restoring does nothing on empty text or on XML that fails to parse, and a
 * window saved minimized comes back in its normal state.
 */
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Security;

namespace BeltaLix
{    
    public static class WindowPlacement
    {
        public static void SetPlacement(this Window window, string placementXml)
        {
            // WindowInteropHelper.Handle is zero until WPF has created the native window, so this
            // has an effect only after that point.
            SetPlacement(new WindowInteropHelper(window).Handle, placementXml);
        }

        public static string GetPlacement(this Window window)
        {
            return GetPlacement(new WindowInteropHelper(window).Handle);
        }

        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;        
        static readonly Encoding encoding = new UTF8Encoding();
        static readonly XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        static void SetPlacement(IntPtr windowHandle, string placementXml)
        {
            if (string.IsNullOrEmpty(placementXml))
            {
                return;
            }

            byte[] xmlBytes = encoding.GetBytes(placementXml);

            try
            {
                WINDOWPLACEMENT placement;
                using (MemoryStream memoryStream = new MemoryStream(xmlBytes))
                {
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(memoryStream);
                }

                // The length comes from the struct's marshaled size and the flags are cleared, so
                // whatever the XML held for these two fields is not used.
                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                // Show command 2 (minimized) becomes 1 (normal), so a window saved while minimized
                // does not reopen minimized; any other value passes through unchanged.
                placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
                NativeMethods1.SetWindowPlacement(windowHandle, ref placement);
            }
            catch (InvalidOperationException)
            {
                // Parsing placement XML failed. Fail silently.
            }
        }

        static string GetPlacement(IntPtr windowHandle)
        {
            NativeMethods1.GetWindowPlacement(windowHandle, out var placement);
            MemoryStream memoryStream = null;
            try
            {                
                memoryStream = new MemoryStream();   
                using(XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    serializer.Serialize(xmlTextWriter, placement);
                    byte[] xmlBytes = memoryStream.ToArray();
                    return encoding.GetString(xmlBytes);
                }
            }
            finally
            {
                if (memoryStream != null)
                {                                       
                    memoryStream.Dispose();
                }
            }
        }
    }    
}
