using D700D800Wrapper;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using static D700D800Wrapper.Common.PSMSDKEvents;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using D700D800Wrapper.Define.D700;
using PicWrapper64;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using static D700D800Wrapper.D700.PSM_SDKD700;

namespace GarveVex;

/// <summary>
/// Wraps the two printer SDK entry points: one for the D700 and PSMSDKLib for the other models.
/// Each method picks the entry point from PrinterDetail.PrinterModelEnum. The static OnPSM_*
/// callbacks route SDK notifications back to the matching registered instance.
/// </summary>
public sealed class SldPrintController : ISldPrintController
{
    /// <summary>
    /// These completion delegates are static, so whichever delegate is passed to BeginJob stays
    /// reachable for the life of the process unless it is reassigned. If one is never assigned,
    /// BeginJob passes null for that model.
    /// </summary>
    public static D700D800Wrapper.Common.PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX printExCompleteD700;
    public static D700D800Wrapper.Common.PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX printExCompleteD800;
    public static D700D800Wrapper.Common.PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX printExCompleteD1000;
    public static D700D800Wrapper.Common.PSMSDKEvents.PSM_NOTIFYPRINTCOMPLETION_EX printExCompleteD500;
    public static D700D800Wrapper.Common.PSMSDKEvents.PSM_OPTIONAL_PRINT_DRAW fnCallbackPrintdraw;
    /// <summary>
    /// The callbacks search this list by printer handle plus model; the string key plays no part in
    /// the lookup. If two entries share a handle and model, the first in enumeration order receives
    /// the notification.
    /// </summary>
    public static Dictionary<string, SldPrintController> PrintControllerList { get; } = new();
    public static readonly ConcurrentDictionary<string?, PrinterStatusSelection> OpenPrinterList = new();
    private readonly List<IntPtr> _imagePointers = [];


    public SldPrintController(PrinterDetail printerDetail)

    {
        PrinterDetail = printerDetail;

    }

    /// <summary>
    ///     Unique Identification for Printer Handle.
    /// </summary>
    /// <param name="Handle">Printer Handle of the Media.</param>
    public record PrinterIdentity(IntPtr Handle, PrinterModelEnum PrinterModelEnum);



    /// <summary>
    /// Static, so one lock is shared by every controller. ClosePrinter and the static
    /// GetPrinterStatus take it, so a close never overlaps a status query made through that
    /// overload.
    /// </summary>
    private static readonly object OpenLock = new();

    /// <summary>
    /// false until initialised; null while an accepted InitializePrinter request waits for its
    /// completion callback, whose handler (019 SldInitialize) sets true (completed OK) or false.
    /// </summary>
    public bool? Initialized { get; set; } = false;
    public bool NozzleCheck { get; set; }




    public event NotifyEventDelegate NotifyEvent;

    public event PrintProgressEventDelegate PrintProgressNotifyEvent;

    public event PrintNotifyExEventDelegate PrintExNotifyEvent;

    public event InitNotifyEventDelegate InitNotifyEvent;
    public event NotifyEventDelegateD700 NotifyEventD700;

    public event PrintProgressEventDelegateD700 PrintProgressNotifyEventD700;

    public event PrintNotifyExEventDelegateD700 PrintExNotifyEventD700;

    public event InitNotifyEventDelegateD700 InitNotifyEventD700;
    public PrinterDetail PrinterDetail { get; set; }

    /// <summary>
    ///     Close printer identified by the given handle
    /// </summary>
    public void ClosePrinter()
    {
        lock (OpenLock)
        {
            if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
            {
                PSM_ClosePrinter(PrinterDetail.Handle);
            }
            else
            {
                PSMSDKLib.PSM_ClosePrinter(PrinterDetail.Handle);
            }

        }

    }

