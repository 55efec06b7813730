/*
 * Declares the P/Invoke surface of a native printer SDK: each static extern method forwards a call
 * to an exported C function and returns that function's PSMERROR result unchanged. Several managed
 * methods bind the same export, such as PSM_GetPrinterInformation, PSM_GetPrinterInformationEx,
 * PSM_PrintRequest and PSM_PerformMaintenance. Each one fixes a different struct, array or pointer
 * type for the variable parameter, so the marshaller knows what to copy in or out. Printer
 * handles, job IDs and buffers obtained from one call are passed as plain values to later calls.
 * The class keeps no state of its own.
 */
using System;
using System.Runtime.InteropServices;
using D700D800Wrapper.Define.D8001000;
using PSM_SDKVERSIONINFO = D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_SDKVERSIONINFO;
using PSM_SYSINFO_LOG = D700D800Wrapper.Define.D700.PSM_SYSINFO_LOG;

namespace D700D800Wrapper.D1000
{
    /// <summary>
    /// Internal, so only code in this assembly can call the native functions directly; all of its
    /// members are static.
    /// </summary>
    internal static class PSM_SDKD1000
    {
        /// <summary>
        /// Names the library that every DllImport in this class loads. It is resolved by name on
        /// the first call. If the library cannot be found, that call throws DllNotFoundException.
        /// If an export is absent, EntryPointNotFoundException is raised on the first call to that
        /// method.
        /// </summary>
        const string sMivolixPsmSdkDLLName = "MIVOLIX_PSM_SDK.dll";
        const string sPsmSdkDLLName = "PSM_SDK.dll";
        /// <summary>
        /// A public const string is copied into the calling code when that code compiles, so
        /// callers see a new value only after they are rebuilt.
        /// </summary>
        public const string PSM_INTERFACE_VERSION = "2.0.6.0";

