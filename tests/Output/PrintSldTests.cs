using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using D700D800Wrapper.Common;
using GarveVex;
using ImageManage.Profile;
using SLDOutput;
using static D700D800Wrapper.Common.PSMSDKEvents;

namespace Tests;

/// <summary>
/// 019's print path (PrintSld.WritePrintOrder) against a printer controller that answers like the SDK
/// and sends the completion events a test scripts. The prints are already done (a resent order), so
/// nothing is rendered again (rendering uses WPF, which does not run here) and nothing is sent: the
/// job is BeginJob, EndJob and the completion events.
/// </summary>
public class PrintSldTests
{
    private const uint JobId = 41;

    [Fact]
    public void A_printed_job_counts_its_pages_from_the_completion_events_and_ends_Printed()
    {
        var controller = new ScriptedController(
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS),
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_FAILED),
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS),
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS),
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_JOB, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS));
        var order = ResentOrder(controller);
        ManageBusyOrders.AddBusyOrder("T", order.Id);
        var statuses = new List<PrinterOrderStatus>();

        var result = Print(controller, order, statuses);

        // the failed page is not counted
        Assert.Equal((SuccessStatus.Printed, 3u, "T-1 Order Printed", JobId),
            (result.Response, result.Printed, result.Message, result.JobId));
        Assert.Equal((SuccessStatus.Printed, 3, 3), (statuses[^1].OrderStatus, statuses[^1].PagesPrinted, statuses[^1].TotalPages));
        // the order leaves the printing list and its printer's busy orders
        Assert.Null(PrintingOrdersManage.GetPrintingOrderById(order.Id).Value);
        Assert.Equal(0, ManageBusyOrders.GetBusyOrderPrintItemCount());
    }

    [Fact]
    public void A_failed_job_ends_the_wait_as_not_printed()
    {
        var controller = new ScriptedController(
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS),
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_JOB, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_FAILED));
        var order = ResentOrder(controller);

        var result = Print(controller, order, new List<PrinterOrderStatus>());

        Assert.Equal((SuccessStatus.NotSet, 1u, "T-1 Order NOT Printed"), (result.Response, result.Printed, result.Message));
        Assert.Equal(0, controller.Cancels);
    }

    [Fact]
    public void Cancelling_a_printing_order_cancels_its_job_and_ends_Cancelled()
    {
        var controller = new ScriptedController(
            (PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_PRINT, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_SUCCESS));
        var order = ResentOrder(controller);
        var statuses = new List<PrinterOrderStatus>();
        controller.CancelAfterEvents = order.CancellationTokenSource;

        var result = Print(controller, order, statuses);

        Assert.Equal((SuccessStatus.Cancelled, "T-1 Order Cancelled"), (result.Response, result.Message));
        // the programs count every status from Successful on as finished (their order grids and printer panels)
        Assert.True(result.Response >= SuccessStatus.Successful);
        Assert.Equal(1, controller.Cancels);
        Assert.Contains(statuses, s => s.OrderStatus == SuccessStatus.Cancelled);
    }

    [Fact]
    public void The_busy_order_and_order_count_registries_take_unknown_keys()
    {
        var id = Guid.NewGuid();
        ManageBusyOrders.AddBusyOrder("T", id);
        Assert.Equal(1, ManageBusyOrders.GetBusyOrderPrintItemCount());
        // released under another code than it was added with
        ManageBusyOrders.RemoveBusyOrder("Z", id);
        Assert.Equal(0, ManageBusyOrders.GetBusyOrderPrintItemCount());

        OrderCount.DecrementCount("Never counted");
        Assert.Equal(0, OrderCount.GetCount("Never counted"));
        OrderCount.IncrementCount("Counted");
        OrderCount.IncrementCount("Counted");
        OrderCount.DecrementCount("Counted");
        Assert.Equal(1, OrderCount.GetCount("Counted"));
    }

    /// <summary>An order of 3 copies that were all printed before.</summary>
    private static SldOrder ResentOrder(ScriptedController controller)
    {
        var prints = new List<SldPrint>
        {
            new("a.jpg", 2, 152, 102) { IsPrinted = 2 },
            new("b.jpg", 1, 152, 152) { IsPrinted = 1 },
        };
        return new SldOrder(Guid.NewGuid(), SenderType.Remote, "", "T-1", 152, false, SLDPrintQuality.Standard,
            DateTime.Now, IndexIdPrint.None, false, prints, FitSetting.FillBoth)
        {
            PrinterDetail = controller.PrinterDetail
        };
    }

    private static PrintingResult Print(ScriptedController controller, SldOrder order, List<PrinterOrderStatus> statuses)
    {
        var parameters = new PrintParameters("test", order.Id, controller, controller.PrinterDetail, 1520, 700,
            SLDPrintQuality.Standard, 0, null!, new IndexParameter(IndexIdPrint.None, "", true), 3, 1);
        using var tempFolder = new TempFolder();
        using IPrintSld print = new PrintSld(parameters, false, false, new ProfileSettings(),
            order.CancellationTokenSource.Token);
        print.MivolixProgress += (_, status) => { lock (statuses) statuses.Add(status); };
        var printing = Task.Run(() => print.WritePrintOrder(order, tempFolder.Path));
        Assert.True(printing.Wait(TimeSpan.FromSeconds(30)), "the print did not end");
        return printing.Result;
    }

    /// <summary>
    /// Answers BeginJob with job 41; after EndJob it sends its completion events from another
    /// thread, as the SDK does. CancelJob confirms the cancel with a cancelled job event.
    /// </summary>
    private sealed class ScriptedController(params (PSM_PRINT_COMPLETE_OBJECT, PSM_PRINT_COMPLETE_RESULT)[] events)
        : ISldPrintController
    {
        public int Cancels;
        public CancellationTokenSource? CancelAfterEvents;
        public bool? Initialized { get; set; }
        public bool NozzleCheck { get; set; }
        public PrinterDetail PrinterDetail { get; set; } = new("Scripted", "T", 0x7701, PrinterModelEnum.D800);
        public event NotifyEventDelegate? NotifyEvent;
        public event PrintProgressEventDelegate? PrintProgressNotifyEvent;
        public event PrintNotifyExEventDelegate? PrintExNotifyEvent;
        public event InitNotifyEventDelegate? InitNotifyEvent;
        public event NotifyEventDelegateD700? NotifyEventD700;
        public event PrintProgressEventDelegateD700? PrintProgressNotifyEventD700;
        public event PrintNotifyExEventDelegateD700? PrintExNotifyEventD700;
        public event InitNotifyEventDelegateD700? InitNotifyEventD700;

        public PSMSDKCommonDefines.PSMERROR BeginJob(ref byte[] devMode, ref uint jobId)
        {
            jobId = JobId;
            return PSMSDKCommonDefines.PSMERROR.PSMERROR_NO_ERROR;
        }

        public PSMSDKCommonDefines.PSMERROR EndJob(uint jobId)
        {
            Task.Run(async () =>
            {
                uint page = 900;
                foreach (var (what, result) in events)
                {
                    await Task.Delay(200);
                    Send(what, result, page++);
                }

                await Task.Delay(1500);
                CancelAfterEvents?.Cancel();
            });
            return PSMSDKCommonDefines.PSMERROR.PSMERROR_NO_ERROR;
        }

        public SldPrintController.CancelSuccess CancelJob(uint jobId)
        {
            Cancels++;
            Send(PSM_PRINT_COMPLETE_OBJECT.PSM_PRINT_COMPLETE_OBJECT_JOB, PSM_PRINT_COMPLETE_RESULT.PSM_PRINT_COMPLETE_RESULT_CANCEL, 0);
            return SldPrintController.CancelSuccess.CancelSuccess;
        }

        private void Send(PSM_PRINT_COMPLETE_OBJECT what, PSM_PRINT_COMPLETE_RESULT result, uint page) =>
            PrintExNotifyEvent?.Invoke(new PSM_PRINTCOMPLETIONINFO_EX
            {
                pPrinterHandle = PrinterDetail.Handle, nJobID = JobId, nPageID = page,
                eCompleteObject = what, eCompleteResult = result
            });

        public PSMSDKCommonDefines.PSMERROR GetPrinterStatus(ref PSMSDKCommonDefines.PSM_STATUS message)
        {
            message = PSMSDKCommonDefines.PSM_STATUS.PSM_STATUS_PRINTING;
            return PSMSDKCommonDefines.PSMERROR.PSMERROR_NO_ERROR;
        }

        public PSMSDKCommonDefines.PSMERROR PrintRequest(string fileName, ref byte[] devMode, int xOffset, int yOffset,
            int copies, uint jobId, ref nint printId) => throw new InvalidOperationException("nothing is left to send");

        public PSMSDKCommonDefines.PSMERROR InitializePrinter(bool? nozzleCheck) => PSMSDKCommonDefines.PSMERROR.PSMERROR_NO_ERROR;
        public void ClosePrinter() { }
        public void FreePointers() { }
    }
}
