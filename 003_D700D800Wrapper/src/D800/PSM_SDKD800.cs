using D700D800Wrapper.Common;
using D700D800Wrapper.Define.D8001000;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using PSM_SDKVERSIONINFO = D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_SDKVERSIONINFO;
using PSM_SYSINFO_LOG = D700D800Wrapper.Define.D700.PSM_SYSINFO_LOG;

namespace D700D800Wrapper.D800
{
    /// <summary>
    /// This class opens PSM_SDK.dll library and wraps all functions defined by PSM_SDK for safe access.
    /// </summary>
    internal static class PSM_SDKD800
    {
        #region External Defines

        // Name of PSM_SDK dynamic library.
        private const string sPsmSdkDLLName = "PSM_SDK.dll";

        // Interface version of PSM_SDK

        public const string PSM_INTERFACE_VERSION = "2.0.4.0";

        #endregion

        #region Printer control API

        /// <summary>
        /// Opens the printer.
        /// </summary>
        /// <param name="inPrinterName">[in] Printer name</param>
        /// <param name="outPrinterHandle">[out] The printer handle</param>
        /// <param name="inNotifyEventProc">[in] Callback procedure for event notification</param>
        /// <param name="inNotifyPrintCompleteProc">[in] Callback procedure for print completion notification</param>
        /// <param name="inNotifyMaintenanceCompleteProc">[in] Callback procedure for maintenance completion notification</param>
        /// <param name="inNotifyInitializeCompleteProc">[in] Callback procedure for initialize completion notification</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_OpenPrinter", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern PSMERROR PSM_OpenPrinter(
            [MarshalAs(UnmanagedType.LPWStr)] string inPrinterName,
            ref System.IntPtr outPrinterHandle,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYEVENT inNotifyEventProc,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYPRINTCOMPLETION inNotifyPrintCompleteProc,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYMAINTENANCECOMPLETION inNotifyMaintenanceCompleteProc,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYINITIALIZECOMPLETION inNotifyInitializeCompleteProc);
        

        /// <summary>
        /// Closes the printer specified.
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer that you want to close</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_ClosePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ClosePrinter(
            System.IntPtr inPrinterHandle);

