/*
 * Defines the callback delegates and the contract a print controller implements: initialize and
 * close, a status query, a job sequence, and eight events for SDK notifications, print completion
 * and initialize completion. Each D700-suffixed delegate repeats the signature of its unsuffixed
 * twin, so the interface exposes two parallel event sets.
 */
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKEvents;
using System;

namespace GarveVex
{
    #region Delegates

    public delegate void NotifyEventDelegate(
        PSM_EVENTINFO notifyEventArgs, BeltaLix.Data.PrinterModelEnum modelEnum);

    public delegate void PrintProgressEventDelegate(PSM_PRINTCOMPLETIONINFO printNotifyEventArgs);

    public delegate void PrintNotifyExEventDelegate(PSM_PRINTCOMPLETIONINFO_EX printNotifyEventArgs);

    public delegate void InitNotifyEventDelegate(
        PSM_INITIALIZECOMPLETEINFO initEventArgs);

    public delegate void NotifyEventDelegateD700(
        PSM_EVENTINFO notifyEventArgs,
        BeltaLix.Data.PrinterModelEnum modelEnum);

    public delegate void PrintProgressEventDelegateD700(PSM_PRINTCOMPLETIONINFO printNotifyEventArgs);

    public delegate void PrintNotifyExEventDelegateD700(PSM_PRINTCOMPLETIONINFO_EX printNotifyEventArgs);

    public delegate void InitNotifyEventDelegateD700(
        PSM_INITIALIZECOMPLETEINFO initEventArgs);

    #endregion

    public interface ISldPrintController
    {
        bool? Initialized { get; set; }

        bool NozzleCheck { get; set; }

        BeltaLix.PrinterMedia.PrinterDetail PrinterDetail { get; set; }

        #region Events

        public event NotifyEventDelegate NotifyEvent;

        public event PrintProgressEventDelegate PrintProgressNotifyEvent;

        public event PrintNotifyExEventDelegate PrintExNotifyEvent;

        public event InitNotifyEventDelegate InitNotifyEvent;

        public event NotifyEventDelegateD700 NotifyEventD700;

        public event PrintProgressEventDelegateD700 PrintProgressNotifyEventD700;

        public event PrintNotifyExEventDelegateD700 PrintExNotifyEventD700;

        public event InitNotifyEventDelegateD700 InitNotifyEventD700;

        #endregion

        void ClosePrinter();

        /// <summary>
        /// Takes a nullable flag, unlike the NozzleCheck property, which is a plain bool.
        /// </summary>
        PSMSDKCommonDefines.PSMERROR InitializePrinter(bool? nozzleCheck);

        PSMSDKCommonDefines.PSMERROR GetPrinterStatus(ref PSMSDKCommonDefines.PSM_STATUS message);

        /// <summary>
        /// Fills jobId by reference; PrintRequest, EndJob and CancelJob each take that id by value,
        /// and devMode is passed by reference here and in PrintRequest.
        /// </summary>
        PSMSDKCommonDefines.PSMERROR BeginJob(ref byte[] devMode, ref uint jobId);

        /// <summary>
        /// Returns a print handle through printId, a native-sized integer, alongside the PSMERROR
        /// result.
        /// </summary>
        PSMSDKCommonDefines.PSMERROR PrintRequest(string fileName, ref byte[] devMode, int xOffset, int yOffset, int copies, uint jobId, ref nint printId);

        void FreePointers();

        PSMSDKCommonDefines.PSMERROR EndJob(uint jobId);

        /// <summary>
        /// Returns the controller's own CancelSuccess type rather than a PSMERROR like the other
        /// job calls.
        /// </summary>
        SldPrintController.CancelSuccess CancelJob(uint jobId);
    }
}