    /// <summary>
    ///     Initialize printer identified by the given handle.
    ///     set PSM_INITIALIZE_FLAG depending on the value of nozzlecheck when true then ,initialize with nozzle check and vice versa.
    /// </summary>
    /// <param name="nozzleCheck">to switch between nozzle check values.</param>
    /// <returns>return <see cref="PSMERROR" /> such as PSM_ERR_SUCCESS ,PSMERROR = INVALID_HANDLE ,PARAMETER ,PROGRESS , ISSUSPEND , LINKCHECK</returns>
    public PSMERROR InitializePrinter(bool? nozzleCheck)
    {
        // Mapping: null gives PSM_INIT_FINISH, true gives PSM_INIT_NOZZLECHECK and false gives
        // PSM_INIT_NONE. The null case is a third mode, not a default to NONE.
        PSM_INITIALIZE_FLAG iFlag;
        if (nozzleCheck != null)
        {
            if ((bool)nozzleCheck)
            {
                iFlag = PSM_INITIALIZE_FLAG.PSM_INIT_NOZZLECHECK;
            }
            else
            {
                iFlag = PSM_INITIALIZE_FLAG.PSM_INIT_NONE;
            }
        }
        else
        {
            iFlag = PSM_INITIALIZE_FLAG.PSM_INIT_FINISH;
        }

        // This call runs without OpenLock, unlike ClosePrinter. Initialized is pending (null) before
        // the call, since the completion callback may come before it returns.
        var initialized = Initialized;
        Initialized = null;
        PSMERROR eError;
        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_InitializePrinter(PrinterDetail.Handle, iFlag);

        }
        else
        {
            eError = PSMSDKLib.PSM_InitializePrinter(PrinterDetail.Handle, iFlag);
        }

