/*
 * Declares the delegate types and event arguments that FilePoller raises, plus the folder names
 * its scan skips.
 */
using System.Collections.Concurrent;

namespace Poller
{
    public class PollerSettings
    {
        public delegate void ErrorNotify(object sender, string message);
        public delegate void FileNotify(object sender, FileEventArgs FileArgs);
        public delegate void FileRequest(object sender, FileEventArgs printJob);

        public class FileEventArgs : EventArgs
        {
            public readonly Guid SourceMinilabId;
            /// <summary>
            /// A ConcurrentBag keeps no insertion order, so listeners cannot rely on folder order.
            /// </summary>
            public readonly ConcurrentBag<string> FolderNames = new ConcurrentBag<string>();
            public FileEventArgs(Guid minilab, string folder)
            {
                SourceMinilabId = minilab; Folder = folder;
            }

            /// <summary>
            /// FilePoller never sets this, so it stays false from there.
            /// </summary>
            public bool Copied;
            public string Folder;
        }
    }

    public static class FolderNames
    {
        /// <summary>
        /// These names are matched case-insensitively, so such folders never count toward a total.
        /// </summary>
        public const string JobsPrinting = @"JOBS.PRINTING";
        public const string OrdersProcessed = @"Orders.Processed";
    }
}
