/*
 * Wakes one printer and prepares it for printing through the SDK before a job. PreparePrint reads
 * the state with IsNeedForPrepare, skips the work when the printer is awake and no nozzle check is
 * asked for, and throttles prepares per printer name. It then waits for a ready state with
 * WaitForReadyForPreparePrint, which polls CheckIsReadyForPreparePrint through
 * RetryUntilPrinterStatusOrTimeout. Finally PreparePrint1 calls the SDK prepare until it succeeds
 * or times out. Every step blocks the calling thread with sleeps and reports a (success, message)
 * pair.
 */
using System.Collections.Generic;
using System.Threading;
using D700D800Wrapper.Common;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using BeltaLix.PrinterMedia;
using static System.String;
using GarveVex;

namespace SLDOutput;

public class PrepareForPrint
{
    /// <summary>
    /// Static, so the throttle applies per printer name across all instances.
    /// </summary>
    private static readonly Dictionary<string, DateTime> LastPrepare = new();

    private readonly PrinterDetail _printerDetail;

    public PrepareForPrint(PrinterDetail printerDetail)
    {
        _printerDetail = printerDetail;
    }

    public (bool, string) PreparePrint(bool nozzleCheck, CancellationToken token)
    {
        var (isPrepareRequired, message) = IsNeedForPrepare(token);
        // Null means the status could not be read or the printer is in error or offline; in the
        // last two cases the message is empty.
        if (isPrepareRequired == null)
        {
            return (false, message);
        }

        // A nozzle check forces the prepare path even when the printer is awake.
        if (!nozzleCheck && isPrepareRequired==false)
        {
            return (true, "Awake");
        }

        // Only the first call for a printer stores its time, and the entry is not refreshed here.
        // Calls within 290 s of that first call return Awake, and every call after that goes on to
        // prepare.
        if (LastPrepare.TryGetValue(_printerDetail.PrinterName, out var last))
        {
            var toDate = last.AddSeconds(290);
            if (DateTime.Now < toDate)
            {
                return (true, "Awake"); 
            }
        }
        else
        {
            LastPrepare.Add(_printerDetail.PrinterName, DateTime.Now);
        }

        (bool ok, string status) res;
        // Cancellation while waiting becomes a (false, "Cancel") result instead of an exception.
        try
        {
            res = WaitForReadyForPreparePrint(token, 30);
        }
        catch (OperationCanceledException )
        {
            return (false, "Cancel");
        }

        if (!res.ok)
        {
            return (false, res.status);
        }

        return PreparePrint1();
    }

    private (bool, string) PreparePrint1()
    {
        // The deadline is checked only after a failed call, so the last attempt can start just
        // before 60 s.
        var toDate = DateTime.Now.AddSeconds(60);
        (bool, string) psmerrorStatus;
        while (true)
        {
            var psmerror = SldPrintController.PreparePrint(_printerDetail.Handle, _printerDetail.PrinterModelEnum);
            var psmerrorStatus1 = GetError(psmerror);
            // Only a success ends the loop early. The Offline message from GetError is not passed
            // on, so an offline printer is retried until the deadline.
            if (psmerrorStatus1.Item1)
            {
                return psmerrorStatus1;
            }

            // Example with busy errors: GetError sleeps 5 s and the loop sleeps 5 s, so attempts
            // start at about 0, 10 … 60 s. The check at about 65 s then returns Timed out, not
            // counting the SDK call time.
            if (DateTime.Now > toDate)
            {
                return (false, "Timed out");
            }

            try
            {
                Thread.Sleep(5000);
            }
            catch (OperationCanceledException)
            {
                psmerrorStatus = (false, "Cancelled");
                break;
            }
        }

        return psmerrorStatus;
    }

    private (bool, string) GetError(PSMERROR psmerror)
    {
        // Only a successful prepare is OK; every other result is retried until the deadline.
        var isOk = psmerror == PSMERROR.PSM_OPT_SUCCESS;

        switch (psmerror)
        {
            case PSMERROR.PSM_OPT_SUCCESS:
                break;
            case PSMERROR.PSM_OPT_PARAMETER:
            case PSMERROR.PSM_OPT_DEVICE_BUSY:
                // These results add a 5 s pause on top of the loop's own 5 s sleep.
                Thread.Sleep(5000);
                break;
            case PSMERROR.PSM_OPT_OTHER_ERROR:
                Thread.Sleep(5000);
                break;
            case PSMERROR.PSM_OPT_NO_PRINTER_READY:
                return (false, "Offline");
            default:
                break;
        }

        return (isOk, string.Empty);
    }

