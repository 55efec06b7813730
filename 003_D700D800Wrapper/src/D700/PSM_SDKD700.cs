/*
 * Declares P/Invoke bindings to a native printer SDK library for the D700 model. They cover
 * opening and closing a printer handle, reading status and information, running print jobs,
 * listing registered printers and running maintenance. Every binding uses the Cdecl convention and
 * returns the shared PSMERROR enum, so success or failure is read from that return value. Several
 * managed names bind to one native export through EntryPoint, each giving a different struct type
 * for the same argument so the marshaler copies the matching layout. The class keeps no state, and
 * the handle written by PSM_OpenPrinter is passed into most of the other calls.
 */
using System;
using System.Runtime.InteropServices;
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKEvents;

namespace D700D800Wrapper.D700;

/// <summary>
/// Static and stateless apart from the library name, so nothing here checks call order or
/// threading; both are left to the caller and the native library.
/// </summary>
public static class PSM_SDKD700
{
    /// <summary>
    /// Resolved by the platform's DLL search the first time any binding is called, so a missing
    /// library fails on that call with DllNotFoundException rather than when the class loads.
    /// </summary>
    private const string sPsmSdkLibDLLName = "PSM_SDKLib.dll";


    /******************************/
    /**    application method    **/
    /******************************/


    #region application method

    /************/
    /** Common **/
    /************/

    [DllImport( sPsmSdkLibDLLName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_OpenPrinter( [MarshalAs( UnmanagedType.LPWStr )] string inPrinterName, ref IntPtr outPrinterHandle,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_NOTIFYEVENT inNotifyEventProc,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_NOTIFYPRINTCOMPLETION inNotifyPrintCompleteProc,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_NOTIFYMAINTENANCECOMPLETION inNotifyMaintenanceCompleteProc,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_NOTIFYINITIALIZECOMPLETION inNotifyInitializeCompleteProc );

    /// <summary>
    /// Takes the handle that PSM_OpenPrinter wrote through its ref argument. The four callbacks
    /// given to PSM_OpenPrinter are marshaled as raw function pointers. The caller must keep those
    /// delegates referenced at least until this returns, or the garbage collector may reclaim them
    /// while native code can still call them.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_ClosePrinter( IntPtr inPrinterHandle );

    /// <summary>
    /// Needs no printer handle; the version struct is passed by ref, so the native side writes into
    /// the caller's own instance.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetSDKVersion( ref Common.PSMSDKCommonDefines.PSM_SDKVERSIONINFO outSDKVersion );

    /// <summary>
    /// Like the information getters below, output comes back through a ref struct whose managed
    /// layout has to match the native one field for field.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPrinterStatus( IntPtr inPrinterHandle, ref Common.PSMSDKCommonDefines.PSM_PRINTERSTATUS outPrinterStatus );


    /*************************/
    /**    GetInformation   **/
    /*************************/
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPrinterInformation( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Common.PSMSDKCommonDefines.PSM_INFO_PRINTER outPrinterInfo );

    /// <summary>
    /// Binds the PSM_GetPrinterInformation export again with a firmware-version struct. The info ID
    /// must select data shaped like this struct, because the marshaler copies by the managed type,
    /// not by the ID.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetFirmwareVesion( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Common.PSMSDKCommonDefines.PSM_INFO_FIRMWAREVERSION outPrinterInfo );

    /// <summary>
    /// Paper variant of the shared export, using the D700-specific struct rather than a common one.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPaperInformation( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Define.D700.PSM_INFO_PAPER outPrinterInfo );

    /// <summary>
    /// Ink cartridge variant of the shared export, again with a D700-specific struct.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetInkCartridgeInformation( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Define.D700.PSM_INFO_INKCARTRIDGE outPrinterInfo );

    /// <summary>
    /// Maintenance tank variant of the shared export, with a D700-specific struct.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetMaintenanceTankInformation(
        IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Define.D700.PSM_INFO_MAINTENANCETANK outPrinterInfo );

    /// <summary>
    /// Print counter variant of the shared export, using the common struct rather than a D700 one.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetTotalNumberPrintInformation(
        IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Common.PSMSDKCommonDefines.PSM_INFO_TOTALNUMBERPRINT outPrinterInfo );

