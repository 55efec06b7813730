/*
 * Declares the managed P/Invoke bindings for a native printer-management library. Every method is
 * an extern bound to the one DLL constant with the Cdecl convention. PSM_OpenPrinter writes a
 * pointer-sized handle, and that handle is the first argument of the printer-specific calls. Job
 * calls carry a job ID between PSM_BeginJob, the print requests and the end or cancel calls. Many
 * methods share one native export and differ only in the struct or pointer type they marshal, so
 * the overload a caller picks decides how the native buffer is read or written.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using D700D800Wrapper.Common;
using D700D800Wrapper.Define.D8001000;
using PSM_SYSINFO_LOG = D700D800Wrapper.Define.D700.PSM_SYSINFO_LOG;

namespace D700D800Wrapper.D800D1000D500
{
    public static class PSMSDKLib
    {
        /// <summary>
        /// The runtime resolves this name through its native library search on the first call to
        /// any extern here, not when the class loads. If the file is not found, that call throws
        /// DllNotFoundException.
        /// </summary>
        public const string sStrDLLName = "MIVOLIX_PSM_SDK.dll";

        /// <summary>
        /// This is only a constant. Nothing in this class compares it with what PSM_GetSDKVersion
        /// reports.
        /// </summary>
        public const string PSM_INTERFACE_VERSION = "2.0.7.0";

        /// <summary>
        /// Strings are sent as null-terminated UTF-16 pointers. Each callback is marshalled as a
        /// raw function pointer, and that pointer does not keep its delegate alive. The caller must
        /// therefore keep every delegate instance referenced for as long as the native side may
        /// call it, or a later callback runs into a collected delegate. The handle comes back
        /// through outPrinterHandle.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "PSM_OpenPrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] String inPrinterName, ref nint outPrinterHandle,
     [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_NOTIFYEVENT inNotifyEventProc, [MarshalAs(UnmanagedType.FunctionPtr)]PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION inNotifyPrintCompleteProc,
     [MarshalAs(UnmanagedType.FunctionPtr)]PSMSDKEvents.PSM_NOTIFYMAINTENANCECOMPLETION inNotifyMaintenanceCompleteProc, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_NOTIFYINITIALIZECOMPLETION inNotifyInitializeCompleteProc);

        /// <summary>
        /// Cdecl has to match the export's convention. A mismatch leaves the stack unbalanced after
        /// each call on 32-bit x86.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_ClosePrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_ClosePrinter(nint inPrinterHandle);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetSDKVersion")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetSDKVersion(ref PSMSDKCommonDefines.PSM_SDKVERSIONINFO outSDKVersion);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterStatus")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPrinterStatus(nint inPrinterHandle, ref PSMSDKCommonDefines.PSM_PRINTERSTATUS outPrinterStatus);

        /// <summary>
        /// This declaration and the next seven all bind to PSM_GetPrinterInformation, and only the
        /// ref struct type differs between them. The marshaller copies whatever layout the chosen
        /// overload names. The struct must therefore match the info ID passed, or the managed
        /// fields misread what the native side writes. PSM_GetPack2Information further down binds
        /// to the same export.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPrinterInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref PSMSDKCommonDefines.PSM_INFO_PRINTER outPrinterInfo);
       
        /// <summary>
        /// The managed name differs from the export. Only EntryPoint decides which native function
        /// runs.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetFirmwareVesion(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref PSMSDKCommonDefines.PSM_INFO_FIRMWAREVERSION outPrinterInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPaperInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref Define.D8001000.PSM_INFO_PAPER outPrinterInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetInkCartridgeInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref Define.D8001000.PSM_INFO_INKCARTRIDGE outPrinterInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetMaintenanceTankInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref Define.D8001000.PSM_INFO_MAINTENANCETANK outPrinterInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetTotalNumberPrintInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref PSMSDKCommonDefines.PSM_INFO_TOTALNUMBERPRINT outPrinterInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPack1Information(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PACK1 outPack1Info);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPrinterLifeInformation(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, ref PSM_INFO_PRINTER_LIFE outPrinterInfo);
        /// <summary>
        /// This declaration and the next three bind to PSM_GetPrinterInformationEx with a
        /// caller-allocated array. [In, Out] makes the marshaller copy the elements back after the
        /// call. For non-blittable element structs, leaving out Out would leave the managed array
        /// unchanged. The native side receives in_cbBuf as a plain size and writes out_pcbNeeded
        /// back through the ref.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformationEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPrinterInformationEx(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo, uint in_cbBuf, ref nint out_pcbNeeded);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformationEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetErrorHistoryNormal(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo, uint in_cbBuf, ref nint out_pcbNeeded);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformationEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetErrorHistoryFatal(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_ERROR_FATAL[] outPrinterInfo, uint in_cbBuf, ref nint out_pcbNeeded);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformationEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPaperSources(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID, [In, Out] PSM_INFO_PAPERSOURCE[] outPrinterInfo, uint in_cbBuf, ref nint out_pcbNeeded);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PreparePrint")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PreparePrint(nint inPrinterHandle);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_ResetEvent")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_ResetEvent(nint inPrinterHandle, int inEventCode);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_ResetEventEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_ResetEventEx(nint inPrinterHandle, int inEventCode, PSMSDKCommonDefines.PSM_REPLY_BUTTON in_ReplyButtonType);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_InitializePrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_InitializePrinter(nint inPrinterHandle, PSMSDKCommonDefines.PSM_INITIALIZE_FLAG InitializeFlag);

        /// <summary>
        /// The job ID comes back through a pointer-sized ref, but PSM_PrintRequest, PSM_EndJob and
        /// PSM_CancelJob take it as uint, so the caller must narrow it. An unchecked cast keeps
        /// only the low 32 bits: 7 becomes 7u. The completion callback follows the same
        /// delegate-lifetime rule as the callbacks given to PSM_OpenPrinter.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_BeginJob")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_BeginJob(nint in_pPrinterHandle, nint in_pDevmode, ref nint out_pJobID, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX in_NotifyPrintCompletionEx, nint in_pPrintDC, nint in_pExReserve);

        /// <summary>
        /// Four declarations bind to PSM_PrintRequest. They vary the image argument (raw pointer or
        /// COM IStream) and the draw rectangle (raw pointer or ref PSMRect). The nint rectangle
        /// form lets a caller pass IntPtr.Zero as a null pointer, which the ref forms cannot
        /// express. in_bDisablePrintDraw goes out as a 4-byte Win32 BOOL.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PrintRequest")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PrintRequest(nint in_pPrinterHandle, uint in_nJobID, PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType, nint in_pImage, nint in_pstDrawRect, int in_nCopies,
            ref nint out_pPrintID, nint in_pDevmode, [MarshalAs(UnmanagedType.Bool)]bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, nint in_pOptional);
        /// <summary>
        /// The qualified name selects the D8001000 PSMRect, not the PSMRect declared under
        /// Define.D700. The two are distinct types even where a caller holds one of each.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PrintRequest")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PrintRequestRect(nint in_pPrinterHandle, uint in_nJobID, PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType, nint in_pImage, ref Define.D8001000.PSMRect in_pstDrawRect, int in_nCopies,
            ref nint out_pPrintID, nint in_pDevmode, [MarshalAs(UnmanagedType.Bool)] bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, nint in_pOptional);

        /// <summary>
        /// The stream is passed as a COM interface pointer. The object given must implement
        /// System.Runtime.InteropServices.ComTypes.IStream, and the native side reads the image
        /// through that interface.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PrintRequest")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PrintRequest_forStream(nint in_pPrinterHandle, uint in_nJobID, PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType, System.Runtime.InteropServices.ComTypes.IStream in_iStream, nint in_pstDrawRect, int in_nCopies,
            ref nint out_pPrintID, nint in_pDevmode, [MarshalAs(UnmanagedType.Bool)] bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, nint in_pOptional);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PrintRequest")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PrintRequestRect_forStream(nint in_pPrinterHandle, uint in_nJobID, PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType, System.Runtime.InteropServices.ComTypes.IStream in_iStream, ref Define.D8001000.PSMRect in_pstDrawRect, int in_nCopies,
            ref nint out_pPrintID, nint in_pDevmode, [MarshalAs(UnmanagedType.Bool)] bool in_bDisablePrintDraw, [MarshalAs(UnmanagedType.FunctionPtr)] PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, nint in_pOptional);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_EndJob")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_EndJob(nint in_pPrinterHandle, uint in_nJobID);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_CancelJob")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_CancelJob(nint in_pPrinterHandle, uint in_nJobID);
        /// <summary>
        /// in_pExReserve is a raw pointer, so IntPtr.Zero is how a caller passes nothing.
        /// in_nProcessType is a plain int with no enum type enforcing its range.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_CancelJobEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_CancelJobEx(nint in_pPrinterHandle, uint in_nJobID, int in_nProcessType, nint in_pExReserve);


        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrintingInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPrintingInformation(nint in_pPrinterHandle, ref PSM_PRINTING_INFO out_pPrintingInfo);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_InitInstance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_InitInstance();
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_InitInstanceEx")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_InitInstanceEx(ref PSM_SDKINSTANCEINFO in_pSDKInstanceInfo);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_ExitInstance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_ExitInstance();
        /// <summary>
        /// Both enumeration calls fill a caller-allocated PSM_REGISTEREDPRINTER array with [In,
        /// Out] copy-back and report through out_pcbNeeded. The same element type serves registered
        /// and unregistered printers.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_EnumRegisteredPrinters")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_EnumRegisteredPrinters([In, Out] PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter, uint in_cbBuf, ref nint out_pcbNeeded);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_EnumUnregisteredPrinters")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_EnumUnregisteredPrinters([In, Out] PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] out_pstPrinter, uint in_cbBuf, ref nint out_pcbNeeded);

        /// <summary>
        /// Five declarations bind to PSM_PerformMaintenance. in_nMaintenanceID selects the
        /// operation, and the overload decides what is marshalled as the parameter. The nint
        /// overloads let a caller pass IntPtr.Zero when no parameter block is sent. out_pReturn is
        /// a raw pointer, so any result buffer must be allocated and freed by the caller.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PerformMaintenance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PerformCleaning(nint in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_CLEANING in_pParameter, nint out_pReturn);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PerformMaintenance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PerformNozzleCheck(nint in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, nint in_pParameter, nint out_pReturn);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PerformMaintenance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PerformNozzleCheck(nint in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_NOZZLECHECK in_pParameter, nint out_pReturn);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PerformMaintenance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PerformAutoCleaning(nint in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, nint in_pParameter, nint out_pReturn);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_PerformMaintenance")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_PerformAutoCleaning(nint in_pPrinterHandle, PSM_MAINTENANCEID in_nMaintenanceID, ref PSM_MAINTENANCE_AUTOCLEANING in_pParameter, nint out_pReturn);
        /// <summary>
        /// [In] copies the array to native memory only, and changes made by the native side are not
        /// copied back. The marshalled pointer carries no length, so in_unPrinterCount is the only
        /// count the native side receives. It must not exceed the array's length.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_RegisterPrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_RegisterPrinter(uint in_unPrinterCount, [In] PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] in_pstPrinter, [MarshalAs(UnmanagedType.LPWStr)] string in_pszPrinterName, uint in_unFlag, nint in_pExReserve);
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_UnregisterPrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_UnregisterPrinter(uint in_unPrinterCount, [In] PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter, nint in_pExReserve);
        /// <summary>
        /// Unlike its neighbours, this managed name lacks the PSM_ prefix. EntryPoint still binds
        /// it to PSM_RenamePrinter.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_RenamePrinter")]
        public static extern PSMSDKCommonDefines.PSMERROR RenamePrinter([MarshalAs(UnmanagedType.LPWStr)] string in_pszSrcPrinterName, [MarshalAs(UnmanagedType.LPWStr)] string in_pszDstPrinterName, nint in_pExReserve);

        /// <summary>
        /// PSM_SYSINFO_LOG resolves through the alias at the top of the file. A using alias takes
        /// precedence over same-named types in imported namespaces, so the struct marshalled here
        /// is the D700 definition.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetSystemInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetSystemLog(PSM_SYSINFO_ID inSystemInfoID, ref PSM_SYSINFO_LOG in_pParameter, nint out_pReturn);

        /// <summary>
        /// This binds to PSM_SetSystemInformation, and the language struct is passed by reference
        /// for the duration of the call. The ID must match that struct for the native side to read
        /// matching fields.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_SetSystemInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_SetSystemLcid(PSM_SYSINFO_ID inSystemInfoID, ref PSM_SYSINFO_LANGUAGE in_pParameter);
        /// <summary>
        /// Both structs pass by reference. Fields the caller sets in io_pstEventMessage go in, and
        /// whatever the native side writes there is visible to the caller afterwards.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetEventMessage")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetEventMessage(ref PSMSDKEvents.PSM_EVENTINFO in_pstEventInfo,
            ref PSM_EVENT_MESSAGE io_pstEventMessage, nint in_pExReserve);

        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_GetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_GetPack2Information(nint in_PrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID in_PrinterInfoID, ref PSM_INFO_PACK2 out_PackInfo);

        /// <summary>
        /// This is the only declaration bound to PSM_SetPrinterInformation. The info ID passed must
        /// correspond to the heater-control struct so that the native side reads matching fields.
        /// </summary>
        [DllImport(PSMSDKLib.sStrDLLName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "PSM_SetPrinterInformation")]
        public static extern PSMSDKCommonDefines.PSMERROR PSM_SetHeaterControl(nint in_PrinterHandle, PSMSDKCommonDefines.PSM_INFO_ID in_PrinterInfoID, ref PSM_INFO_HEATERCONTROL in_pHeaterControl);
    }
}