    private (bool result, string status) WaitForReadyForPreparePrint(CancellationToken token, int seconds, int count = 2)
    {
        // count starts at 2, so rounds run with 2, 1 and 0, and the call with -1 gives up. That is
        // at most three rounds, up to about 90 s with 30 s each. Round messages are dropped and
        // the final answer is "printer is busy".
        if (count < 0)
        {
            return (false, "printer is busy");
        }

        try
        {
            var r = RetryUntilPrinterStatusOrTimeout(CheckIsReadyForPreparePrint,
                TimeSpan.FromSeconds(seconds), token);

            if (!r.Item1)
            {
                // A definite not-ready result also starts a new round, so an error or offline
                // printer is checked three times before giving up.
                return WaitForReadyForPreparePrint(token, seconds, count = count - 1);
            }

            return (r.Item1, r.Item2);
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that PreparePrint can turn cancellation into its Cancel result.
            throw;
        }
        
    }

    /// <summary>
    /// The status is polled while it stays null. A definite false ends the polling at once. Each
    /// pass sleeps and counts 2 s, so 30 s allows up to 15 checks.
    /// </summary>
    private static (bool status, string message) RetryUntilPrinterStatusOrTimeout(Func<CancellationToken, (bool? status, string message)> task,
        TimeSpan timeSpan, CancellationToken token)
    {
        // The do-while calls the task at least once, so the starting pair below is replaced before
        // any return.
        var t = 0;
        (bool? status, string message) = (false, "no check");
        do
        {
            token.ThrowIfCancellationRequested();
            (status, message) = task.Invoke(token);

            if (status == true)
            {
                return (true, Empty);
            }

            // The 2 s sleep also runs after a definite false, just before the loop exits.
            Thread.Sleep(2000);
            t += 2000;
        } while (status == null && t < timeSpan.TotalMilliseconds);

        return (false, message);
    }

    private (bool? result, string message) IsNeedForPrepare(CancellationToken token)
    {
        PSM_STATUS psmStatus = default;
        token.ThrowIfCancellationRequested();
        
        // Any failure to read the status gives a null result with a message, which PreparePrint
        // returns as a failure.
        switch (SldPrintController.GetPrinterStatus(_printerDetail.Handle, _printerDetail.PrinterModelEnum, ref psmStatus))
        {
            case PSMERROR.PSM_OPT_ILLEGAL_HANDLE:
                return (default, "cannot get status");
            case PSMERROR.PSM_OPT_PARAMETER:
                return (default, "status parameter error");
            case PSMERROR.PSM_OPT_SUCCESS: break;
            default:
                return (default, "status error");
        }

        bool? isPreparePrintRequired;
        switch (psmStatus)
        {
            // Only sleep mode needs a prepare; idle, printing, busy and unlisted states count as
            // awake.
            case PSM_STATUS.PSM_STS_SLEEP_MODE:
                isPreparePrintRequired = true;
                break;
            case PSM_STATUS.PSM_STS_IDLE:
            case PSM_STATUS.PSM_STS_PRINTING:
            case PSM_STATUS.PSM_STS_BUSY:
            case PSM_STATUS.PSM_STS_RESTRUCTURE:
            case PSM_STATUS.PSM_PRT_NONMATCH_PAPERTYPE:
                isPreparePrintRequired = false;
                break;
            case PSM_STATUS.PSM_STS_ERROR:
            case PSM_STATUS.PSM_STS_OFFLINE:
                isPreparePrintRequired = null;
                break;
            default:
                isPreparePrintRequired = false;
                break;
        }

        return (isPreparePrintRequired, "");
    }

    private (bool? status, string message) CheckIsReadyForPreparePrint(CancellationToken token)
    {
        PSM_STATUS psmStatus = default;
        token.ThrowIfCancellationRequested();
        // A failed status read yields null, so the poll keeps trying until its time runs out
        // instead of stopping.
        switch (SldPrintController.GetPrinterStatus(_printerDetail.Handle, _printerDetail.PrinterModelEnum, ref psmStatus))
        {
            case PSMERROR.PSM_OPT_ILLEGAL_HANDLE:
                return (default, "cannot get status");
            case PSMERROR.PSM_OPT_PARAMETER:
                return (default, "Prepare parameter error");
            case PSMERROR.PSM_OPT_SUCCESS:
                break;
            default:
                return (default, "status error");
        }

        bool? isPreparePrintRequired;
        switch (psmStatus)
        {
            // Restructuring or a paper type mismatch yields null, which keeps the poll going.
            case PSM_STATUS.PSM_STS_RESTRUCTURE:
            case PSM_STATUS.PSM_PRT_NONMATCH_PAPERTYPE:
                isPreparePrintRequired = default;
                break;
            // not ready
            case PSM_STATUS.PSM_STS_ERROR:
            case PSM_STATUS.PSM_STS_OFFLINE:
                isPreparePrintRequired = false;
                break;
            // Sleep, idle, printing, busy and any unlisted state count as ready, so the wait ends
            // and the prepare call follows.
            case PSM_STATUS.PSM_STS_SLEEP_MODE:
            case PSM_STATUS.PSM_STS_IDLE:
            case PSM_STATUS.PSM_STS_PRINTING:
            case PSM_STATUS.PSM_STS_BUSY:
            default:
                isPreparePrintRequired = true;
                break;
        }

        return (isPreparePrintRequired, Empty);
    }
}