    /// <summary>
    /// Pack1 variant of the shared export, with a D700-specific struct.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPack1Information( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Define.D700.PSM_INFO_PACK1 outPack1Info );

    /// <summary>
    /// Printer life variant of the shared export, with a D700-specific struct.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_GetPrinterInformation", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPrinterLifeInformation(
        IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INFO_ID inPrinterInfoID,
        ref Define.D700.PSM_INFO_PRINTER_LIFE outPrinterInfo );


    /**************/
    /**  Others  **/
    /**************/

    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PreparePrint( IntPtr inPrinterHandle );

    /// <summary>
    /// The event code is a plain int, so any enum value the caller holds must be cast before it is
    /// passed.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_ResetEvent( IntPtr inPrinterHandle, int inEventCode );
    /// <summary>
    /// Extended form that adds which reply button answers the event, taken from the common
    /// reply-button enum.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_ResetEventEx( IntPtr inPrinterHandle, int inEventCode,
        Common.PSMSDKCommonDefines.PSM_REPLY_BUTTON in_ReplyButtonType );
    /// <summary>
    /// The initialization mode is taken from the common flag enum and passed by value.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_InitializePrinter( IntPtr inPrinterHandle, Common.PSMSDKCommonDefines.PSM_INITIALIZE_FLAG InitializeFlag );


    #endregion

    /*****************************/
    /**    printing method      **/
    /*****************************/

    #region printing method

    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_BeginJob( IntPtr in_pPrinterHandle, IntPtr in_pDevmode, ref IntPtr out_pJobID,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_NOTIFYPRINTCOMPLETION_EX in_NotifyPrintCompletionEx, IntPtr in_pPrintDC, IntPtr in_pExReserve );

    /// <summary>
    /// The job ID arrives here as a uint, while PSM_BeginJob writes it into a ref IntPtr, so
    /// callers narrow that value before passing it here and to PSM_EndJob and PSM_CancelJob.
    /// in_bDisablePrintDraw uses default bool marshaling, which is a 4-byte Win32 BOOL. A null
    /// delegate is passed as a null function pointer. The overload just above this comment takes
    /// the callback as a raw IntPtr instead.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PrintRequest( IntPtr in_pPrinterHandle, uint in_nJobID, Common.PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType,
        IntPtr in_pImage, IntPtr in_pstDrawRect, int in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional );

    // some projects need native IntPtr-based overload for PSM_OPTIONAL_PRINT_DRAW callback function.
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PrintRequest( IntPtr in_pPrinterHandle, uint in_nJobID, Common.PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType,
        IntPtr in_pImage, IntPtr in_pstDrawRect, int in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw,
        IntPtr in_pCallbackOptionalPrintDraw, IntPtr in_pOptional );

    /// <summary>
    /// Same export, but the draw rectangle is passed by ref, so the marshaler hands the address of
    /// the caller's PSMRect to native code for the length of the call. The IntPtr forms leave it to
    /// the caller to supply that address.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PrintRequestRect( IntPtr in_pPrinterHandle, uint in_nJobID, Common.PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType,
        IntPtr in_pImage, ref Define.D700.PSMRect in_pstDrawRect, int in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional );

    /// <summary>
    /// Passes the image as a COM IStream, marshaled as an interface pointer, in place of the IntPtr
    /// to image data.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PrintRequest_forStream( IntPtr in_pPrinterHandle, uint in_nJobID, Common.PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType,
        System.Runtime.InteropServices.ComTypes.IStream in_iStream, IntPtr in_pstDrawRect, int in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional );

    /// <summary>
    /// Combines the stream argument with the by-ref rectangle, making five managed bindings in
    /// total for the one native PSM_PrintRequest export.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_PrintRequest", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PrintRequestRect_forStream( IntPtr in_pPrinterHandle, uint in_nJobID, Common.PSMSDKCommonDefines.PSM_PRINT_IMAGE_SOURCE in_eImageType,
        System.Runtime.InteropServices.ComTypes.IStream in_iStream, ref Define.D700.PSMRect in_pstDrawRect, int in_nCopies, ref IntPtr out_pPrintID, IntPtr in_pDevmode, bool in_bDisablePrintDraw,
        [MarshalAs( UnmanagedType.FunctionPtr )] PSM_OPTIONAL_PRINT_DRAW in_pCallbackOptionalPrintDraw, IntPtr in_pOptional );

    /// <summary>
    /// Closes the job that PSM_BeginJob opened, using the same narrowed uint ID.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_EndJob( IntPtr in_pPrinterHandle, uint in_nJobID );

    /// <summary>
    /// Takes the same handle and ID pair as PSM_EndJob. The completion delegate given to
    /// PSM_BeginJob falls under the same lifetime rule as the open-printer callbacks.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_CancelJob( IntPtr in_pPrinterHandle, uint in_nJobID );


    /// <summary>
    /// Only the handle is passed, not a job ID, so the result describes the printer as a whole
    /// rather than one job.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_GetPrintingInformation( IntPtr in_pPrinterHandle, ref Common.PSMSDKCommonDefines.PSM_PRINTING_INFO out_pPrintingInfo );

    #endregion

    /************************/
    /**    utility method  **/
    /************************/

    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_InitInstance();

    /// <summary>
    /// Counterpart of PSM_InitInstance; neither takes arguments, so whatever they set up or tear
    /// down lives inside the native library.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_ExitInstance();

    /*****************************/
    /** enumerate from registry methid **/
    /*****************************/
    #region enumerate from registry methid
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_EnumRegisteredPrinters( [In, Out] Common.PSMSDKCommonDefines.PSM_REGISTEREDPRINTER[] out_pstRegisteredPrinter,
        uint in_cbBuf, ref IntPtr out_pcbNeeded );
    #endregion

    /*****************************/
    /**       maintainance      **/
    /*****************************/
    #region maintainance

    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PerformCleaning( IntPtr in_pPrinterHandle, Define.D700.PSM_MAINTENANCEID in_nMaintenanceID,
        ref Define.D8001000.PSM_MAINTENANCE_CLEANING in_pParameter, ref IntPtr out_pReturn );

    /// <summary>
    /// Here the parameter stays a raw IntPtr and the result is copied into a typed auto nozzle
    /// check struct by ref. PSM_PerformCleaning does the reverse, typing the parameter and leaving
    /// the return as a ref IntPtr.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, EntryPoint = "PSM_PerformMaintenance", CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PerformAutoCleaning( IntPtr in_pPrinterHandle, Define.D700.PSM_MAINTENANCEID in_nMaintenanceID, IntPtr in_pParameter,
        ref Define.D8001000.PSM_MAINTENANCE_RETURN_AUTONOZZLECHECK out_pReturn );

    /// <summary>
    /// Fully untyped binding of the maintenance export, where out_pReturn is passed by value rather
    /// than by ref. The caller must allocate any parameter and result buffers, for example with
    /// Marshal.AllocHGlobal, read them back with Marshal.PtrToStructure, and free them afterwards.
    /// </summary>
    [DllImport( sPsmSdkLibDLLName, CallingConvention = CallingConvention.Cdecl )]
    public static extern Common.PSMSDKCommonDefines.PSMERROR PSM_PerformMaintenance( IntPtr in_pPrinterHandle, Define.D700.PSM_MAINTENANCEID in_nMaintenanceID, IntPtr in_pParameter,
        IntPtr out_pReturn );

    #endregion
}
