using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BrariVex
{
    /// <summary>
    /// Provides methods for accessing system-level directory information.
    /// </summary>
    /// <remarks>The SystemDirectory class contains static methods that interact with underlying system APIs to
    /// retrieve information about system directories. All methods are thread-safe as they do not modify shared state.
    /// Use these methods when you need reliable access to standard system paths that may vary across operating systems
    /// or configurations.</remarks>
    public static class SystemDirectory
    {
        /// <summary>
        /// The ANSI charset means that the path is marshalled as an ANSI string.
        /// </summary>
        [DllImport("mscms.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool GetColorDirectory(string pMachineName, StringBuilder pBuffer, ref uint pdwSize);

        /// <summary>
        /// Retrieves the path of the color directory for the local machine.
        /// </summary>
        /// <remarks>The returned path is determined by the system's color management configuration. Ensure the application has sufficient permissions to access the system's color management resources.</remarks>
        /// <returns>A string containing the absolute path to the color directory if successful; otherwise, null if the directory cannot be retrieved.</returns>
        public static String GetColorDirectory()
        {
            // 128 characters is the starting capacity; a longer path makes the API call fail, and
            // the method then returns null.
            var buffer = new StringBuilder("", 128);
            uint size = 128;

            // A null machine name asks for the local machine.
            if (GetColorDirectory(null!, buffer, ref size))
            {
                return buffer.ToString();
            }
            else
            {
                // Callers must check for null despite the non-nullable return type.
                return null!;
            }
        }
    }
}
