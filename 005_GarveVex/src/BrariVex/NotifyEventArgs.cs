/*
 * Carries one printer event to subscribers: its id and time, the printer handle, name and model,
 * the event and fatal codes, the PSM flags, and the event's integer parameters.
 */
using System;
using D700D800Wrapper.Common;
using BeltaLix.Data;

namespace BrariVex
{
    /// <summary>
    /// Used by Print Status Monitor
    /// </summary>
    public class NotifyEventArgs : EventArgs
    {
        public Guid id;
        public Int64 EventTime;

        public IntPtr PrinterHandle;
        public String PrinterName;
        public PrinterModelEnum ModelEnum;

        public Int32 EventCode;
        public PSMSDKCommonDefines.PSM_FLAG EventOccurred;
        public Int32 FatalEventCode;
        public PSMSDKCommonDefines.PSM_FLAG ResetRequired;
        public Int32[] EventParameter = null!;
    }
}