        /// <summary>
        /// Cdecl means the caller pops the arguments, which matches the calling convention declared
        /// for the native exports. CharSet.Unicode together with LPWStr passes the printer name as
        /// a null-terminated UTF-16 string.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_OpenPrinter",
            CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] string inPrinterName, ref IntPtr outPrinterHandle
            , [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYEVENT inNotifyEventProc
            , [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYPRINTCOMPLETION inNotifyPrintCompleteProc
            , [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYMAINTENANCECOMPLETION inNotifyMaintenanceCompleteProc
            , [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYINITIALIZECOMPLETION inNotifyInitializeCompleteProc);

        /// <summary>
        /// Takes the handle returned by PSM_OpenPrinter. The managed side does not free or track
        /// that handle.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_ClosePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ClosePrinter(IntPtr inPrinterHandle);

        /// <summary>
        /// The struct is passed by reference, so the fields the native code writes are visible to
        /// the caller after the call returns.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetSDKVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetSDKVersion(ref PSM_SDKVERSIONINFO outSDKVersion);
 
        /// <summary>
        /// Fills the caller's PSM_PRINTERSTATUS in place. The printer handle must come from a
        /// successful PSM_OpenPrinter.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterStatus(IntPtr inPrinterHandle, ref PSM_PRINTERSTATUS outPrinterStatus);

        //PSMSDKCommonDefinesから、PSM_INFO_PRINTER
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PRINTER outPrinterInfo);

        //PSMSDKCommonDefinesから、PSM_INFO_FIRMWAREVERSION
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetFirmwareVesion(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_FIRMWAREVERSION outPrinterInfo);


        /// <summary>
        /// This and the neighbouring declarations reuse the PSM_GetPrinterInformation export with a
        /// different ref struct each time. The marshaller sizes the buffer from the C# struct type
        /// alone, so the PSM_INFO_ID passed has to request the data laid out by that struct.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPaperInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PAPER outPrinterInfo);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetInkCartridgeInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_INKCARTRIDGE outPrinterInfo);

        /// <summary>
        /// Same pattern as the other PSM_GetPrinterInformation bindings: the info ID chosen by the
        /// caller decides what the native side writes into the maintenance tank struct.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetMaintenanceTankInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_MAINTENANCETANK outPrinterInfo);

        //PSMSDKCommonDefinesから、PSM_INFO_TOTALNUMBERPRINT
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetTotalNumberPrintInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_TOTALNUMBERPRINT outPrinterInfo);


        /// <summary>
        /// A further typed binding of PSM_GetPrinterInformation, here to a PSM_INFO_PACK1 output.
        /// The caller must pass an info ID that matches this struct.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPack1Information(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PACK1 outPack1Info);

        /// <summary>
        /// Printer life data is read through the same shared export, again relying on the caller's
        /// info ID to match PSM_INFO_PRINTER_LIFE.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterLifeInformation(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PRINTER_LIFE outPrinterInfo);


        /// <summary>
        /// Arrays marked [In, Out] are copied to native memory before the call and copied back
        /// afterwards. Entries the native side writes therefore appear in the managed array. The
        /// size value in in_cbBuf is passed through unchanged, so the caller must compute it to
        /// match the array it supplies.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterInformationEx(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID
            , [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo
            , UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetErrorHistoryNormal(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID
            , [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo
            , UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        /// <summary>
        /// Identical in shape to the normal error history binding, but the element type is
        /// PSM_ERROR_FATAL. The info ID must request fatal entries so that the returned records fit
        /// that layout.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetErrorHistoryFatal(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID
            , [In, Out] PSM_ERROR_FATAL[] outPrinterInfo
            , UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        /// <summary>
        /// Unlike the other Ex bindings, the needed-size output here is declared as UInt32 rather
        /// than IntPtr, so callers read it as a 32-bit value.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPaperSources(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_INFO_PAPERSOURCE[] outPrinterInfo, UInt32 in_cbBuf, ref UInt32 out_pcbNeeded);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetErrorHistory(IntPtr inPrinterHandle, PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo, UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PreparePrint", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PreparePrint(IntPtr inPrinterHandle);

        /// <summary>
        /// inEventCode is a raw Int32 and is not checked on the managed side. The extended form
        /// below also passes a PSM_REPLY_BUTTON value.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint ="PSM_ResetEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ResetEvent(IntPtr inPrinterHandle, Int32 inEventCode);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint ="PSM_ResetEventEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ResetEventEx(IntPtr inPrinterHandle, Int32 inEventCode, PSM_REPLY_BUTTON in_ReplyButtonType);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_InitializePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitializePrinter(IntPtr inPrinterHandle, PSM_INITIALIZE_FLAG InitializeFlag);

        /// <summary>
        /// The job ID is received into an IntPtr-sized slot. PSM_PrintRequest, PSM_EndJob and
        /// PSM_CancelJob take the job ID as UInt32, so callers convert it between these calls. The
        /// completion delegate must be kept alive for the same reason as in PSM_OpenPrinter.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_BeginJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_BeginJob(IntPtr in_pPrinterHandle, IntPtr in_pDevmode, ref IntPtr out_pJobID, [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYPRINTCOMPLETION_EX in_NotifyPrintCompletionEx, IntPtr in_pPrintDC, IntPtr in_pExReserve);

        /// <summary>
        /// This form passes the draw rectangle, devmode and callback as raw IntPtr values, so
        /// IntPtr.Zero can be sent for any of them. The bool is marshalled with the default
        /// four-byte Win32 BOOL layout.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequest(IntPtr in_pPrinterHandle, UInt32 in_nJobID, PSM_PRINT_IMAGE_SOURCE in_eImageType, IntPtr in_pImage, IntPtr in_pstDrawRect, Int32 in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw, IntPtr in_pCallbackOptionalPrintDraw, IntPtr in_pOptional);

        /// <summary>
        /// Passes the rectangle by reference, so the native side receives the address of a managed
        /// PSMRect. The callback is a marshalled delegate, not a raw pointer.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequestRect(IntPtr in_pPrinterHandle, UInt32 in_nJobID, PSM_PRINT_IMAGE_SOURCE in_eImageType, IntPtr in_pImage, ref PSMRect in_pstDrawRect, Int32 in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional);

        /// <summary>
        /// The image is supplied as a COM IStream. The marshaller passes it as an interface
        /// pointer, so the native side reads the image from the stream object rather than from a
        /// memory address.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequest_forStream(IntPtr in_pPrinterHandle, UInt32 in_nJobID, PSM_PRINT_IMAGE_SOURCE in_eImageType, System.Runtime.InteropServices.ComTypes.IStream in_iStream, IntPtr in_pstDrawRect, Int32 in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional);

        /// <summary>
        /// Combines the IStream image source with a by-reference PSMRect for callers that need
        /// both.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequestRect_forStream(IntPtr in_pPrinterHandle, UInt32 in_nJobID, PSM_PRINT_IMAGE_SOURCE in_eImageType, System.Runtime.InteropServices.ComTypes.IStream in_iStream, ref PSMRect in_pstDrawRect, Int32 in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional);

        /// <summary>
        /// Takes the UInt32 job ID produced by PSM_BeginJob on the same printer handle.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_EndJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EndJob(IntPtr in_pPrinterHandle, UInt32 in_nJobID);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_CancelJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_CancelJob(IntPtr in_pPrinterHandle, UInt32 in_nJobID);

        /// <summary>
        /// in_nProcessType and in_pExReserve are forwarded unchanged. IntPtr.Zero can be passed for
        /// the reserve pointer.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_CancelJobEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_CancelJobEx(IntPtr in_pPrinterHandle, UInt32 in_nJobID, Int32 in_nProcessType, IntPtr in_pExReserve);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrintingInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrintingInformation(IntPtr in_pPrinterHandle, ref PSM_PRINTING_INFO out_pPrintingInfo);

        /// <summary>
        /// Takes no arguments and returns only a status code. PSM_InitInstanceEx below is the
        /// variant that accepts a PSM_SDKINSTANCEINFO.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_InitInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitInstance();

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_InitInstanceEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitInstanceEx(ref PSM_SDKINSTANCEINFO in_pSDKInstanceInfo);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_ExitInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ExitInstance();

        /// <summary>
        /// Both enumeration calls share the same buffer pattern as PSM_GetPrinterInformationEx: an
        /// [In, Out] array, a caller-supplied size and a by-reference needed-size output.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_EnumRegisteredPrinters", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EnumRegisteredPrinters([In, Out] PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter, UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_EnumUnregisteredPrinters", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EnumUnregisteredPrinters([In, Out] PSM_REGISTEREDPRINTER[] out_pstPrinter, UInt32 in_cbBuf, ref IntPtr out_pcbNeeded);

        /// <summary>
        /// Cleaning, nozzle check and auto cleaning all bind PSM_PerformMaintenance, and the
        /// maintenance ID selects the operation. The ref struct overloads pass a parameter block.
        /// The IntPtr overloads let IntPtr.Zero be sent when no parameter block is given.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformCleaning(IntPtr in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_CLEANING in_pParameter, IntPtr out_pReturn);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformNozzleCheck(IntPtr in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, IntPtr in_pParameter, IntPtr out_pReturn);
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformNozzleCheck(IntPtr in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_NOZZLECHECK in_pParameter, IntPtr out_pReturn);



        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformAutoCleaning(IntPtr in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, IntPtr in_pParameter, IntPtr out_pReturn);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformAutoCleaning(IntPtr in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_AUTOCLEANING in_pParameter, IntPtr out_pReturn);


        /// <summary>
        /// The array is marked [In] only, so it is copied to native memory but not copied back.
        /// in_unPrinterCount is sent as given and is not derived from the array length.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_RegisterPrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_RegisterPrinter(UInt32 in_unPrinterCount, [In] PSM_REGISTEREDPRINTER[] in_pstPrinter, [MarshalAs(UnmanagedType.LPWStr)] string in_pszPrinterName, UInt32 in_unFlag, IntPtr in_pExReserve);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_UnregisterPrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_UnregisterPrinter(UInt32 in_unPrinterCount, [In] PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter, IntPtr in_pExReserve);

        /// <summary>
        /// The managed name drops the PSM_ prefix but still binds the PSM_RenamePrinter export.
        /// Both names are passed as UTF-16 strings.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_RenamePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR RenamePrinter([MarshalAs(UnmanagedType.LPWStr)] string in_pszSrcPrinterName, [MarshalAs(UnmanagedType.LPWStr)] string in_pszDstPrinterName, IntPtr in_pExReserve);

        /// <summary>
        /// The log struct type comes from the D700 definitions through the using alias at the top
        /// of the file. Its layout is what the marshaller uses for this call.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetSystemInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetSystemLog(PSM_SYSINFO_ID inSystemInfoID, ref PSM_SYSINFO_LOG in_pParameter, IntPtr out_pReturn);

        /// <summary>
        /// Writes system information through PSM_SetSystemInformation. The language struct is
        /// passed by reference, not by value.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_SetSystemInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_SetSystemLcid(PSM_SYSINFO_ID inSystemInfoID, ref PSM_SYSINFO_LANGUAGE in_pParameter);

        /// <summary>
        /// Both structs are passed by reference. The event message struct can be filled in by the
        /// native side and read back by the caller.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetEventMessage", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetEventMessage(ref PSM_EVENTINFO in_pstEventInfo, ref PSM_EVENT_MESSAGE io_pstEventMessage, IntPtr in_pExReserve);

        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPack2Information(IntPtr in_PrinterHandle, PSM_INFO_ID in_PrinterInfoID, ref PSM_INFO_PACK2 out_PackInfo);

        /// <summary>
        /// Binds the PSM_SetPrinterInformation export with a heater control struct passed by
        /// reference. The info ID must select the setting that this struct describes.
        /// </summary>
        [DllImport(sMivolixPsmSdkDLLName, EntryPoint = "PSM_SetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_SetHeaterControl(IntPtr in_PrinterHandle, PSM_INFO_ID in_PrinterInfoID, ref PSM_INFO_HEATERCONTROL in_pHeaterControl);



    }
}
