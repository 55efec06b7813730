/*
 * Sends one photo order to a print controller and reports its progress. PrepareJob runs the
 * printer preparation, one at a time per printer name. WritePrintOrder then does its work under a
 * lock shared by every instance: it begins a job, saves each print's image, sends each print with
 * its remaining copies and ends the job. After that it registers the order and polls until the job
 * reaches a final status. That status is fed by the controller's completion events, which the
 * constructor subscribes to and Dispose removes; events for another job id are dropped, page
 * events count copies and job events settle the order. Per-job progress goes out through
 * MivolixProgress only for an order registered with PrintingOrdersManage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using D700D800Wrapper.Common;
using ImageManage;
using ImageManage.Profile;
using BeltaLix;
using BeltaLix.Data;
using BeltaLix.DevModeManage;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.Status;
using SLDOutput.DevMode;
using BeltaLix.OrderStatus;
using static ImageManage.Extensions;
using PSM_PRINTCOMPLETIONINFO_EX = D700D800Wrapper.Common.PSMSDKEvents.PSM_PRINTCOMPLETIONINFO_EX;
using PSM_PRINT_COMPLETE_RESULT = D700D800Wrapper.Common.PSMSDKEvents.PSM_PRINT_COMPLETE_RESULT;
using PSMERROR = D700D800Wrapper.Common.PSMSDKCommonDefines.PSMERROR;
using PSM_STATUS = D700D800Wrapper.Common.PSMSDKCommonDefines.PSM_STATUS;
using GarveVex;

namespace SLDOutput;

public sealed partial class PrintSld : IPrintSld, IDisposable
{
    /// <summary>
    /// Holds the printer controller, printer details and media settings; its controller is the
    /// source of every event handled here.
    /// </summary>
    private PrintParameters _printParameters;
    private SldOrder? _sldOrder;
    private bool _driverColorManage;
    private bool _border;
    private bool _writeJpg;
    private bool _isCancelled;
    /// <summary>
    /// Color profile settings handed to each ImageProcessor when an image is saved.
    /// </summary>
    private ProfileSettings _profileSettings;
    /// <summary>
    /// Backing field of CurrentSuccessStatus; in this class it is read and written only through
    /// that property.
    /// </summary>
    private SuccessStatus _successStatus;
    /// <summary>
    /// Sum of Quantity over all prints in the order, set both in SendjobS and in WritePrintOrder;
    /// it is the total in every "n/total" message.
    /// </summary>
    private uint _totalPageCount;
    private bool CancelReset;
    /// <summary>
    /// Last page count passed to OnMivolixProgress. WritePrintOrder returns it as the printed
    /// count, and warnings report it.
    /// </summary>
    private uint _pagesPrinted;
    /// <summary>
    /// Static, so the send step of every PrintSld instance in the process runs one at a time,
    /// across all printers.
    /// </summary>
    private static readonly object PrepareLock = new();

    /// <summary>
    /// Raised for progress messages and for order warnings, with this instance as sender and a
    /// PrinterOrderStatus as payload.
    /// </summary>
    public event Progress? MivolixProgress;

    /// <summary>
    /// Subscribes four handlers on the controller, which keeps this instance reachable until
    /// Dispose removes them. The two basic notices are no-ops; only the EX notices change state.
    /// </summary>
    public PrintSld(PrintParameters printParameters, bool driverColorManage,bool border,ProfileSettings profileSettings ,CancellationToken token)
    {
        _driverColorManage = driverColorManage;
        _border = border;
        _profileSettings = profileSettings;
        _printParameters = printParameters;
        // Fixed to true here and passed to every SaveImage call.
        _writeJpg = true;
        Token = token;
        printParameters.SldPrintController.PrintProgressNotifyEvent += SldInteropPrintProgressNotifyEvent;
        printParameters.SldPrintController.PrintProgressNotifyEventD700 += SldInteropPrintProgressNotifyEventD700;
        printParameters.SldPrintController.PrintExNotifyEvent += SldPrintControllerPrintControllerExNotifyEvent;
        printParameters.SldPrintController.PrintExNotifyEventD700 += SldPrintControllerPrintControllerExNotifyEventD700;
    }

    /// <summary>
    /// Checked by the wait loops and passed to the printer preparation; a cancelled token ends
    /// WaitForPrint and WaitForPrinted with a cancelled result.
    /// </summary>
    public CancellationToken Token { get; set; }

    private SuccessStatus CurrentSuccessStatus
    {
        get => _successStatus;
        // Status only moves up in the numeric order of SuccessStatus: a value equal to or below
        // the current one is ignored. For example, once a job event has set Printed, a later page
        // event that sets Printing leaves Printed in place. A value that is accepted is copied to
        // the registered order as well.
        set
        {
            if (value <= _successStatus) return;
            if (_sldOrder != null) _sldOrder.SuccessStatus = value;
            _successStatus = value;
        }
    }

    /// <summary>
    /// Counts successful page events for the current job. A successful PreparePrint resets it to 0,
    /// and it is compared with _totalPageCount when a job reports Cancelled.
    /// </summary>
    private uint _currentPageCount { get; set; }

    /// <summary>
    /// Returns the preparation result; on failure PreparePrint has already removed the order from
    /// the busy list.
    /// </summary>
    public (bool, string) PrepareJob(SldOrder printOrder, int pageWidthMm, string printerName)
    {
        // Only one prepare per printer name may run at a time. A caller waits in 10-second steps
        // until it can add the name to the static set; the check and the add are one step under
        // the set's lock, which the wait releases.
        lock (PreparingPrinters)
            while (!PreparingPrinters.Add(printerName))
                Monitor.Wait(PreparingPrinters, 10000);
        (bool succcess, string message) = (false, "");
        try
        {
            (succcess, message) = PreparePrint(printOrder.Id, printOrder.PrinterDetail.PrinterLetter); //Sets _currentPageCount to 0
        }
        finally
        {
            // The printer name is removed also when PreparePrint throws, so later calls for that
            // printer do not wait forever.
            lock (PreparingPrinters) PreparingPrinters.Remove(printerName);
        }
        return (succcess, message);
    }

    /// <summary>
    /// Shared by all instances. It holds the names of printers whose preparation is in progress and
    /// is also the monitor object for the wait in PrepareJob.
    /// </summary>
    private static readonly HashSet<string> PreparingPrinters = new(); 
    
    /// <summary>
    /// Sends the whole order, then blocks until the job finishes, fails or is cancelled. The page
    /// count returned is the last count reported through OnMivolixProgress, and 0 on the early
    /// exits.
    /// </summary>
    public PrintingResult WritePrintOrder(SldOrder sldOrder, string tempFolder)
    {
        (SuccessStatus status, string message) = SendJobs(sldOrder, tempFolder);
        // A send that did not succeed returns before the order is registered, so no progress
        // events are raised for it.
        if (status != SuccessStatus.Printed)
            return new PrintingResult(status, 0, message, JobId);

        // A cancel request that arrived while sending cancels the job on the printer before
        // anything is registered.
        if (sldOrder.CancellationTokenSource.IsCancellationRequested)
        {
            CancelJob(); //Cancel current order
            return new PrintingResult(SuccessStatus.Cancelled, 0, message, JobId);
        }

        // The setter ignores values that are not higher, so this does not lower a status that was
        // already reached.
        CurrentSuccessStatus = SuccessStatus.NotSet;

        // Every copy counts as one page: two prints with quantities 2 and 3 give a total of 5.
        int page = sldOrder.SldPrints.Sum(p => p.Quantity);
        _totalPageCount = (uint)page;
        _sldOrder = sldOrder;
        PrinterHandle = _printParameters.SldPrintController.PrinterDetail.Handle;
        sldOrder.JobId = JobId; //This is here for informational purposes only
        // The order must be registered before progress is reported. OnMivolixProgress and UpdateJob
        // find the order through PrintingOrdersManage by job id, and they drop every event for an
        // order that is not registered.
        bool added = PrintingOrdersManage.AddPrintingOrder(sldOrder);
        // A false result ends the call before any wait, although the job has already been sent and
        // ended.
        if (!added)
            return new PrintingResult(SuccessStatus.Failed, 0, "Internal error", JobId);
        // First throws on an order with no prints. The first print only gives the opening progress
        // event a print id.
        SldPrint firstPrint = sldOrder.SldPrints.First();
        OnMivolixProgress(JobId, firstPrint.PrintId, "Printing", SuccessStatus.Printing, 0, _totalPageCount);
        (SuccessStatus success, string message2) = WaitForPrints(PrinterHandle, sldOrder); //Wait for every print to be completed
        // After every outcome of the wait this unregisters the order, deletes its image files and
        // drops it from the busy list.
        CleanupAndEnd(sldOrder);

        return new PrintingResult(success, _pagesPrinted, message2, JobId);
    }

    public bool IsCancelling { get; set; }
    private uint JobId { get; set; }
    private IntPtr PrinterHandle { get; set; }

    /// <summary>
    /// Handles page and job completions for non-D700 printers and ignores those for another job. A
    /// matching event first raises the status to at least Printing, which is what WaitForPrint
    /// polls for.
    /// </summary>
    private void SldPrintControllerPrintControllerExNotifyEvent(PSM_PRINTCOMPLETIONINFO_EX printNotifyEventArgs)
    {
        if (printNotifyEventArgs.nJobID != JobId) return;
        CurrentSuccessStatus = SuccessStatus.Printing;
        PrintProgress printProgress = GetPrintProgress(printNotifyEventArgs);
        ProcessPrint(printProgress);
    }

    /// <summary>
    /// The basic completion notice names only the printer and the document. Job and page progress
    /// come through the EX events, so this notice changes nothing here.
    /// </summary>
    private void SldInteropPrintProgressNotifyEvent(PSMSDKEvents.PSM_PRINTCOMPLETIONINFO printNotifyEventArgs)
    {
    }

    /// <summary>
    /// Like its non-D700 counterpart, the basic D700 notice leaves all state unchanged.
    /// </summary>
    private void SldInteropPrintProgressNotifyEventD700(PSMSDKEvents.PSM_PRINTCOMPLETIONINFO printNotifyEventArgs)
    {
    }

    /// <summary>
    /// The casts keep the numbers, so the SDK's object and result values must match the member
    /// order of PrintType (Job, Print) and PrintResult (Success, Cancelled, Failed).
    /// </summary>
    private static PrintProgress GetPrintProgress(PSM_PRINTCOMPLETIONINFO_EX printNotifyEventArgs)
    {
        return new PrintProgress
        {
            CompleteObject = (PrintType)printNotifyEventArgs.eCompleteObject,
            CompleteResult = (PrintResult)printNotifyEventArgs.eCompleteResult,
            JobID = printNotifyEventArgs.nJobID,
            PageID = printNotifyEventArgs.nPageID
        };
    }

    /// <summary>
    /// D700 handler: a cancelled result raises the status to Cancelled before ProcessPrint runs,
    /// and any other result raises it to Printing.
    /// </summary>
    private void SldPrintControllerPrintControllerExNotifyEventD700(PSM_PRINTCOMPLETIONINFO_EX printNotifyEventArgs)
    {
        if (printNotifyEventArgs.nJobID != JobId) return;
        if (printNotifyEventArgs.eCompleteResult == PSM_PRINT_COMPLETE_RESULT.CANCELLED)
        {
            CurrentSuccessStatus = SuccessStatus.Cancelled;
        }
        else
        {
            CurrentSuccessStatus = SuccessStatus.Printing;
        }

        PrintProgress printProgress = GetPrintProgress(printNotifyEventArgs);
        ProcessPrint(printProgress);
  
    }
    /// <summary>
    /// Job events settle the order's final status, and page events count copies. Job events report
    /// with print id 0, so their messages carry the n/total count instead of a print name.
    /// </summary>
    private void ProcessPrint(PrintProgress printProgress)
    {
        if (printProgress.CompleteObject == PrintType.Job)
        {
            switch (printProgress.CompleteResult)
            {
                case PrintResult.Success:
                    OnMivolixProgress(printProgress.JobID, 0, $"Printing complete: {printProgress.CompleteResult} ", SuccessStatus.Printed, _currentPageCount, _totalPageCount);
                    CurrentSuccessStatus = SuccessStatus.Printed;
                    break;
                case PrintResult.Failed:
                    OnMivolixProgress(printProgress.JobID, 0, $"Printing incomplete",SuccessStatus.Failed, _currentPageCount, _totalPageCount);
                    CurrentSuccessStatus = SuccessStatus.Failed;
                    break;
                case PrintResult.Cancelled:
                    // A job that reports Cancelled after every page was counted is treated as
                    // printed: with 5 of 5 pages counted, the order ends as Printed.
                    if (_currentPageCount == _totalPageCount)
                    {
                        OnMivolixProgress(printProgress.JobID, 0, "Printing complete", SuccessStatus.Printed, _currentPageCount,_totalPageCount);
                        CurrentSuccessStatus = SuccessStatus.Printed;
                        return;
                    }
                    // Sets the flag that WaitForCancel polls, which is how a cancel started by
                    // CancelJob completes.
                    _isCancelled = true;
                    // With CancelReset set, the status still becomes Cancelled, but the message
                    // says the job is restarting.
                    if (CancelReset)
                    {
                        CurrentSuccessStatus = SuccessStatus.Cancelled;
                        OnMivolixProgress(printProgress.JobID, 0, "Printing restarting", SuccessStatus.Printing, _currentPageCount,_totalPageCount);
                        return;
                    }
                    CurrentSuccessStatus = SuccessStatus.Cancelled;
                    OnMivolixProgress(printProgress.JobID, 0, "Printing cancelled",SuccessStatus.Cancelled, _currentPageCount, _totalPageCount);
                    break;
            }
            return;
        }
        // Any page event raises the status to at least Printing.
        CurrentSuccessStatus = SuccessStatus.Printing;
        switch (printProgress.CompleteResult)
        {
            case PrintResult.Success:
                // UpdateJob runs before the progress report, so that on the last copy
                // OnMivolixProgress sees IsPrinted equal to Quantity and deletes the temp image. A
                // print sent with 3 copies produces three Success events with the same page id,
                // raising IsPrinted from 0 to 3.
                _currentPageCount++;
                UpdateJob(printProgress.JobID, printProgress.PageID);
                const string message = " Printed ";
                OnMivolixProgress(printProgress.JobID, printProgress.PageID, message, SuccessStatus.Printing, _currentPageCount, _totalPageCount);
                break;
            case PrintResult.Failed:
                // A failed page is reported but does not set Failed; only a job-level Failed does.
                string message2 = $"Error on {_currentPageCount}/{_totalPageCount} prints";
                OnMivolixProgress(printProgress.JobID, printProgress.PageID, message2, SuccessStatus.Failed, _currentPageCount,
                    _totalPageCount);
                break;
            case PrintResult.Cancelled:
                CurrentSuccessStatus = SuccessStatus.Cancelled;
                break;
        }

    }

    /// <summary>
    /// Finds the registered order by job id and printer model, then the print whose PrintId came
    /// back from PrintRequest, and counts one more finished copy. Unknown orders or ids are
    /// ignored. SendjobS reads IsPrinted to skip copies already done when the order is sent again.
    /// </summary>
    private void UpdateJob(uint jobId, uint printId)
    {
        SldOrder? sldOrder = PrintingOrdersManage.GetSldOrder(jobId, _printParameters.PrinterDetail.PrinterModelEnum);
        if (sldOrder == null) return;
        SldPrint? sldPrint = sldOrder.SldPrints.Where(p => p.PrintId == printId).FirstOrDefault();
        if (sldPrint == null) return;
        sldPrint.IsPrinted++;
    }

    /// <summary>
    /// Cancels the job begun by this instance; before BeginJob has set a job id, it returns Failed
    /// without calling the printer.
    /// </summary>
    public SuccessStatus CancelJob()
    {
        if (JobId != 0)
            return CancelJob(JobId);
        return SuccessStatus.Failed;
    }

    private void CleanupAndEnd(SldOrder sldOrder)
    {
        Cleanup(sldOrder);
        EndPrinting(sldOrder.PrinterDetail.PrinterLetter, sldOrder.Id);
    }

    /// <summary>
    /// First waits for the job to start printing, then waits for it to finish. A job that never
    /// starts is cancelled and cleaned up here, and the failure from WaitForPrint is returned.
    /// </summary>
    private (SuccessStatus status, string message) WaitForPrints(IntPtr handle, SldOrder printOrder)
    {
        (SuccessStatus status, string message) printStatus = WaitForPrint(3);
        if (printStatus.status != SuccessStatus.Printed)
        {
            // A job that did not start is cancelled on the printer before its order is cleaned up.
            SuccessStatus status = CancelJob(JobId);
            CleanupAndEnd(printOrder);
            if (status == SuccessStatus.Printed)
                return (SuccessStatus.Cancelled, "Cancelled");
            return (printStatus.status, printStatus.message);
        }
        return WaitForPrinted(JobId); //Wait until the job is complete
    }

    /// <summary>
    /// Prepare and send, one job at a time
    /// </summary>
    /// <param name="sldOrder">The order to print</param>
    /// <param name="tempFolder">Folder for the prepared images</param>
    private (SuccessStatus status, string message) SendJobs(SldOrder sldOrder,string tempFolder)
    {
        // The lock spans begin, send and end, so no other instance's job is begun or sent here
        // between this BeginJob and its EndJob.
        lock (PrepareLock)
        {
            (SuccessStatus status, string message, uint jobId) = BeginJob();
            if (status != SuccessStatus.Printed)
                return (SuccessStatus.Failed, message);
            // JobId is set as soon as the job exists, so CancelJob and the event handlers can
            // match it.
            JobId = jobId;

            (SuccessStatus status, string message) sendEndSent = SendEndJobs(sldOrder, tempFolder, JobId);
            // This is checked after EndJob, so a cancel request here cancels a job that was
            // already sent and ended.
            if (sldOrder.CancellationTokenSource.IsCancellationRequested)
            {
                CancelJob(); //Cancel current order
                return (SuccessStatus.Cancelled, "Cancelled");
            }

            switch (sendEndSent.status)
            {
                case SuccessStatus.Printed:
                    return (SuccessStatus.Printed, String.Empty);
                case SuccessStatus.Failed:
                    // Only a failed send drops the order from the busy list here; on success
                    // CleanupAndEnd does that after printing.
                    EndPrinting(sldOrder.PrinterDetail.PrinterLetter, sldOrder.Id);
                    return (SuccessStatus.Failed, sendEndSent.message);
                case SuccessStatus.Cancelled:
                    return (SuccessStatus.Cancelled, sendEndSent.message);
                default:
                    return (SuccessStatus.Printed, String.Empty);
            }
        }
    }

    /// <summary>
    /// Wraps the printer preparation for one order. A failure removes the order from the busy list
    /// under its printer letter; a success resets the page counter for the next job.
    /// </summary>
    private (bool success, string message) PreparePrint(Guid printOrderId, string? ralrenoCode)
    {
        (bool success, string message) = PreparePrint();
        if (!success)
        {
            EndPrinting(ralrenoCode, printOrderId);
            return (success, message);
        }
        _currentPageCount = 0;
        CurrentSuccessStatus = SuccessStatus.NotSet;
        return (true, "");
    }
    
    /// <summary>
    /// EndJob is called after the send whatever its result, so the job that was begun is also
    /// ended. An EndJob failure replaces the send result, and an exception becomes Failed with its
    /// message.
    /// </summary>
    private (SuccessStatus status, string message) SendEndJobs(SldOrder printOrder, string tempFolder, uint jobId)
    {
        (SuccessStatus status, string Message) results = new();
        try
        {
            results = SendJobs(printOrder, tempFolder, jobId);
            (SuccessStatus status, string message) = EndJob(jobId);
            if (status != SuccessStatus.Printed)
                return (status, message);
            return results;
        }
        catch (Exception ex)
        {
            results.status = SuccessStatus.Failed;
            results.Message = ex.Message;
            return results;
        }
    }

    /// <summary>
    /// Turns the send into a status: OperationCanceledException becomes Cancelled, and any other
    /// exception or a false result becomes Failed with its message.
    /// </summary>
    private (SuccessStatus status, string message) SendJobs(SldOrder sldOrder, string tempFolder, uint jobId)
    {
        (bool success, string message) error;
        try
        {
            error =  SendjobS(sldOrder,tempFolder,jobId);
            if (!error.success)
                return (SuccessStatus.Failed, error.message);
        }
        catch (OperationCanceledException)
        {
            return (SuccessStatus.Cancelled, "Cancelled");
        }
        catch (Exception ex)
        {
            return (SuccessStatus.Failed, ex.Message);
        }
        
        return (SuccessStatus.Printed, error.message);
    }

    /// <summary>
    /// Releases the order from ManageBusyOrders under the printer letter it was registered with.
    /// </summary>
    private static void EndPrinting(string? ralrenoCode, Guid sldOrderId)
    {
        ManageBusyOrders.RemoveBusyOrder(ralrenoCode, sldOrderId);
    }

    /// <summary>
    /// Unregisters the order first, so later events for its job id find no order, then deletes each
    /// print's image file. A file that cannot be deleted is left behind without error.
    /// </summary>
    private static void Cleanup(SldOrder sldOrder)
    {
        PrintingOrdersManage.RemovePrintingOrder(sldOrder.Id);
        foreach (SldPrint? sldPrint in sldOrder.SldPrints)
        {
            try
            {
                if (File.Exists(sldPrint.PrintImageFilename))
                    File.Delete(sldPrint.PrintImageFilename);
            }
            catch
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// Waits until a job event gives a final status or the token is cancelled; the check limit is
    /// int.MaxValue seconds. Failed and any other result that is not final come back as NotSet with
    /// a "NOT Printed" message.
    /// </summary>
    private (SuccessStatus status, string message) WaitForPrinted(uint jobId)
    {
        try
        {
            SuccessStatus success = WaitForPrinted(Token);
            if (success == SuccessStatus.Cancelled)
            {
                CancelJob(JobId);
                return (SuccessStatus.Cancelled, $"{_sldOrder?.OrderNumber} Order Cancelled");
            }

            if (success == SuccessStatus.Printed)
                return (SuccessStatus.Printed, $"{_sldOrder?.OrderNumber} Order Printed");
            return (SuccessStatus.NotSet, $"{_sldOrder?.OrderNumber} Order NOT Printed");
        }
        catch (OperationCanceledException)
        {
            CancelJob(JobId);
            return (SuccessStatus.Cancelled, "Cancelled");
        }
        catch (Exception)
        {
            return (SuccessStatus.Failed, "Error");
        }
    }

    /// <summary>
    /// Runs the printer preparation with the controller's nozzle-check flag. After one success the
    /// flag is cleared, so later preparations on the same controller skip the nozzle check.
    /// </summary>
    private (bool success, string message) PreparePrint()
    {
        var prepareForPrint = new PrepareForPrint(_printParameters.SldPrintController.PrinterDetail);
        (bool success, string message) result = prepareForPrint.PreparePrint(_printParameters.SldPrintController.NozzleCheck, Token);
        if (result.success)
            _printParameters.SldPrintController.NozzleCheck = false;
        return result;
    }

    /// <summary>
    /// Builds driver settings for the index print lengths, using the job's printer, page width,
    /// media, quality, color and border options.
    /// </summary>
    private bool FillDevModeForIndex(List<double> lenMms)
    {
        return DevModeManager.FillDevMode(lenMms, _printParameters.PrinterDetail.PrinterName,
            _printParameters.PrinterDetail.PrinterModelEnum,
            _printParameters.PageWidthMmx10, _printParameters.Media, _printParameters.SldQuality, _driverColorManage
            , _border);
    }

    /// <summary>
    /// For testing only. Not realtime
    /// </summary>
    public static bool FillDevModeTest(List<int> lenMms, string printerName, PrinterModelEnum printerModelEnum, int pageWidthMm,int media,SLDPrintQuality sldQuality, bool driverColorManage)
    {
        // Source, page length and quality are worked out once. Each length in lenMms then gets its
        // own devmode, and the first null or empty one ends the test with false.
        int source = GetSource(printerModelEnum);
        int pageLenx10 = GetLengthx10(pageWidthMm, printerModelEnum);
        int printQuality = GetSldPrintQuality(media, sldQuality);

        using var sdk = new PicInterop();
        foreach (int lenMm in lenMms)
        {
            int lenx10 = GetLengthx10(lenMm, printerModelEnum);
            bool isSheetFeed = false;
            byte[]? devMode = PrepareOrder.GetDevMode(sdk, printerName, lenx10, pageLenx10, media, source,
                (SLDPrintQuality)printQuality, isSheetFeed, driverColorManage, out Int32Size order, out int page,
                out int width, out int length, out string message);
            if (devMode == null)
                return false;
            if (!devMode.Any())
                return false;
            _ = new Int32Size(pageWidthMm, lenMm);
        }
        return true;
    }

    /// <summary>
    /// The SureLab770 uses long sheets; every other model is set to roll sheets.
    /// </summary>
    private static int GetSource(PrinterModelEnum printerModelEnum) => printerModelEnum == PrinterModelEnum.SureLab770 ? (int)Source.LongSheet : (int)Source.RollSheet;

    /// <summary>
    /// Get size for better matching
    /// </summary>
    private static int GetLengthx10(int lenMm, PrinterModelEnum printerModelEnum)
    {
        // Other models use lenMm × 10 directly. For the SureLab770, 152, 102 and 203 mm map to
        // 1524, 1016 and 2032, which are 6, 4 and 8 times 254, instead of 1520, 1020 and 2030; 89
        // and 50 give the same value as the default.
        if (printerModelEnum != PrinterModelEnum.SureLab770) return lenMm * 10;
        return lenMm switch
        {
            152 => 1524,
            102 => 1016,
            203 => 2032,
            89 => 890,
            50 => 500,
            _ => lenMm * 10
        };
    }

    private static int GetSldPrintQuality(int media, SLDPrintQuality sldPrintQuality)
    {
        // The six listed media always print at PhotoEconomy, whatever quality was requested; any
        // other media keeps the requested quality.
        return media switch
        {
            (int)Media.ECrystal => (int)SLDPrintQuality.PhotoEconomy,
            (int)Media.Essentials => (int)SLDPrintQuality.PhotoEconomy,
            (int)Media.Pearl => (int)SLDPrintQuality.PhotoEconomy,
            (int)Media.ECrystalUv => (int)SLDPrintQuality.PhotoEconomy,
            (int)Media.EssentialsUv => (int)SLDPrintQuality.PhotoEconomy,
            (int)Media.PearlUv => (int)SLDPrintQuality.PhotoEconomy,
            _ => (int)sldPrintQuality
        };
    }

    /// <summary>
    /// A null or empty path gives NoColorManagement with the returned flag true. A non-empty path
    /// is stored and set to UseIccFile, with the flag false.
    /// </summary>
    private static (ProfileSettings iccParameters, bool useIccProfile) GetProfile(PrinterModelEnum printerModelEnum,
        string? iccProfile
    )
    {
        var icc = new ProfileSettings();
        bool useIccProfile;
        if (string.IsNullOrEmpty(iccProfile))
        {
            icc.UseIccProfile = ProfileOption.NoColorManagement;
            useIccProfile = true;
        }
        else
        {
            icc.IccProfileUri = iccProfile;
            icc.UseIccProfile = ProfileOption.UseIccFile; //Use the icc;
            useIccProfile = false;
        }
        return ( icc,useIccProfile);
    }

    /// <summary>
    /// Works in two passes. First, every print with copies left has its image saved; only when all
    /// saves succeed are the prints sent, so a failed save sends nothing. Copies already counted in
    /// IsPrinted are neither prepared nor sent again: a print with Quantity 3 and IsPrinted 1 is
    /// sent with 2 copies.
    /// </summary>
    private (bool success, string message) SendjobS(SldOrder printOrder, string orderDir, uint jobId)
    {
        string errorMessages = string.Empty;
        //Prepare image
        //Send the job
        var prepareOrder = new PrepareOrder(orderDir, _printParameters.BorderMm, _printParameters.BorderLessMm);
        foreach (SldPrint sldPrint in printOrder.SldPrints)
        {
            int printedCopies = (int)sldPrint.IsPrinted; //Prepare only what still needs printing
            int copies2Print = sldPrint.Quantity - printedCopies;
            if (copies2Print == 0) continue;
            if (!SaveImage(sldPrint, printOrder.WidthIn,_printParameters.PageWidthMmx10))
            {
                return (false, "SaveImage Error ");
            }
        }
        //Fill drivermode Sizes
        if (_printParameters.IndexParameter.IndexIdPrint != IndexIdPrint.NoIndexPrinting)
        {
            // With index printing on, the index images are added to the order folder, and their
            // lengths get driver settings before sending.
            List<double> lenMms = PrepareOrder.AddIndexIdPrint(printOrder, orderDir, _printParameters);
            FillDevModeForIndex(lenMms);
        }
        // Totals all quantities, including copies already printed.
        _totalPageCount = (uint)printOrder.SldPrints.Sum(p => p.Quantity);
        //Send prints
        foreach (SldPrint sldPrint in printOrder.SldPrints)
        {
            // Prints already fully done are skipped, as their images were not prepared again above.
            if (sldPrint.Quantity == sldPrint.IsPrinted) continue;
            // When the order has its own devmode, every print uses it; otherwise each print looks
            // one up by its length.
            errorMessages = Send(sldPrint,_printParameters.PageWidthMmx10, printOrder.DevModeSetting?.DevMode);
            if (!string.IsNullOrEmpty(errorMessages)) return (false, errorMessages);
        }
        return (true, errorMessages);

        // Looks up driver settings for the page width and the print length, and the save fails if
        // none are found. Page size is in inches, tenths of a millimetre divided by 254: 1524 ×
        // 2032 gives 6 × 8 inches.
        bool SaveImage(SldPrint sldPrint, double orderWidthIn, int pageWidthMm10)
        {
            int lengthx10 = DevModeManager.GetLengthx10(sldPrint.LengthMm, _printParameters.PrinterDetail.PrinterModelEnum);
            DevModeSetting? devModeSetting = DevModeListing.GetDevModeSetting(_printParameters.PrinterDetail.PrinterName,
                pageWidthMm10, lengthx10, _printParameters.Media, _printParameters.PrinterDetail.PrinterModelEnum);
            if (devModeSetting == null)
                return false;
            int dpi = devModeSetting.Dpi;
            var pageSize = new Size(pageWidthMm10 / 254d, lengthx10 / 254d);
            Int32Size rotatedSize = ImageManage.Extensions.Rotate(devModeSetting.ReInt32Size);
            var imageSize = new Size(orderWidthIn, sldPrint.LengthIn);
            // An image shorter than the page is given the page height, so the size passed on is at
            // least as tall as the page.
            if (imageSize.Height < pageSize.Height)
                imageSize.Height = pageSize.Height;
            IImageProcessor imageProcessor = new ImageProcessor(_profileSettings, 36d);
            return prepareOrder.SaveImage(imageProcessor, sldPrint, imageSize, pageSize, rotatedSize, devModeSetting.X,
                devModeSetting.Y, dpi, _writeJpg);
        }

        // Returns an empty string on success and an error message otherwise. The controller hands
        // back a print id, which is stored on the print so page events, which carry it as their
        // page id, can be matched to it.
        string Send(SldPrint sldPrint, int pageWidthMm10, byte[]? sldDevMode)
        {
            int lengthx10 = DevModeManager.GetLengthx10(sldPrint.LengthMm, _printParameters.PrinterDetail.PrinterModelEnum);
            sldDevMode ??= DevModeListing.GetDevMode(_printParameters.PrinterDetail.PrinterName, pageWidthMm10, lengthx10,
                _printParameters.PrinterDetail.PrinterModelEnum);
            // Only the copies not yet printed are requested.
            long copies = sldPrint.Quantity - sldPrint.IsPrinted;
            if (sldDevMode == null)
                return "Devmode missing";
            if (!File.Exists(sldPrint.PrintImageFilename))
                return "Missing image";
            byte[] devMode = sldDevMode;
            nint printId = 0;
            // devMode is a separate variable, so if PrintRequest assigns a new array through the
            // ref, the devmode reference held by the order or the listing is not replaced.
            PSMERROR err = _printParameters.SldPrintController.PrintRequest(sldPrint.PrintImageFilename, ref devMode, 0, 0,
                (int)copies, jobId, ref printId);
            if (err != PSMERROR.PSMERROR_NO_ERROR)
                return "Error on one or more images;";
            sldPrint.PrintId = (uint)printId;
            return string.Empty;
        }
    }

    /// <summary>
    /// Replaces the first 64 bytes of a devmode, the device-name field of a Unicode DEVMODE, with
    /// the new name in UTF-16 padded with zero bytes. The bytes are cut to 64, so at most 32
    /// characters remain: a 40-character name keeps its first 32, and "AB" becomes 4 name bytes and
    /// 60 zeros. The rest of the devmode follows unchanged.
    /// </summary>
    public static byte[] ChangePrinterName(byte[] devMode, string newName)
    {
        if (newName.Length > 64)
            newName = newName[..64];
        IEnumerable<byte> nameArray = devMode.Take(64);
        IEnumerable<byte> remainArray = devMode.Skip(64);

        byte[] array = Encoding.Unicode.GetBytes(newName);
        Array.Resize(ref array, 64);
        var returnData = new List<byte>();
        returnData.AddRange(array);
        returnData.AddRange(remainArray);
        return returnData.ToArray();
    }


    /// <summary>
    /// Tries to begin a job up to 20 times, one second apart, while the printer is busy or the
    /// maintenance tool is running; any other error fails at once. Only the first busy attempt
    /// reports a message, because later attempts see a lower timeOutLimit.
    /// </summary>
    private (SuccessStatus status, string message,uint jobId) BeginJob()
    {
        const int timeOut = 20;
        const int retrySeconds = 1;
        int timeOutLimit = timeOut / retrySeconds;
        
        uint jobId = 0;
        do
        {
            // The devmode is read again from the parameters on each attempt, so a reference the
            // previous BeginJob call set through the ref is not reused.
            var devMode = _printParameters.DevMode;
            PSMERROR err = _printParameters.SldPrintController.BeginJob(ref devMode, ref jobId);
            
            switch (err)
            {
                case PSMERROR.PSMERROR_NO_ERROR:
                    // Success is expressed as Printed here, and jobId now holds the controller's
                    // job id.
                    return (SuccessStatus.Printed, "",jobId);
                case PSMERROR.PSMERROR_INVALID_PARAMETER:
                    return (SuccessStatus.Failed, "Job sequence error", 0);
                case PSMERROR.PSMERROR_GENERAL_ERROR:
                    return (SuccessStatus.Failed, "Begin job error ", 0);
                case PSMERROR.PSMERROR_MTADMIN_RUNNING:
                case PSMERROR.PSMERROR_PRINTER_BUSY:
                    if (timeOutLimit == timeOut / retrySeconds)
                    {
                        string message = err == PSMERROR.PSMERROR_MTADMIN_RUNNING? "Maintenance tool is running" : $"Printer is getting ready...";
                        OnMivolixProgress(jobId, 0, message, SuccessStatus.NotSet,  0,0);
                    }
                    timeOutLimit--;
                    Thread.Sleep(retrySeconds * 1000); //try again
                    break;
                default:
                    return (SuccessStatus.Failed, "Begin job error ", 0);
            }
        } while (timeOutLimit > 0);

        return (SuccessStatus.Failed, "Timed out", 0);
    }

    private (SuccessStatus status, string message) EndJob(uint jobId)
    {
        // A zero job id fails without calling the controller.
        if (jobId == 0)
            return (SuccessStatus.Failed, "Invalid JobId");
        PSMERROR err = _printParameters.SldPrintController.EndJob(jobId);
        if (err != PSMERROR.PSMERROR_NO_ERROR) return (SuccessStatus.Failed, $"Error {err}");
        return (SuccessStatus.Printed, "");
    }

    private (SuccessStatus status, string message) WaitForPrint(int retry = 3) //Used to make sure the print gets going.
    {
        // Each recursion uses up one retry. With the default of 3, there are four waits of up to
        // 300 seconds at most before "No response".
        if (retry < 0) return (SuccessStatus.Failed, "No response");
        try
        {
            SuccessStatus success = RetryUntilSuccessOrFail(CheckIsPrintingTimeOut, Token, 300);
            if (success == SuccessStatus.Cancelled) return (SuccessStatus.Cancelled, "Cancelled");
            if (success == SuccessStatus.NotSet)
            {
                PSM_STATUS status = default;
                PSMERROR error = _printParameters.SldPrintController.GetPrinterStatus(ref status);
                if (error != PSMERROR.PSMERROR_NO_ERROR)
                    return (SuccessStatus.Failed, "Invalid response");
                if (status is PSM_STATUS.PRINTING or PSM_STATUS.WARMING_UP)
                    return WaitForPrint(retry - 1);
                return (SuccessStatus.Failed, "No response");
            }
            return (SuccessStatus.Printed, "");
        }
        catch (OperationCanceledException)
        {
            return (SuccessStatus.Cancelled, "Cancel");
        }
        catch (Exception)
        {
            return (SuccessStatus.Failed, "Fatal error");
        }
    }

    /// <summary>
    /// Polls CheckPrintedTimeOut once a second, with the default check limit, until a final status
    /// or a cancel.
    /// </summary>
    private SuccessStatus WaitForPrinted(CancellationToken token)
    {
        return RetryUntilSuccessOrFail(CheckPrintedTimeOut, token);
    }

    /// <summary>
    /// Polls the job-cancelled flag every 2 seconds for up to 240 seconds.
    /// </summary>
    private bool WaitForCancel()
    {
        return RetryUntilTrueOrTimeout(CheckCancelTimeOut, TimeSpan.FromSeconds(240));
    }

    private bool CheckCancelTimeOut() => _isCancelled;

    /// <summary>
    /// A cancelled token takes precedence over the recorded status.
    /// </summary>
    private SuccessStatus CheckPrintedTimeOut(CancellationToken token)
    {
        return token.IsCancellationRequested ? SuccessStatus.Cancelled : CheckPrintedTimeOut(CurrentSuccessStatus);
    }

    /// <summary>
    /// Printed, Cancelled and Failed end the wait. Any other status forwards a pending order event
    /// as a warning and keeps the wait going.
    /// </summary>
    private SuccessStatus CheckPrintedTimeOut(SuccessStatus flag)
    {
        switch (flag)
        {
            case SuccessStatus.Printed:
                return SuccessStatus.Printed;
            case SuccessStatus.Cancelled:
                return SuccessStatus.Cancelled;
            case SuccessStatus.Failed:
                return SuccessStatus.Failed;
        }
        CheckEvent();
        return SuccessStatus.NotSet;
    }

    /// <summary>
    /// Succeeds as soon as any event has raised the status to Printing or higher.
    /// </summary>
    private SuccessStatus CheckIsPrintingTimeOut(CancellationToken token)
    {
        if (token.IsCancellationRequested) return SuccessStatus.Cancelled;
        if (CurrentSuccessStatus >= SuccessStatus.Printing) return SuccessStatus.Printing;
        CheckEvent();
        return SuccessStatus.NotSet;
    }

    private void CheckEvent()
    {
        // Sends a pending order event once as a Warning status, then clears it so the next check
        // does not repeat it.
        if (_sldOrder?.Event == null) return;
        OnMivolixProgressEvent(_sldOrder.Path, _sldOrder.OrderNumber, _sldOrder.SenderType, _sldOrder.Event);
        _sldOrder.Event = null;
    }

    /// <summary>
    /// Clears the cancelled flag first, so only a job event arriving after this call counts. While
    /// the controller reports aborting or pausing, the cancel is retried every 2 seconds for up to
    /// about 60 seconds; then this waits up to 240 seconds for the job event and returns Cancelled
    /// only if it arrived. Refusals and errors return Failed without waiting.
    /// </summary>
    private SuccessStatus CancelJob(uint jobId)
    {
        _isCancelled = false;
        if (jobId == 0)
            return SuccessStatus.Failed;
        DateTime checkTime = DateTime.Now.AddSeconds(60);
        SldPrintController.CancelSuccess success;
        while (true)
        {
            success = _printParameters.SldPrintController.CancelJob(jobId);
            switch (success)
            {
                case SldPrintController.CancelSuccess.Aborting:
                case SldPrintController.CancelSuccess.Pausing:
                    Thread.Sleep(2000);
                    break;
                case SldPrintController.CancelSuccess.NoCancelPrinting:
                case SldPrintController.CancelSuccess.NoCancelPaused:
                    return SuccessStatus.Failed;
                case SldPrintController.CancelSuccess.Error:
                    return SuccessStatus.Failed;
                case SldPrintController.CancelSuccess.CancelSuccess:
                    break;
                default:
                    return SuccessStatus.Failed;
            }

            // After 60 seconds of aborting or pausing, the loop stops and still goes on to wait
            // for the cancel event.
            if (success == SldPrintController.CancelSuccess.CancelSuccess || DateTime.Now >= checkTime) break;
        }

        return WaitForCancel() ? SuccessStatus.Cancelled : SuccessStatus.Failed;
    }

    /// <summary>
    /// Waits until the task returns true or the time span runs out
    /// </summary>
    private bool RetryUntilTrueOrTimeout(Func<bool> task, TimeSpan timeSpan)
    {
        // The task is checked once before any sleep. With 240 seconds the counter runs 0, 2000, …
        // 238000, so there are at most 120 sleeps and 121 checks.
        bool exitIf = task();
        // The counter steps by the 2000 ms that each step sleeps.
        for (int counter = 0; !exitIf && counter < timeSpan.TotalMilliseconds; counter += 2000, exitIf = task())
        {
            Thread.Sleep(2000);
        }

        return exitIf;
    }

    /// <summary>
    /// Loops the task every second until it reports printing or better, or cancelled, or until the
    /// given seconds have passed, when it returns the task's last (lower) status
    /// </summary>
    private SuccessStatus RetryUntilSuccessOrFail(Func<CancellationToken, SuccessStatus> task, CancellationToken token, int seconds = int.MaxValue)
    {
        // With seconds at 300 the loop runs at most 300 times, about 300 seconds; the default
        // int.MaxValue sets no practical limit.
        SuccessStatus success;
        do
        {
            // The first check happens only after a one-second sleep. The loop ends on Printing or a
            // higher status, on Cancelled, or after the given number of checks.
            Thread.Sleep(1000);
            success = task(token);
            if (success == SuccessStatus.Cancelled) return success;
        } while (success < SuccessStatus.Printing && --seconds > 0);

        return success;
    }

    /// <summary>
    /// Records the page count even when no order is found, then drops the event if the job id has
    /// no registered order. With a print id, the event is dropped when the print is not found;
    /// otherwise the message is rebuilt from the print's name and size, and its temp image is
    /// deleted once every copy is counted. Without a print id, Cancelled appends " Cancelled " and
    /// other statuses append the counts: "Printing" with 0 of 5 becomes "Printing 0/5 Prints".
    /// </summary>
    private void OnMivolixProgress(uint jobId, uint printId, string message,SuccessStatus orderStatus, uint pagesPrinted, uint totalPageCount)
    {
        _pagesPrinted = pagesPrinted;
        SldOrder? order = PrintingOrdersManage.GetSldOrder(jobId, _printParameters.PrinterDetail.PrinterModelEnum);
        if (order == null)
            return;
        if (printId > 0)
        {
            SldPrint? sldPrint = order.SldPrints.Where(p => p.PrintId == printId).FirstOrDefault();
            if (sldPrint == null)
                return;
            if (sldPrint.IsPrinted == sldPrint.Quantity)
                ManageImageFile.DeleteImageTempFile(sldPrint.PrintImageFilename);
            // Failed and any other status not listed get an empty prefix.
            string printStatus = orderStatus switch
            {
                SuccessStatus.NotSet => "Preparing",
                SuccessStatus.Printing => "Printing",
                SuccessStatus.Printed => "Printed ",
                _ => ""
            };
            message = PrintMessage(printStatus, sldPrint);
        }
        else if (orderStatus == SuccessStatus.Cancelled)
        {
            message += " Cancelled ";
        }
        else
        {
            message = $"{message} {pagesPrinted}/{totalPageCount} Prints";
        }
        MivolixProgress?.Invoke(this,
            GetPrinterOrderStatus(order.Path, order.OrderNumber, order.SenderType, "", message,
                orderStatus, (int)pagesPrinted, (int)totalPageCount));
    }

    private void OnMivolixProgressEvent(string? orderPath, string orderNumber, SenderType senderType, string message)
    {
        // Order events go out as Warning with the job's current page counts, without looking up
        // the order.
        MivolixProgress?.Invoke(this,
            GetPrinterOrderStatusEvent(orderPath, orderNumber, senderType, _printParameters.Sender, message));
    }

    /// <summary>
    /// Builds the status carried by MivolixProgress for an order; printer name, letter, handle,
    /// model and split order id come from the job's parameters.
    /// </summary>
    private PrinterOrderStatus GetPrinterOrderStatus(string? orderPath, string orderNumber, SenderType senderType, string sender, string message,
        SuccessStatus orderStatus,  int pagesPrinted, int totalPages) =>
        new(_printParameters.SplitOrderId, senderType, orderNumber, sender, 
            _printParameters.PrinterDetail.Handle, _printParameters.PrinterDetail.PrinterModelEnum,
            orderPath, totalPages, orderStatus)
        {
            Printer = _printParameters.PrinterDetail.PrinterName,
            PrinterLetter = _printParameters.PrinterDetail.PrinterLetter,
            Message = message,
            PagesPrinted = pagesPrinted
        };

    private PrinterOrderStatus GetPrinterOrderStatusEvent(string? orderPath, string orderNumber, SenderType senderType, string sender, string message) =>
        new(_printParameters.SplitOrderId, senderType, orderNumber, sender,
            _printParameters.PrinterDetail.Handle, _printParameters.PrinterDetail.PrinterModelEnum,
            orderPath, (int)_totalPageCount, SuccessStatus.Warning)
        {
            Printer = _printParameters.PrinterDetail.PrinterName,
            PrinterLetter = _printParameters.PrinterDetail.PrinterLetter,
            Message = message,
            PagesPrinted = (int)_pagesPrinted
        };

    /// <summary>
    /// Frees the controller's pointers and removes all four handlers, so the controller no longer
    /// calls into this instance or keeps it alive.
    /// </summary>
    public void Dispose()
    {
        _printParameters.SldPrintController.FreePointers();
        _printParameters.SldPrintController.PrintProgressNotifyEvent -= SldInteropPrintProgressNotifyEvent;
        _printParameters.SldPrintController.PrintProgressNotifyEventD700 -= SldInteropPrintProgressNotifyEventD700;
        _printParameters.SldPrintController.PrintExNotifyEvent -= SldPrintControllerPrintControllerExNotifyEvent;
        _printParameters.SldPrintController.PrintExNotifyEventD700 -= SldPrintControllerPrintControllerExNotifyEventD700;
    }

    /// <summary>
    /// Shows the width and length in whole millimetres and in inches to one decimal after the
    /// status and the image name.
    /// </summary>
    private static string PrintMessage(string printStatus, SldPrint sldPrint) =>
        $"{printStatus} '{sldPrint.DisplayImageName}' {sldPrint.WidthMm:F0}x{sldPrint.LengthMm:F0} mm ({sldPrint.WidthIn:F1}x{sldPrint.LengthIn:F1} inch)";

}

/// <summary>
/// Member order matters: GetPrintProgress casts the SDK's numeric result into this enum.
/// </summary>
public enum PrintResult
{
    Success,
    Cancelled,
    Failed
}

/// <summary>
/// Member order matters: GetPrintProgress casts the SDK's numeric object type into this enum, with
/// Job as 0.
/// </summary>
public enum PrintType
{
    Job,
    Print
}

/// <summary>
/// Media and paper source of the SureLab770, named only by PrintSld's test helper
/// FillDevModeTest. Their driver numbers are not known here, so the members keep the default
/// numbering.
/// </summary>
public enum Media
{
    ECrystal,
    Essentials,
    Pearl,
    ECrystalUv,
    EssentialsUv,
    PearlUv
}

/// <summary>
/// GetSource casts these to int, so their values are 0 and 1 in the order listed.
/// </summary>
public enum Source
{
    LongSheet,
    RollSheet
}

/// <summary>
/// PrepareJob runs the printer preparation and resets the page count; WritePrintOrder sends the
/// order and waits for it; CancelJob cancels the current job.
/// </summary>
public interface IPrintSld : IDisposable
{
    #region Events

    event Progress? MivolixProgress;

    #endregion

    #region Public Methods

    SuccessStatus CancelJob();

    (bool success, string response) PrepareJob(SldOrder printOrder, int pageWidthMm, string printerName);

    PrintingResult WritePrintOrder(SldOrder sldOrder, string tempFolder);

    /// <summary>
    /// Redeclares IDisposable.Dispose; the single public Dispose in PrintSld implements both.
    /// </summary>
    new void Dispose();

    #endregion

    #region Properties

    CancellationToken Token { get; set; }

    bool IsCancelling { get; set; }

    #endregion
}
