using BeltaLix.Data;
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderStatus;
using BeltaLix.PrinterMedia;
using BeltaLix.Status;
using D700D800Wrapper.D700;
using D700D800Wrapper.D800D1000D500;
using GarveVex;
using ImageManage.Profile;
using PrinterController;
using SLDOutput;

namespace Tests;

/// <summary>
/// 019's print path (PrintSld.WritePrintOrder) on a printer of the SDK stand-in, opened as the print
/// engine opens it (PrinterManager). The prints are already done (a resent order), so nothing is
/// rendered again (rendering uses WPF, which does not run here) and nothing is sent: the job is
/// BeginJob, EndJob and the stand-in's job completion.
/// </summary>
[Collection("PsmSdk")]
public class PrintSldTests
{
    [Fact]
    public void A_resent_order_ends_Printed_and_leaves_the_printing_list_and_its_printers_busy_orders() => OnPrinter(controller =>
    {
        var order = ResentOrder(controller);
        // Registered so the count check below can show that printing released the order from its
        // printer's busy list.
        ManageBusyOrders.AddBusyOrder("T", order.Id);
        var statuses = new List<PrinterOrderStatus>();

        var result = Print(controller, order, statuses);

        // The message joins the order name, "T-1", with "Order Printed".
        Assert.Equal((SuccessStatus.Printed, "T-1 Order Printed"), (result.Response, result.Message));
        // The last progress status raised must match the result; this throws if no status was
        // raised.
        Assert.Equal(SuccessStatus.Printed, statuses[^1].OrderStatus);
        Assert.Null(PrintingOrdersManage.GetPrintingOrderById(order.Id).Value);
        Assert.Equal(0, ManageBusyOrders.GetBusyOrderPrintItemCount());
    });

    [Fact]
    public void Cancelling_a_printing_order_cancels_its_job_and_ends_Cancelled() => OnPrinter(controller =>
    {
        var order = ResentOrder(controller);
        // Cancelled before printing starts; NewPrint hands this source's token to PrintSld.
        order.CancellationTokenSource.Cancel();

        var result = Print(controller, order, new List<PrinterOrderStatus>());

        Assert.Equal(SuccessStatus.Cancelled, result.Response);
        // the programs count every status from Successful on as finished (their order grids and printer panels)
        Assert.True(result.Response >= SuccessStatus.Successful);
    });

    [Fact]
    public void A_prepare_that_throws_does_not_hold_back_the_next_prepare_of_its_printer() => OnPrinter(controller =>
    {
        var order = ResentOrder(controller);
        order.CancellationTokenSource.Cancel();
        // PrepareJob on a cancelled order throws, and disposing the print right after mirrors a
        // failed job being cleaned up.
        using (var cancelled = NewPrint(controller, order))
            Assert.Throws<OperationCanceledException>(() => cancelled.PrepareJob(order, 152, "SL-D800"));

        var next = ResentOrder(controller);
        using var print = NewPrint(controller, next);
        // Run on a task and awaited with a 30-second limit, so a per-printer wait left over by the
        // throwing prepare makes the test fail instead of hang.
        var prepare = Task.Run(() => print.PrepareJob(next, 152, "SL-D800"));
        Assert.True(prepare.Wait(TimeSpan.FromSeconds(30)), "the prepare waits for the one that threw");
        Assert.True(prepare.Result.Item1);
    });

    [Fact]
    public void The_busy_order_and_order_count_registries_take_unknown_keys()
    {
        var id = Guid.NewGuid();
        ManageBusyOrders.AddBusyOrder("T", id);
        Assert.Equal(1, ManageBusyOrders.GetBusyOrderPrintItemCount());
        // a printer holding two orders counts both
        var other = Guid.NewGuid();
        ManageBusyOrders.AddBusyOrder("T", other);
        Assert.Equal(2, ManageBusyOrders.GetBusyCount("T"));
        ManageBusyOrders.RemoveBusyOrder("T", other);
        // released under another code than it was added with
        ManageBusyOrders.RemoveBusyOrder("Z", id);
        Assert.Equal(0, ManageBusyOrders.GetBusyOrderPrintItemCount());

        // Decrementing a key that was never counted leaves 0, not -1.
        OrderCount.DecrementCount("Never counted");
        Assert.Equal(0, OrderCount.GetCount("Never counted"));
        OrderCount.IncrementCount("Counted");
        OrderCount.IncrementCount("Counted");
        OrderCount.DecrementCount("Counted");
        // Two increments and one decrement leave 1.
        Assert.Equal(1, OrderCount.GetCount("Counted"));
    }

    private static void OnPrinter(Action<ISldPrintController> test)
    {
        Assert.True(PrinterInstance.Instance.Start());
        try
        {
            test(PrinterManager.OpenAddSldPrintController("SL-D800", "T", PrinterModelEnum.D800, false)!);
        }
        finally
        {
            // Cleanup runs even when the test fails, so the process-wide printer lists and SDK
            // instances are reset for the next test in the collection.
            PrinterManager.ClosePrinters();
            SldPrintController.PrintControllerList.Clear();
            PSM_SDKD700.PSM_ExitInstance();
            PSMSDKLib.PSM_ExitInstance();
        }
    }

    /// <summary>An order of 3 copies that were all printed before.</summary>
    private static SldOrder ResentOrder(ISldPrintController controller)
    {
        // Copies 2 + 1 = 3, each print's IsPrinted equals its copy count, so nothing is left to
        // render or send.
        var prints = new List<SldPrint>
        {
            new("a.jpg", 2, 152, 102) { IsPrinted = 2 },
            new("b.jpg", 1, 152, 152) { IsPrinted = 1 },
        };
        // The order takes the opened controller's PrinterDetail, so it targets that printer.
        return new SldOrder(Guid.NewGuid(), SenderType.Remote, "", "T-1", 152, false, SLDPrintQuality.Standard,
            DateTime.Now, IndexIdPrint.None, false, prints, FitSetting.FillBoth)
        {
            PrinterDetail = controller.PrinterDetail
        };
    }

    /// <summary>
    /// The order's own token is passed in, so cancelling the order's source cancels this print.
    /// </summary>
    private static IPrintSld NewPrint(ISldPrintController controller, SldOrder order) =>
        new PrintSld(new PrintParameters("test", order.Id, controller, controller.PrinterDetail, 1520, 700,
                SLDPrintQuality.Standard, 0, null!, new IndexParameter(IndexIdPrint.None, "", true), 3, 1),
            false, false, new ProfileSettings(), order.CancellationTokenSource.Token);

    private static PrintingResult Print(ISldPrintController controller, SldOrder order, List<PrinterOrderStatus> statuses)
    {
        using var tempFolder = new TempFolder();
        using IPrintSld print = NewPrint(controller, order);
        // Guarded by a lock because the event can fire on the print task's thread.
        print.MivolixProgress += (_, status) => { lock (statuses) statuses.Add(status); };
        // Run on a separate task so a print that never ends fails the wait below instead of
        // blocking the test.
        var printing = Task.Run(() => print.WritePrintOrder(order, tempFolder.Path));
        Assert.True(printing.Wait(TimeSpan.FromSeconds(60)), "the print did not end");
        return printing.Result;
    }
}