        /// <summary>
        /// Gets the version of PSMSDK.
        /// </summary>
        /// <param name="outSDKVersion">[out] The version of PSMSDK</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetSDKVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetSDKVersion(
            ref PSM_SDKVERSIONINFO outSDKVersion);

        #endregion

        #region Printer information API

        /// <summary>
        /// Gets the value of the printer status
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="outPrinterStatus">[out] Printer Status</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterStatus", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterStatus(
            System.IntPtr inPrinterHandle,
            ref PSM_PRINTERSTATUS outPrinterStatus);

        /// <summary>
        /// Gets Printer device name and Serial number.
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_PRINTER_INFO)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_PRINTER structure that receives the printer information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_PRINTER outPrinterInfo);

        /// <summary>
        /// Gets the printer firmware version.
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_FIRMWAREVERSION)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_FIRMWAREVERSION structure that receives the printer firmware version</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetFirmwareVesion(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_FIRMWAREVERSION outPrinterInfo);

        /// <summary>
        /// Gets paper status and remaining amount
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_PAPER)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_PAPER structure that receives the paper information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPaperInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_PAPER outPrinterInfo);


        /// <summary>
        /// Gets information about ink cartridge
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_INKCARTRIDGE)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_INKCARTRIDGE structure that receives the ink cartridge information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetInkCartridgeInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_INKCARTRIDGE outPrinterInfo);

        /// <summary>
        /// Gets information about maintenance tank
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_MAINTENANCETANK)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_MAINTENANCETANK structure that receives the maintenance tank information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetMaintenanceTankInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_MAINTENANCETANK outPrinterInfo);

        /// <summary>
        /// Gets total number of print information
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_TOTALNUMBERPRINT)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_TOTALNUMBERPRINT structure that receives the total number of print information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetTotalNumberPrintInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_TOTALNUMBERPRINT outPrinterInfo);

        /// <summary>
        /// Gets information about Pack1
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_PACK1)</param>
        /// <param name="outPack1Info">[out] A reference to the PSM_INFO_PACK1 structure that receives the Pack1 information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPack1Information(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_PACK1 outPack1Info);

        /// <summary>
        /// Gets printer lifetime information
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_PRINTER_LIFE)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_INFO_PRINTER_LIFE structure that receives the lifetime information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterLifeInformation(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            ref PSM_INFO_PRINTER_LIFE outPrinterInfo);

        /// <summary>
        /// Gets a list of normal errors that have occurred in the printer
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_ERROR_HISTORY_NORMAL)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_ERROR_NORMAL structure that receives the error information</param>
        /// <param name="in_cbBuf">[in] The size of the buffer provided by the caller</param>
        /// <param name="out_pcbNeeded">[out] The number of bytes available in the buffer provided by the caller</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrinterInformationEx(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo,
            uint in_cbBuf,
            ref System.IntPtr out_pcbNeeded);

        /// <summary>
        /// Gets a list of normal errors that have occurred in the printer
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_ERROR_HISTORY_NORMAL)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_ERROR_NORMAL structure that receives the error information</param>
        /// <param name="in_cbBuf">[in] The size of the buffer provided by the caller</param>
        /// <param name="out_pcbNeeded">[out] The number of bytes available in the buffer provided by the caller</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetErrorHistoryNormal(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            [In, Out] PSM_ERROR_NORMAL[] outPrinterInfo,
            uint in_cbBuf,
            ref System.IntPtr out_pcbNeeded);

        /// <summary>
        /// Gets a list of fatal errors that have occurred in the printer
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inPrinterInfoID">[in] INFO ID (PSM_INFO_ID_ERROR_HISTORY_FATAL)</param>
        /// <param name="outPrinterInfo">[out] A reference to the PSM_ERROR_FATAL structure that receives the error information</param>
        /// <param name="in_cbBuf">[in] The size of the buffer provided by the caller</param>
        /// <param name="out_pcbNeeded">[out] The number of bytes available in the buffer provided by the caller</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrinterInformationEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetErrorHistoryFatal(
            System.IntPtr inPrinterHandle,
            PSM_INFO_ID inPrinterInfoID,
            [In, Out] PSM_ERROR_FATAL[] outPrinterInfo,
            uint in_cbBuf,
            ref System.IntPtr out_pcbNeeded);

        /// <summary>
        /// Switches a printer to print wait mode ESC/P-R Plus "EJ"
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PreparePrint", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PreparePrint(
            System.IntPtr inPrinterHandle);

        /// <summary>
        /// Resets notification flags for specified event
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inEventCode">[in] Event Code (PSM_EVENTID_XXXXXX)</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_ResetEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ResetEvent(
            System.IntPtr inPrinterHandle,
            int inEventCode);

        /// <summary>
        /// Reset notification flags for specified event
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="inEventCode">[in] Event Code (PSM_EVENTID)</param>
        /// <param name="in_ReplyButtonType">[in] Button type</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_ResetEventEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ResetEventEx(
            System.IntPtr inPrinterHandle,
            int inEventCode,
            PSM_REPLY_BUTTON in_ReplyButtonType);

        /// <summary>
        /// Initializes the printer
        /// </summary>
        /// <param name="inPrinterHandle">[in] The printer handle</param>
        /// <param name="InitializeFlag">[in] Initialize flag</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_InitializePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitializePrinter(
            System.IntPtr inPrinterHandle,
            PSM_INITIALIZE_FLAG InitializeFlag);

        /// <summary>
        /// Begins a print job
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="out_pJobID">[out] Job ID</param>
        /// <param name="in_NotifyPrintCompletionEx">[in] Callback procedure for print completion notification</param>
        /// <param name="in_pPrintDC">[in] Printer device context</param>
        /// <param name="in_pExReserve">[in] Reserved area</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_BeginJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_BeginJob(
            System.IntPtr in_pPrinterHandle,
            System.IntPtr in_pDevmode,
            ref System.IntPtr out_pJobID,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_NOTIFYPRINTCOMPLETION_EX in_NotifyPrintCompletionEx,
            System.IntPtr in_pPrintDC,
            System.IntPtr in_pExReserve);

        /// <summary>
        /// Sends a printer cleaning command (CNV).
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nMaintenanceID">[in] Maintenance ID (PSM_MAINTENANCE_CLEANING)</param>
        /// <param name="in_pParameter">[in] PSM_MAINTENANCE_CLEANING structure</param>
        /// <param name="out_pReturn">[out] Returned value of the cleaning</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformCleaning(
            System.IntPtr in_pPrinterHandle,
            PSM_MAINTENANCEID in_nMaintenanceID,
            ref PSM_MAINTENANCE_CLEANING in_pParameter,
            ref System.IntPtr out_pReturn);    
        
        /// <summary>
        /// Performs printer maintenance(Auto nozzle check)
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nMaintenanceID">[in] Maintenance ID (PSM_MAINTENANCE_AUTONOZZLECHECK)</param>
        /// <param name="in_pParameter">[in] NULL</param>
        /// <param name="out_pReturn">[out] Auto nozzle check result </param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformAutoCleaning(
            System.IntPtr in_pPrinterHandle,
            PSM_MAINTENANCEID in_nMaintenanceID,
            System.IntPtr in_pParameter,
            ref PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK out_pReturn);

        /// <summary>
        /// Performs printer maintenance
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nMaintenanceID">[in] Maintenance ID (PSM_MAINTENANCE_XXXXXXXX)</param>
        /// <param name="in_pParameter">[in] The parameter that depend on in_nMaintenanceID</param>
        /// <param name="out_pReturn">[out] The returned value that depend on in_nMaintenanceID</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PerformMaintenance(
            System.IntPtr in_pPrinterHandle,
            PSM_MAINTENANCEID in_nMaintenanceID,
            System.IntPtr in_pParameter,
            System.IntPtr out_pReturn);

        /// <summary>
        /// Prints using the printer specified
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Valid Job ID that was obtained from PSM_BeginJob</param>
        /// <param name="in_eImageType">[in] Image source flag</param>
        /// <param name="in_pImage">[in] Pointer to image</param>
        /// <param name="in_pstDrawRect">[in] Pointer to PSM_RECT structure</param>
        /// <param name="in_nCopies">[in] Number of printing copies</param>
        /// <param name="out_pPrintID">[out] Print ID</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="in_bDisablePrintDraw">[in] Using a PrintDraw function</param>
        /// <param name="in_pCallbackOptionalPrintDraw">[in] Pointer to callback function for PrintDraw</param>
        /// <param name="in_pOptional">[in] Pointer to parameters given as arguments to callback function specified in psmPrintRequest function</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequest(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID,
            PSM_PRINT_IMAGE_SOURCE in_eImageType,
            System.IntPtr in_pImage,
            System.IntPtr in_pstDrawRect,
            int in_nCopies,
            ref System.IntPtr out_pPrintID,
            System.IntPtr in_pDevmode,
            bool in_bDisablePrintDraw,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw,
            System.IntPtr in_pOptional);

        /// <summary>
        /// Prints using the printer
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Valid Job ID that was obtained from PSM_BeginJob</param>
        /// <param name="in_eImageType">[in] Image source flag</param>
        /// <param name="in_pImage">[in] Pointer to image data(* must be a Bitmap object allocated with GlobalAlloc)</param>
        /// <param name="in_pstDrawRect">[in] Pointer to PSM_RECT structure</param>
        /// <param name="in_nCopies">[in] Number of printing copies</param>
        /// <param name="out_pPrintID">[out] Print ID</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="in_bDisablePrintDraw">[in] “true” not to use a PrintDraw function</param>
        /// <param name="in_pCallbackOptionalPrintDraw">[in] Pointer to callback function for PrintDraw</param>
        /// <param name="in_pOptional">[in] Pointer to parameters given as arguments to callback function specified in psmPrintRequest function</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequest(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID,
            PSM_PRINT_IMAGE_SOURCE in_eImageType,
            System.IntPtr in_pImage,
            System.IntPtr in_pstDrawRect,
            int in_nCopies,
            ref System.IntPtr out_pPrintID,
            System.IntPtr in_pDevmode,
            bool in_bDisablePrintDraw,
            System.IntPtr in_pCallbackOptionalPrintDraw,
            System.IntPtr in_pOptional);

        /// <summary>
        /// Prints using the printer
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Valid Job ID that was obtained from PSM_BeginJob</param>
        /// <param name="in_eImageType">[in] Image source flag</param>
        /// <param name="in_pImage">[in] pointer to image data(* must be a Bitmap object allocated with GlobalAlloc)</param>
        /// <param name="in_pstDrawRect">[in] Drawing location</param>
        /// <param name="in_nCopies">[in] Number of printing copies</param>
        /// <param name="out_pPrintID">[out] Print ID</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="in_bDisablePrintDraw">[in] “true” not to use a PrintDraw function</param>
        /// <param name="in_pCallbackOptionalPrintDraw">[in] Pointer to callback function for PrintDraw</param>
        /// <param name="in_pOptional">[in] Pointer to parameters given as arguments to callback function specified in psmPrintRequest function</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequestRect(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID,
            PSM_PRINT_IMAGE_SOURCE in_eImageType,
            System.IntPtr in_pImage,
            ref PSMRect in_pstDrawRect,
            int in_nCopies,
            ref System.IntPtr out_pPrintID,
            System.IntPtr in_pDevmode,
            bool in_bDisablePrintDraw,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw,
            System.IntPtr in_pOptional);

        /// <summary>
        /// Prints using the printer for stream
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Valid Job ID that was obtained from PSM_BeginJob</param>
        /// <param name="in_eImageType">[in] Image source flag</param>
        /// <param name="in_iStream">[in] Pointer to image data stream</param>
        /// <param name="in_pstDrawRect">[in] Pointer to PSM_RECT structure</param>
        /// <param name="in_nCopies">[in] Number of printing copies</param>
        /// <param name="out_pPrintID">[out] Print ID</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="in_bDisablePrintDraw">[in] “true” not to use a PrintDraw function</param>
        /// <param name="in_pCallbackOptionalPrintDraw">[in] Pointer to callback function for PrintDraw</param>
        /// <param name="in_pOptional">[in] Pointer to parameters given as arguments to callback function specified in psmPrintRequest function</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequest_forStream(
                                                            System.IntPtr in_pPrinterHandle,
                                                            uint in_nJobID,
                                                            PSM_PRINT_IMAGE_SOURCE in_eImageType,
                                                            System.Runtime.InteropServices.ComTypes.IStream in_iStream,
                                                            System.IntPtr in_pstDrawRect,
                                                            int in_nCopies,
                                                            ref System.IntPtr out_pPrintID,
                                                            System.IntPtr in_pDevmode,
                                                            bool in_bDisablePrintDraw,
                                                            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw,
                                                            System.IntPtr in_pOptional);

        /// <summary>
        /// Prints using the printer specified for stream.
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Valid Job ID that was obtained from PSM_BeginJob</param>
        /// <param name="in_eImageType">[in] Image source flag</param>
        /// <param name="in_iStream">[in] Pointer to image data stream</param>
        /// <param name="in_pstDrawRect">[in] Pointer to PSM_RECT structure</param>
        /// <param name="in_nCopies">[in] Number of printing copies</param>
        /// <param name="out_pPrintID">[out] Print ID</param>
        /// <param name="in_pDevmode">[in] Devmode structure</param>
        /// <param name="in_bDisablePrintDraw">[in] “true” not to use a PrintDraw function </param>
        /// <param name="in_pCallbackOptionalPrintDraw">[in] Pointer to callback function for PrintDraw</param>
        /// <param name="in_pOptional">[in] Pointer to parameters given as arguments to callback function specified in psmPrintRequest function</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_PrintRequestRect_forStream(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID,
            PSM_PRINT_IMAGE_SOURCE in_eImageType,
            System.Runtime.InteropServices.ComTypes.IStream in_iStream,
            ref PSMRect in_pstDrawRect,
            int in_nCopies,
            ref System.IntPtr out_pPrintID,
            System.IntPtr in_pDevmode,
            bool in_bDisablePrintDraw,
            [MarshalAs(UnmanagedType.FunctionPtr)] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw,
            System.IntPtr in_pOptional);

        /// <summary>
        /// Ends a print job
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Job ID</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_EndJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EndJob(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID);

        /// <summary>
        /// Cancels a current print job
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Job ID</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_CancelJob", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_CancelJob(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID);

        /// <summary>
        /// Cancels a current print job
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="in_nJobID">[in] Job ID</param>
        /// <param name="in_nProcessType">[in] Print stop process method</param>
        /// <param name="in_pExReserve">[in] Last page of the printed page</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_CancelJobEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_CancelJobEx(
            System.IntPtr in_pPrinterHandle,
            uint in_nJobID,
            int in_nProcessType,
            System.IntPtr in_pExReserve);

        /// <summary>
        /// Gets the current state of the current print job
        /// </summary>
        /// <param name="in_pPrinterHandle">[in] The printer handle</param>
        /// <param name="out_pPrintingInfo">[out] Refer to the parameters of struct PSM_PRINTING_INFO</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetPrintingInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetPrintingInformation(
            System.IntPtr in_pPrinterHandle,
            ref PSM_PRINTING_INFO out_pPrintingInfo);

        /// <summary>
        /// Initializes SDK
        /// </summary>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_InitInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitInstance();


        /// <summary>
        /// Initializes the SDK
        /// </summary>
        /// <param name="in_pSDKInstanceInfo">[in] Structure with the specified sdk initialization</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_InitInstanceEx", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_InitInstanceEx(
            ref PSM_SDKINSTANCEINFO in_pSDKInstanceInfo);
        #endregion

        #region Common API
        /// <summary>
        /// De-initializes the SDK specified.
        /// </summary>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_ExitInstance", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_ExitInstance();
        #endregion

        #region  Printer registration API
        /// <summary>
        /// Enumerates the printers registered
        /// </summary>
        /// <param name="out_pstRegisteredPrinter">[out] A reference to the PSM_REGISTEREDPRINTER structure that receives the printer information</param>
        /// <param name="in_cbBuf">[in] The size of the buffer provided by the caller</param>
        /// <param name="out_pcbNeeded">[out] The number of bytes available in the buffer provided by the caller</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_EnumRegisteredPrinters", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EnumRegisteredPrinters(
            [In, Out] PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter,
            uint in_cbBuf,
            ref System.IntPtr out_pcbNeeded);

        /// <summary>
        /// Collects information on the printers detected
        /// </summary>
        /// <param name="out_pstPrinter">[out] A reference to the PSM_REGISTEREDPRINTER structure that receives the printer information</param>
        /// <param name="in_cbBuf">[in] The size of the buffer provided by the caller</param>
        /// <param name="out_pcbNeeded">[out] The number of bytes available in the buffer provided by the caller</param>
        /// <returns>error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_EnumUnregisteredPrinters", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_EnumUnregisteredPrinters(
            [In, Out] PSM_REGISTEREDPRINTER[] out_pstPrinter,
            uint in_cbBuf,
            ref System.IntPtr out_pcbNeeded);

        /// <summary>
        /// Registers printers
        /// </summary>
        /// <param name="in_unPrinterCount">[in] The number of printers to be registered</param>
        /// <param name="in_pstPrinter">[in] A reference to the PSM_REGISTEREDPRINTER structure that receives the printer information</param>
        /// <param name="in_pszPrinterName">[in] Warp the name of the device driver</param>
        /// <param name="in_unFlag">[in] Flag to specify if the printer's UI can be used</param>
        /// <param name="in_pExReserve">[in] Reserved area</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_RegisterPrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_RegisterPrinter(
            uint in_unPrinterCount,
            [In] PSM_REGISTEREDPRINTER[] in_pstPrinter,
            [MarshalAs(UnmanagedType.LPWStr)] string in_pszPrinterName,
            uint in_unFlag,
            System.IntPtr in_pExReserve);

        /// <summary>
        /// Unregisters (frees) printers
        /// </summary>
        /// <param name="in_unPrinterCount">[in] The number of printers to be unregistered</param>
        /// <param name="out_pstRegisteredPrinter">[out] A reference to PSM_REGISTEREDPRINTER structure that receives the printer information</param>
        /// <param name="in_pExReserve">[in] Reserved area</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_UnregisterPrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_UnregisterPrinter(
            uint in_unPrinterCount,
            [In] PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter,
            System.IntPtr in_pExReserve);

        /// <summary>
        /// Rename(Assigns a new device name without changing the current one)
        /// </summary>
        /// <param name="in_pszSrcPrinterName">[in] Print device source name</param>
        /// <param name="in_pszDstPrinterName">[in] Print device after change name</param>
        /// <param name="in_pExReserve">[in] Reserved area</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_RenamePrinter", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR RenamePrinter(
            [MarshalAs(UnmanagedType.LPWStr)] string in_pszSrcPrinterName,
            [MarshalAs(UnmanagedType.LPWStr)] string in_pszDstPrinterName,
            System.IntPtr in_pExReserve);

        #endregion

        #region System API
        /// <summary>
            /// Gets the system information specified
            /// </summary>
            /// <param name="inSystemInfoID">[in] System information ID (PSM_SYSINFO_ID_XXXXXXXX)</param>
            /// <param name="in_pParameter">[in] Reserved area</param>
            /// <param name="out_pReturn">[out] Reserved area</param>
            /// <returns>Error code</returns>
            [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetSystemInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetSystemInformation(
            PSM_SYSINFO_ID inSystemInfoID,
            ref System.IntPtr in_pParameter,
            ref System.IntPtr out_pReturn);

        /// <summary>
        /// The system logs of the SDK specified is acquired.
        /// </summary>
        /// <param name="inSystemInfoID">[in] System information ID(PSM_SYSINFO_ID_SYSTEM_LOG)</param>
        /// <param name="in_pParameter">[in] Reserved area</param>
        /// <param name="out_pReturn">[out] System log information</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_GetSystemInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_GetSystemLog(
            PSM_SYSINFO_ID inSystemInfoID,
            ref PSM_SYSINFO_LOG in_pParameter,
            ref System.IntPtr out_pReturn);

        /// <summary>
        /// Sets language used in wrapper specified
        /// </summary>
        /// <param name="inSystemInfoID">[in] System information ID (PSM_SYSINFO_ID_LANG)</param>
        /// <param name="in_pParameter">[in] Language setting</param>
        /// <returns>Error code</returns>
        [DllImport(sPsmSdkDLLName, EntryPoint = "PSM_SetSystemInformation", CallingConvention = CallingConvention.Cdecl)]
        public static extern PSMERROR PSM_SetSystemLcid(
            PSM_SYSINFO_ID inSystemInfoID,
            ref PSM_SYSINFO_LANGUAGE in_pParameter);
        #endregion

    }
}
