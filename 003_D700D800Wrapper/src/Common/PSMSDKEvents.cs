/*
 * Declares the callback delegates that carry event, initialization, maintenance, print and
 * printer-change notices, and the structures each one receives. Each delegate is marked StdCall
 * and takes its info struct by ref, so the caller supplies a pointer to a struct laid out as
 * declared here. A delegate instance passed to native code must stay referenced from managed code
 * for as long as it may be called; otherwise the garbage collector can free it.
 */
using System.Runtime.InteropServices;
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;

namespace D700D800Wrapper.Common
{
    public class PSMSDKEvents
    {
        /// <summary>
        /// Progress as a fraction, nNumerator over nDenominator; for example 3 and 4 give 0.75.
        /// Check that nDenominator is not zero before dividing.
        /// </summary>
        public struct PSMRational
        {
            public int nNumerator;
            public int nDenominator;
        }

        /// <summary>
        /// NG is 0, so a zero-initialized completion info reads as NG.
        /// </summary>
        public enum PSM_COMPLETION : int
        {
            PSM_COMPLETION_NG = 0,
            PSM_COMPLETION_OK = 1,
        }

        /// <summary>
        /// No StructLayout attribute, so the C# default of sequential layout applies. EventTime is
        /// 64-bit, EventParameter is marshalled as exactly 8 ints and Reserve as 32 bytes.
        /// </summary>
        public struct PSM_EVENTINFO
        {
            public System.IntPtr PrinterHandle;
            public int EventCode;
            public int FatalErrorCode;
            public long EventTime;
            /// <summary>
            /// Each flag may also be PSM_FLAG_NOTIFY_ONLY (2), not only yes or no.
            /// </summary>
            public PSMSDKCommonDefines.PSM_FLAG IsEventOccurred;
            public PSMSDKCommonDefines.PSM_FLAG IsResetRequired;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public int[] EventParameter;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        public struct PSM_INITIALIZECOMPLETEINFO
        {
            public System.IntPtr PrinterHandle;
            /// <summary>
            /// A uint, while PSM_INITIALIZE_FLAG is ushort, so compare after casting, e.g.
            /// (uint)PSM_INIT_NOZZLECHECK, which is 4.
            /// </summary>
            public uint InitializeFlag;
            public PSM_COMPLETION Result;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        public struct PSM_MAINTENANCECOMPLETEINFO
        {
            public System.IntPtr PrinterHandle;
            public PSM_MAINTENANCEID MaintenanceID;
            public PSM_COMPLETION Result;
            public System.IntPtr Return; // PSMSDKCommonDefines.PSM_FIRMWARE_VERSION
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        /// <summary>
        /// A separate numbering from PSM_CLEANING: value 1 means nozzle check here but power
        /// cleaning there, so the two enums are not interchangeable.
        /// </summary>
        public enum PSM_MAINTENANCEID : int
        {
            PSM_MAINTENANCE_ID_CLEANING = 0,
            PSM_MAINTENANCE_ID_NOZZLECHECK = 1,
            PSM_MAINTENANCE_ID_AUTOCLEANING = 2,
            PSM_MAINTENANCE_ID_AUTONOZZLECHECK = 3,
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFYEVENT(ref PSM_EVENTINFO inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFYINITIALIZECOMPLETION(ref PSM_INITIALIZECOMPLETEINFO inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFYMAINTENANCECOMPLETION(ref PSM_MAINTENANCECOMPLETEINFO inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFYPRINTCOMPLETION(ref PSM_PRINTCOMPLETIONINFO inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFYPRINTCOMPLETION_EX(ref PSM_PRINTCOMPLETIONINFO_EX inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_NOTIFY_PRINTERCHANGED(ref PSM_PRINTERCHANGEDINFO inNotifyInfo);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void PSM_OPTIONAL_PRINT_DRAW(ref PSM_OPTIONAL_PRINT_DRAW_INFO inNotifyInfo);

        public struct PSM_OPTIONAL_PRINT_DRAW_INFO
        {
            public System.IntPtr pPrinterHandle;
            public System.IntPtr pDC;
            public uint nJobID;
            public uint nPrintID;
            public System.IntPtr pOptional; // PSM_OPTIONAL_PRINT_DRAW
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_PRINTCOMPLETIONINFO
        {
            public System.IntPtr PrinterHandle;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DocumentName;
            public uint Number;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        public struct PSM_PRINTCOMPLETIONINFO_EX
        {
            public System.IntPtr pPrinterHandle;
            public uint nJobID;
            public uint nPageID;
            /// <summary>
            /// Tells whether the notice concerns a job (0) or a print (1).
            /// </summary>
            public PSM_PRINT_COMPLETE_OBJECT eCompleteObject;
            public PSM_PRINT_COMPLETE_RESULT eCompleteResult;
            public PSMRational stPrintProgress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Reserve;
        }

        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PSM_PRINTERCHANGEDINFO
        {
            public PSM_PRINTERCHANGED_TYPE CompleteObject;
            public PSM_PRINTERCHANGED_RESULT CompleteResult;
            public uint unPrinterCount;
            /// <summary>
            /// Only a raw pointer is marshalled; the callback has to read the entries itself, for
            /// example with Marshal.PtrToStructure.
            /// </summary>
            public System.IntPtr pstPrinterInfo; // struct psm_registeredprinter
        }

        public enum PSM_PRINTERCHANGED_RESULT : int
        {
            PSM_PRINTERCHANGED_COMPLETE_RESULT_SUCCESS = 0,
            PSM_PRINTERCHANGED_COMPLETE_RESULT_FAILED = 1,
        }

        public enum PSM_PRINTERCHANGED_TYPE : int
        {
            PSM_PRINTERCHANGED_COMPLETE_REGISTER = 0,
            PSM_PRINTERCHANGED_COMPLETE_UNREGISTER = 1,
            PSM_PRINTERCHANGED_COMPLETE_RENAME = 2,
            PSM_PRINTERCHANGED_COMPLETE_REPLACE = 3,
        }

        public enum PSM_PRINT_COMPLETE_OBJECT : int
        {
            PSM_PRINT_COMPLETE_OBJECT_JOB = 0,
            PSM_PRINT_COMPLETE_OBJECT_PRINT = 1,
        }

        public enum PSM_PRINT_COMPLETE_RESULT : int
        {
            PSM_PRINT_COMPLETE_RESULT_SUCCESS = 0,
            PSM_PRINT_COMPLETE_RESULT_CANCEL = 1,
            PSM_PRINT_COMPLETE_RESULT_FAILED = 2,
            CANCELLED = PSM_PRINT_COMPLETE_RESULT_CANCEL,
        }
    }
}
