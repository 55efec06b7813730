/*
 * Event data holding a URL, a port and an active flag as public fields.
 */
using System;

namespace GrpcServerLibrary
{
    public class SldResponse : EventArgs
    {
        public string url;
        public int port;
        public bool isActive;
    }
}
