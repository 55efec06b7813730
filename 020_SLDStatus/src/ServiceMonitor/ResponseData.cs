/*
 * Holds the status server address, its port and whether it is active.
 */
using System.Collections.Concurrent;

namespace SLDStatus.ServiceMonitor
{
    public class ResponseData
    {
        public string StatusServer { get; set; }
        public int StatusPort { get; set; }
        public bool IsActive { get; set; }
    }
}
