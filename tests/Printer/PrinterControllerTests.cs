/*
 * Runs PrinterInstance and SldPrintController against both printer SDKs: the D700 one and the
 * D800/D1000/D500 one. RunStarted starts the shared PrinterInstance and hands the enumerated
 * registered printers to a test. WithController builds on it: it opens the first non-D700 printer
 * and keeps a controller for it in the static PrintControllerList, then removes and closes it at
 * the end. The tests cover enumeration and opening, the initialise event, a whole job with its
 * completion events, and the results of cancelling and of an invalid handle.
 */
using BeltaLix.Data;
using BeltaLix.PrinterMedia;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using GarveVex;
using PrinterController;
using static D700D800Wrapper.Common.PSMSDKCommonDefines;
using static D700D800Wrapper.Common.PSMSDKEvents;

namespace Tests;

/// <summary>
/// 012 PrinterInstance and 005 SldPrintController on the printer SDK stand-in (stubs/PsmSdk). The
/// stand-in's state is process-wide, so these share the "PsmSdk" collection; each test exits the
/// SDK instances that PrinterInstance.Start opened.
/// </summary>
[Collection("PsmSdk")]
public class PrinterControllerTests
{
    /// <summary>
    /// Upper bound for waiting on events that the SDK raises; if an event never comes, Wait returns
    /// false and the assertion fails instead of blocking.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private static void RunStarted(Action<List<PSM_REGISTEREDPRINTER>> test)
    {
        // Start must succeed before enumerating. The finally exits both SDK instances even when
        // the test throws, so no instance outlives the test.
        Assert.True(PrinterInstance.Instance.Start());
        try
        {
            test(PrinterInstance.Instance.EnumRegisteredPrinters());
        }
        finally
        {
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }

    /// <summary>Opens the first printer of the D800/D1000/D500 SDK as 019's PrinterManager does.</summary>
    private static void WithController(Action<SldPrintController> test) => RunStarted(printers =>
    {
        // Takes the first non-D700 printer, so the controller works through the D800/D1000/D500
        // SDK; First throws if the enumeration has none.
        var printer = printers.First(p => !p.szModelName.Contains("D700"));
        var model = PrinterModelParse.GetPrinterModel(printer.szModelName);
        var (handle, error) = PrinterInstance.OpenPrinter(printer.szPrinterName, model);
        Assert.Equal("", error);
        var controller = new SldPrintController(new PrinterDetail(printer.szPrinterName, "A", handle, model));
        // The controller is stored in the static list under its printer name. The finally removes
        // it before closing the printer, so the list never keeps a closed controller.
        SldPrintController.PrintControllerList[printer.szPrinterName] = controller;
        try
        {
            test(controller);
        }
        finally
        {
            SldPrintController.PrintControllerList.Remove(printer.szPrinterName);
            controller.ClosePrinter();
        }
    });

    [Fact]
    public void Start_enumerates_the_registered_printers_of_both_SDKs_and_opens_them() => RunStarted(printers =>
    {
        Assert.Contains(printers, p => p.szModelName.Contains("D700"));
        Assert.Contains(printers, p => !p.szModelName.Contains("D700"));
        // Printer names must be distinct across the lists of both SDKs.
        Assert.Equal(printers.Count, printers.Select(p => p.szPrinterName).Distinct().Count());
        foreach (var printer in printers)
        {
            var model = PrinterModelParse.GetPrinterModel(printer.szModelName);
            var (handle, error) = PrinterInstance.OpenPrinter(printer.szPrinterName, model);
            Assert.Equal("", error);
            // On success, opening returns a non-zero handle and an empty error string, and each
            // printer is closed again at once.
            Assert.NotEqual(0, handle);
            Assert.Equal("", PrinterInstance.ClosePrinter(handle, model));
        }

        var (none, message) = PrinterInstance.OpenPrinter("No such printer", PrinterModelEnum.D800);
        Assert.Equal((0, "Invalid printer."), ((int)none, message));
    });

    [Fact]
    public void InitializePrinter_waits_for_the_initialise_event() => WithController(controller =>
    {
        var done = new TaskCompletionSource<PSM_INITIALIZECOMPLETEINFO>();
        // TrySetResult keeps a second event from throwing on a source that is already completed.
        controller.InitNotifyEvent += info => done.TrySetResult(info);

        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, controller.InitializePrinter(false));
        Assert.True(done.Task.Wait(Wait));
        // The event carries the handle it belongs to, which must be this controller's printer.
        Assert.Equal(controller.PrinterDetail.Handle, done.Task.Result.PrinterHandle);
        Assert.Equal(PSM_COMPLETION.PSM_COMPLETION_OK, done.Task.Result.Result);
    });