        if (eError != PSMERROR.PSMERROR_NO_ERROR)
            Initialized = initialized;
        return eError;
    }

    /// <summary>
    ///     Get printer status for the given printer handle.
    ///     Ref : pages 117(D700) 89(D800 ,D1000)
    /// </summary>
    /// <param name="message">printer status of PSM_STATUS type with values such as INVALID ,INITIALIZING etc.</param>
    /// <returns>
    ///     <see cref="PSMERROR" /> depending on the value of the error number received from
    ///     the printer such as PSM_ERR_SUCCESS ,PSM_ERR_ERROR ,INVALID_HANDLE
    /// </returns>
    public PSMERROR GetPrinterStatus(ref PSM_STATUS message)
    {
        var psmPrinterStatus = new PSM_PRINTERSTATUS();
        PSMERROR eError;


        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_GetPrinterStatus(PrinterDetail.Handle, ref psmPrinterStatus);
        }
        else
        {
            eError = PSMSDKLib.PSM_GetPrinterStatus(PrinterDetail.Handle, ref psmPrinterStatus);
        }

        // message is set whatever eError holds, so check the return value before trusting the
        // status.
        message = psmPrinterStatus.Status;

        return eError;
    }

    /// <summary>
    ///     Get printer status for the given printer handle.
    ///     Ref : pages 117(D700) 89(D800 ,D1000)
    /// </summary>
    /// <param name="printerHandle"></param>
    /// <param name="printerModelEnum"></param>
    /// <param name="message">printer status of PSM_STATUS type with values such as INVALID ,INITIALIZING etc.</param>
    /// <returns>
    ///     <see cref="PSMERROR" /> depending on the value of the error number received from
    ///     the printer such as PSM_ERR_SUCCESS ,PSM_ERR_ERROR ,INVALID_HANDLE
    /// </returns>
    public static PSMERROR GetPrinterStatus(IntPtr printerHandle, PrinterModelEnum printerModelEnum, ref PSM_STATUS message)
    {
        lock (OpenLock)
        {
            var psmPrinterStatus = new PSM_PRINTERSTATUS();
            PSMERROR eError;


            if (printerModelEnum == PrinterModelEnum.D700)
            {
                eError = PSM_GetPrinterStatus(printerHandle, ref psmPrinterStatus);
            }
            else
            {
                eError = PSMSDKLib.PSM_GetPrinterStatus(printerHandle, ref psmPrinterStatus);
            }

            message = psmPrinterStatus.Status;
            return eError;
        }
    }

    /// <summary>
    ///     Preparation of print is done by PSM_PreparePrint() .
    /// </summary>
    /// <returns>
    ///     <see cref="PSMERROR" /> values indicating various errors such as
    ///     PSM_ERR_SUCCESS,INVALID_HANDLE,PARAMETER,DRIVECHECK,PROGRESS,ISSUSPEND,READCONFLICT,ERROR
    ///     If the function returns PSM_ERR_PROGRESS, call the function PSM_PreparePrint again after some time.
    /// </returns>
    public static PSMERROR PreparePrint(IntPtr printerHandle, PrinterModelEnum printerModelEnum)
    {


        // Only one attempt is made here. Any PSM_ERR_PROGRESS goes back to the caller, which must
        // retry.
        if (printerModelEnum == PrinterModelEnum.D700)
        {
            return PSM_PreparePrint(printerHandle);
        }
        else
        {
            return PSMSDKLib.PSM_PreparePrint(printerHandle);
        }
    }

    /// <summary>
    ///     Printing begins here and we retrieve the Job ID.
    /// </summary>
    public PSMERROR BeginJob(ref byte[] devMode, ref uint jobId)
    {
        IntPtr portMe;
        // A null devMode reaches the SDK as IntPtr.Zero.
        if (devMode == null)
            portMe = IntPtr.Zero;
        else
        {
            // The size of a byte is 1, so the block is exactly devMode.Length bytes. For example,
            // a 200-byte devMode gives a 200-byte block.
            portMe = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(byte)) * devMode.Length);
            Marshal.Copy(devMode, 0, portMe, devMode.Length);
        }
        PSMERROR eError;
        IntPtr psmPrinterStatus = IntPtr.Zero;
        IntPtr context = IntPtr.Zero;
        IntPtr contextD700 = IntPtr.Zero;

        // The order here differs from the other methods. D1000, D800 and D500 are named and any
        // other model falls through to the D700 entry point with printExCompleteD700. Elsewhere
        // only D700 is named and every other model goes to PSMSDKLib.
        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D1000)
        {
            eError = PSMSDKLib.PSM_BeginJob(PrinterDetail.Handle, portMe, ref psmPrinterStatus, printExCompleteD1000,
                context, contextD700);
        }
        else if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D800)
        {
            eError = PSMSDKLib.PSM_BeginJob(PrinterDetail.Handle, portMe, ref psmPrinterStatus, printExCompleteD800,
                IntPtr.Zero, IntPtr.Zero);
        }
        else if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D500)
        {
            eError = PSMSDKLib.PSM_BeginJob(PrinterDetail.Handle, portMe, ref psmPrinterStatus, printExCompleteD500,
                IntPtr.Zero, IntPtr.Zero);
        }
        else
        {
            eError = PSM_BeginJob(PrinterDetail.Handle, portMe, ref psmPrinterStatus, printExCompleteD700, IntPtr.Zero, IntPtr.Zero);
        }

        // The unmanaged copy lives only for the duration of the BeginJob call. FreeHGlobal does
        // nothing when portMe is IntPtr.Zero, so the null devMode path needs no separate check.
        Marshal.FreeHGlobal(portMe);
        // The value the SDK wrote through psmPrinterStatus is taken as the job ID and converted
        // from a pointer-sized integer to uint. Pass this same value to EndJob and CancelJob.
        jobId = (uint)psmPrinterStatus;

        return eError;
    }

    /// <summary>
    ///     Get pointer for psm rectangle.
    /// </summary>
    /// <param name="xOffset"></param>
    /// <param name="yOffset"></param>
    /// <returns></returns>
    private static IntPtr GetPtrForPsmRect(int xOffset, int yOffset)
    {
        PSMRect psmRect;

        psmRect.nLeft = xOffset;
        psmRect.nTop = yOffset;

        psmRect.nBottom = 0;
        psmRect.nRight = 0;

        var psmRectPtr = Marshal.AllocHGlobal(Marshal.SizeOf(psmRect));
        Marshal.StructureToPtr(psmRect, psmRectPtr, false);
        return psmRectPtr;
    }

    /// <summary>
    ///     Sends one rendered image file of the job to the printer with its DEVMODE, copies and draw
    ///     rectangle. The file name, rectangle and DEVMODE blocks stay allocated until FreePointers,
    ///     because the SDK may read them while the job prints.
    /// </summary>
    public PSMERROR PrintRequest(string fileName, ref byte[] devMode, int xOffset, int yOffset, int copies, uint jobId, ref nint printId)
    {
        IntPtr pImage = Marshal.StringToHGlobalUni(fileName);
        IntPtr pDrawRect = GetPtrForPsmRect(xOffset, yOffset);
        IntPtr pDevMode = Marshal.AllocHGlobal(devMode.Length);
        Marshal.Copy(devMode, 0, pDevMode, devMode.Length);
        _imagePointers.AddRange([pImage, pDrawRect, pDevMode]);

        PSMERROR eError;
        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_PrintRequest(PrinterDetail.Handle, jobId, PSM_PRINT_IMAGE_SOURCE.PSM_PRINT_IMAGE_SOURCE_FILE, pImage,
                pDrawRect, copies, ref printId, pDevMode, fnCallbackPrintdraw == null, fnCallbackPrintdraw, IntPtr.Zero);
        }
        else
        {
            eError = PSMSDKLib.PSM_PrintRequest(PrinterDetail.Handle, jobId, PSM_PRINT_IMAGE_SOURCE.PSM_PRINT_IMAGE_SOURCE_FILE, pImage,
                pDrawRect, copies, ref printId, pDevMode, fnCallbackPrintdraw == null, fnCallbackPrintdraw, IntPtr.Zero);
        }

        return eError;
    }

    /// <summary>
    ///     Frees the blocks PrintRequest kept for the job.
    /// </summary>
    public void FreePointers()
    {
        foreach (var pointer in _imagePointers)
        {
            Marshal.FreeHGlobal(pointer);
        }
        _imagePointers.Clear();
    }

    /// <summary>
    ///     End the current print job
    /// </summary>
    public PSMERROR EndJob(uint jobId)
    {
        PSMERROR eError;
        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_EndJob(PrinterDetail.Handle, jobId);
        }
        else
        {
            eError = PSMSDKLib.PSM_EndJob(PrinterDetail.Handle, jobId);
        }

        return eError;
    }

    /// <summary>
    ///     Cancel the current print job .
    /// </summary>
    /// <returns>enum <see cref="CancelSuccess" /> </returns>
    public CancelSuccess CancelJob(uint jobId)
    {
        PSMERROR eError;
        if (PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_CancelJob(PrinterDetail.Handle, jobId);
        }
        else
        {
            eError = PSMSDKLib.PSM_CancelJob(PrinterDetail.Handle, jobId);
        }

        // Only these four codes are mapped one-to-one. Every other PSMERROR becomes
        // CancelSuccess.Error, so the specific SDK code is lost to the caller.
        return eError switch
        {
            PSMERROR.PSM_ERR_SUCCESS => CancelSuccess.Ok,
            PSMERROR.PSM_ERR_PARAM => CancelSuccess.Parameter,
            PSMERROR.PSM_ERR_LOCKREJECT => CancelSuccess.LockReject,
            PSMERROR.PSM_ERR_MAINT => CancelSuccess.Maint,
            _ => CancelSuccess.Error
        };
    }



    /// <summary>
    ///     Reset the error message set in the printer by specifying its handle.
    /// </summary>
    public static void Reset(IntPtr _printerHandle, PrinterModelEnum modelEnum, int eventCode)
    {
        // The SDK result is discarded. Use ResetEx when the outcome matters.
        if (modelEnum == PrinterModelEnum.D700)
        {
            PSM_ResetEvent(_printerHandle, eventCode);

        }
        else
        {
            PSMSDKLib.PSM_ResetEvent(_printerHandle, eventCode);
        }
    }

    /// <summary>
    ///     Reset the error message set in the printer by specifying its handle.
    ///     Also pass the reply to the printer in case .
    /// </summary>
    public static string ResetEx(IntPtr printerHandle, int eventCode, PrinterModelEnum modelEnum, PSM_REPLY_BUTTON reply)
    {
        PSMERROR eError;
        if (modelEnum == PrinterModelEnum.D700)
        {
            eError = PSM_ResetEventEx(printerHandle, eventCode, reply);

        }
        else
        {
            eError = PSMSDKLib.PSM_ResetEventEx(printerHandle, eventCode, reply);
        }

        // The SDK result is turned into text by StatusHelper.GetError rather than returned as
        // PSMERROR.
        return StatusHelper.GetError(eError);
    }


    /// <summary>
    /// pointer must be non-null and readable for at least Marshal.SizeOf(PSM_SDKVERSIONINFO) bytes.
    /// The returned value is whatever PtrToStructure reads from that memory.
    /// </summary>
    private unsafe PSM_SDKVERSIONINFO UnMarshalArray(IntPtr pointer)
    {
        int size = Marshal.SizeOf(typeof(PSM_SDKVERSIONINFO));
        var arrayElement = new PSM_SDKVERSIONINFO();
        var stringToAppend = new StringBuilder();
        for (int a = 0; a < size + 1; a++)
        {
            stringToAppend.Append(" ");
        }
        arrayElement.SDKVersionInfo = stringToAppend.ToString();

        var dp1 = (byte*)pointer.ToPointer();
        var uml = new UnmanagedMemoryStream(dp1, 8, 8, FileAccess.Read);
        byte[] mb = new byte[8];
        uml.Read(mb, 0, 8);
        arrayElement = (PSM_SDKVERSIONINFO)Marshal.PtrToStructure(pointer, typeof(PSM_SDKVERSIONINFO));

        return arrayElement;

    }


    public static void OnPSM_NOTIFYEVENTD700(ref PSM_EVENTINFO eventInfo)
    {
        // With no match, FirstOrDefault returns a default pair whose Value is null. That ends the
        // call here without raising anything.
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700);
        if (printController == null)
        {
            return;
        }

        // D700 notifications raise NotifyEventD700. The D800, D1000 and D500 callbacks raise the
        // shared NotifyEvent and pass their own model so subscribers can tell them apart.
        printController.NotifyEventD700?.Invoke(eventInfo, PrinterModelEnum.D700);


    }
    /// <summary>
    /// Same lookup as the D700 callback. A missing controller or missing subscriber is skipped
    /// through the null-conditional calls.
    /// </summary>
    public static void OnPSM_NOTIFYEVENTD800(ref PSM_EVENTINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D800);
        printController?.NotifyEvent?.Invoke(eventInfo, PrinterModelEnum.D800);

    }
    public static void OnPSM_NOTIFYEVENTD1000(ref PSM_EVENTINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D1000);
        printController?.NotifyEvent?.Invoke(eventInfo, PrinterModelEnum.D1000);
    }
    public static void OnPSM_NOTIFYEVENTD500(ref PSM_EVENTINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D500);
        printController?.NotifyEvent?.Invoke(eventInfo, PrinterModelEnum.D500);
    }



    /// <summary>
    /// Basic completion notifications go to PrintProgressNotifyEventD700 for the D700 and to
    /// PrintProgressNotifyEvent for the other models. Neither carries the model.
    /// </summary>
    public static void OnPSM_NOTIFYPRINTCOMPLETIOND700(ref PSM_PRINTCOMPLETIONINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700);

        printController?.PrintProgressNotifyEventD700?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIOND800(ref PSM_PRINTCOMPLETIONINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D800);

        printController?.PrintProgressNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIOND1000(ref PSM_PRINTCOMPLETIONINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D1000);

        printController?.PrintProgressNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIOND500(ref PSM_PRINTCOMPLETIONINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D500);

        printController?.PrintProgressNotifyEvent?.Invoke(eventInfo);
    }

    /// <summary>
    /// The extended completion info carries the handle in pPrinterHandle, not PrinterHandle. The
    /// lookup below must use that field.
    /// </summary>
    public static void OnPSM_NOTIFYPRINTCOMPLETIONEXD700(ref PSM_PRINTCOMPLETIONINFO_EX eventInfo)
    {
        var handle = eventInfo.pPrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700);

        printController?.PrintExNotifyEventD700?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIONEXD800(ref PSM_PRINTCOMPLETIONINFO_EX eventInfo)
    {
        var handle = eventInfo.pPrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D800);

        printController?.PrintExNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIONEXD1000(ref PSM_PRINTCOMPLETIONINFO_EX eventInfo)
    {
        var handle = eventInfo.pPrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D1000);

        printController?.PrintExNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYPRINTCOMPLETIONEXD500(ref PSM_PRINTCOMPLETIONINFO_EX eventInfo)
    {
        var handle = eventInfo.pPrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D500);

        printController?.PrintExNotifyEvent?.Invoke(eventInfo);
    }

    /// <summary>
    /// Maintenance completions are accepted and ignored for every model; no event is raised.
    /// </summary>
    public static void OnPSM_NOTIFYMAINTENANCECOMPLETIOND700(ref PSM_MAINTENANCECOMPLETEINFO eventInfo) { }
    public static void OnPSM_NOTIFYMAINTENANCECOMPLETIOND800(ref PSM_MAINTENANCECOMPLETEINFO eventInfo) { }
    public static void OnPSM_NOTIFYMAINTENANCECOMPLETIOND1000(ref PSM_MAINTENANCECOMPLETEINFO eventInfo) { }
    public static void OnPSM_NOTIFYMAINTENANCECOMPLETIOND500(ref PSM_MAINTENANCECOMPLETEINFO eventInfo) { }

    /// <summary>
    /// Initialization completions go to InitNotifyEventD700 for the D700 and to InitNotifyEvent for
    /// the other models.
    /// </summary>
    public static void OnPSM_NOTIFYINITIALIZECOMPLETIOND700(ref PSM_INITIALIZECOMPLETEINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D700);

        printController?.InitNotifyEventD700?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYINITIALIZECOMPLETIOND800(ref PSM_INITIALIZECOMPLETEINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D800);

        printController?.InitNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYINITIALIZECOMPLETIOND1000(ref PSM_INITIALIZECOMPLETEINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D1000);

        printController?.InitNotifyEvent?.Invoke(eventInfo);
    }
    public static void OnPSM_NOTIFYINITIALIZECOMPLETIOND500(ref PSM_INITIALIZECOMPLETEINFO eventInfo)
    {
        var handle = eventInfo.PrinterHandle;
        var (key, printController) = PrintControllerList.FirstOrDefault(p =>
            p.Value.PrinterDetail.Handle == handle &&
            p.Value.PrinterDetail.PrinterModelEnum == PrinterModelEnum.D500);

        printController?.InitNotifyEvent?.Invoke(eventInfo);
    }

    /// <summary>
    ///     Status of the printer after printing has been cancelled.
    /// </summary>
    public enum CancelSuccess
    {
        //Successful.
        Ok,

        //parameter error.
        Parameter,

        //lock was rejected.
        LockReject,

        //printer is under maintenance.
        Maint,

        //Other errors.
        Error,

        //Job is paused and cannot be cancelled (not reported by CancelJob).
        NoCancelPaused,

        // Names the print engine (019) uses for these results.
        CancelSuccess = Ok,
        NoCancelPrinting = Parameter,
        Aborting = LockReject,
        Pausing = Maint
    }

    /// <summary>
    ///     Status of the printer.
    /// </summary>
    public enum Printerstatus
    {
        //Standby state.
        Standby = 0,

        //Printing.
        Printing,

        //Error.
        Error,

        //Operation state.
        Operating,

        //Sleep mode.
        Sleep,

        //Printer is not connected to host.
        Offline,

        //printer is busy.
        Busy,

        //Firmware update.
        Firmupdate = 100,

        //Invalid operation.
        Invalid = 999,

        // Names the print engine (019) uses for these states.
        Wakeup = Sleep,
        Maintenance = Operating,
        Firmware = Firmupdate,
        Unknown = Invalid
    }

    /// <summary>
    /// Forwards to the D700 event with the model supplied by the caller. The model is not checked
    /// against PrinterDetail.
    /// </summary>
    private void OnNotifyEventD700(PSM_EVENTINFO notifyeventargs, PrinterModelEnum modelenum)
    {
     
        NotifyEventD700?.Invoke(notifyeventargs, modelenum);
    }


}
