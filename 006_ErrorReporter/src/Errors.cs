using System;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace ErrorReporter
{
    /// <summary>
    /// class to record errors
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// method to record errors
        /// </summary>
        public static void FileError(string errortype, string error, string message, bool alert)
        {
            // The alert flag is ignored, and the text passes where the three-argument overload
            // expects a version.
            FileError(errortype, error, message);
        }
        /// <summary>
        /// method to file an error
        /// </summary>
        /// <param name="errortype">ERR or WARN</param>
        /// <param name="error">Error message</param>
        /// <param name="message">User friendly message</param>
        /// <param name="version">version of calling application</param>
        public static void FileError(string errortype, string error, string message, string version)
        {
            // Joins the two texts as "message: error" before reporting.
            ReportError2Web(errortype, message + ": " + error, version);
        }
        /// <summary>
        /// report error
        /// </summary>
        public static void FileError(string errortype, string error, string version)
        {
            ReportError2Web(errortype, error, version);
        }
        /// <summary>
        /// report error
        /// </summary>
        public static void ReportError(string errortype, string message, string version)
        {
            ReportError2Web(errortype, message, version);
        }
        /// <summary>
        /// Every reporting overload ends here, and this body records nothing.
        /// </summary>
        public static void ReportError2Web(string errortype, string message, string version)
        {
            // no longer send data to web as daily keep alive has been removed
        }
        /// <summary>
        /// static parameters to populate the user names and lab for web enquiries
        /// </summary>
        public static string UserName { get; set; } = string.Empty;
        /// <summary>
        /// These identifiers start empty and are only set by callers.
        /// </summary>
        public static string LabName { get; set; } = string.Empty;
        public static Guid MyGuid { get; set; } = Guid.Empty;
    }
}