    [Fact]
    public void A_job_prints_its_image_and_reports_page_and_job_completion() => WithController(controller =>
    {
        using var folder = new TempFolder();
        var image = folder.File("print.bmp", "image");
        var completions = new List<PSM_PRINTCOMPLETIONINFO_EX>();
        var jobDone = new ManualResetEventSlim();
        controller.PrintExNotifyEvent += info =>
        {
            // The events can arrive on another thread, so the list is locked both here and where
            // it is read.
            lock (completions) completions.Add(info);
            if (info.eCompleteObject == PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_JOB) jobDone.Set();
        };

        // The buffer is passed by ref to BeginJob and PrintRequest, so either call can hand back
        // different contents.
        byte[] devMode = new byte[232];
        uint jobId = 0;
        nint printId = 0;
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, controller.BeginJob(ref devMode, ref jobId));
        Assert.NotEqual(0u, jobId);
        // PrintRequest fills printId with a non-zero page id, which is later matched against the
        // page completion's nPageID.
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, controller.PrintRequest(image, ref devMode, 0, 0, 2, jobId, ref printId));
        Assert.NotEqual(0, printId);
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, controller.EndJob(jobId));

        Assert.True(jobDone.Wait(Wait));
        controller.FreePointers();
        lock (completions)
        {
            // Exactly one page-level completion is expected, and the job-level completion is the
            // last event and reports success.
            var page = Assert.Single(completions, c => c.eCompleteObject == PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT);
            Assert.Equal((jobId, (uint)printId), (page.nJobID, page.nPageID));
            var job = completions.Last();
            Assert.Equal((jobId, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS), (job.nJobID, job.eCompleteResult));
        }
    });

    [Fact]
    public void CancelJob_maps_the_SDK_result_and_a_bad_handle_reaches_the_caller() => WithController(controller =>
    {
        byte[] devMode = new byte[232];
        uint jobId = 0;
        Assert.Equal(PSMERROR.PSMERROR_NO_ERROR, controller.BeginJob(ref devMode, ref jobId));
        Assert.Equal(SldPrintController.CancelSuccess.CancelSuccess, controller.CancelJob(jobId));
        // cancelling it again is a print-sequence error, which has no own result
        Assert.Equal(SldPrintController.CancelSuccess.Error, controller.CancelJob(jobId));

        // A copy of the detail with the handle moved by one gives a controller whose handle the
        // SDK does not know. BeginJob and GetPrinterStatus pass the SDK's INVALIDPRINTER through
        // unchanged, while CancelJob folds it into Error.
        var detail = controller.PrinterDetail with { Handle = controller.PrinterDetail.Handle + 1 };
        var stale = new SldPrintController(detail);
        Assert.Equal(PSMERROR.PSMERROR_INVALIDPRINTER, stale.BeginJob(ref devMode, ref jobId));
        PSM_STATUS status = default;
        Assert.Equal(PSMERROR.PSMERROR_INVALIDPRINTER, stale.GetPrinterStatus(ref status));
        Assert.Equal(SldPrintController.CancelSuccess.Error, stale.CancelJob(jobId));
    });
}
