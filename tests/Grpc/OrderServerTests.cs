/*
 * Tests the gRPC order server through a real channel. OrderServerFixture starts GrpcServer with an
 * SldOrderService once for the class, and every test shares its client. A print order streams
 * GOrderStatus replies back. The tests push that stream from the server side with the static
 * OrderStatusManage.UpdateOrderStatus, and listen on SldOrderService's static events, which is why
 * each handler is removed in finally. Next reads one reply with a 15 s limit and returns null once
 * the stream has ended.
 */
using ClassLibraryNet6;
using Grpc.Core;
using Grpc.Net.Client;
using GrpcServerLibrary;
using ProtoLibrary.ImageflowServices;
using SuccessStatus = BeltaLix.Enums.SuccessStatus;

namespace Tests;

/// <summary>Starts the order server (port 9941, fixed in 008) once for the tests of this class.</summary>
public sealed class OrderServerFixture : IAsyncLifetime
{
    /// <summary>
    /// The channel's address uses the same fixed port the server listens on.
    /// </summary>
    private readonly GrpcServer server = new();
    public GrpcChannel Channel { get; } = GrpcChannel.ForAddress("http://127.0.0.1:9941");
    public ImageflowStatusService.ImageflowStatusServiceClient Client => new(Channel);

    /// <summary>
    /// xunit awaits InitializeAsync before the first test, so the server is listening before any
    /// call is made.
    /// </summary>
    public Task InitializeAsync() => server.StartServer(new SldOrderService());

    /// <summary>
    /// The channel is closed before the server is stopped and disposed.
    /// </summary>
    public async Task DisposeAsync()
    {
        Channel.Dispose();
        await server.StopServer();
        server.Dispose();
    }
}

/// <summary>
/// Classes in one xunit collection never run in parallel, so no other test in it starts a second
/// server on the same port.
/// </summary>
[Collection("OrderServer9941")]
public class OrderServerTests : IClassFixture<OrderServerFixture>
{
    private readonly ImageflowStatusService.ImageflowStatusServiceClient client;

    public OrderServerTests(OrderServerFixture fixture) => client = fixture.Client;

    private static GPrintOrder Order(double widthIn, double heightIn)
    {
        // The order and its single print carry the width, and the print also carries the height.
        // Order(7, 10) is therefore a 7 by 10 inch print.
        var order = new GPrintOrder { Id = Guid.NewGuid().ToString(), OrderNumber = "R1", WidthIn = widthIn };
        // Quantity 2 is the Total that the first reply reports.
        order.Remoteprints.Add(new GRemotePrint { ImageFileName = "a.jpg", Quantity = 2, WidthIn = widthIn, HeightIn = heightIn });
        return order;
    }

    private static async Task<GOrderStatus?> Next(AsyncServerStreamingCall<GOrderStatus> call)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(15));
        // MoveNext returns false when the server completes the call. The token ends a wait with no
        // reply after 15 s, with an exception instead of a hang.
        return await call.ResponseStream.MoveNext(timeout.Token) ? call.ResponseStream.Current : null;
    }

    [Fact]
    public async Task PrintOrder_RaisesEvent_StreamsProgress_AndEndsWhenFinished()
    {
        var order = Order(6, 4);
        GPrintOrder? received = null;
        EventHandler<GPrintOrder> handler = (_, o) => received = o;
        SldOrderService.sldPrintOrderRecieved += handler;
        try
        {
            using var call = client.SendBelnezoPrintOrder(order);
            var first = await Next(call);
            // The first reply comes as soon as the order arrives, with status SelectPrinter.
            Assert.Equal("Order received", first!.Progress);
            Assert.Equal(GPrintingStatus.SelectPrinter, first.PrintingStatus);
            Assert.Equal(2, first.Total);
            // The order event has already run by the time the first reply is read.
            Assert.Equal(order.Id, received?.Id);
            Assert.Equal("a.jpg", received!.Remoteprints[0].ImageFileName);

            // The update is matched to the open stream by order id; 1 of 2 is shown as "Printing
            // 1/2".
            OrderStatusManage.UpdateOrderStatus(order.Id, 1, 2, "Printing", SuccessStatus.Printing);
            var progress = await Next(call);
            Assert.Equal("Printing 1/2", progress!.Progress);
            Assert.Equal(GPrintingStatus.Printing, progress.PrintingStatus);
            Assert.False(progress.Isfinished);

            // Completed with 2 of 2 sends a finished reply and then ends the stream, so the next
            // read returns null.
            OrderStatusManage.UpdateOrderStatus(order.Id, 2, 2, "Printed", SuccessStatus.Completed);
            var last = await Next(call);
            Assert.Equal((2, true, GPrintingStatus.Completed), (last!.Printed, last.Isfinished, last.PrintingStatus));
            Assert.Null(await Next(call));
        }
        finally
        {
            SldOrderService.sldPrintOrderRecieved -= handler;
        }
    }

    [Fact]
    public async Task PrintOrder_WithUnsupportedWidth_IsRefused()
    {
        // A 7-inch width is refused: the server answers once with Error, ends the stream, and does
        // not raise sldPrintOrderRecieved.
        var order = Order(7, 10);
        var raised = false;
        // The server and its event are shared, so only this order's id counts.
        EventHandler<GPrintOrder> handler = (_, o) => raised |= o.Id == order.Id;
        SldOrderService.sldPrintOrderRecieved += handler;
        try
        {
            using var call = client.SendBelnezoPrintOrder(order);
            var answer = await Next(call);
            Assert.Equal(GPrintingStatus.Error, answer!.PrintingStatus);
            Assert.Equal("Unsupported print size: 7x10", answer.Progress);
            Assert.Null(await Next(call));
            Assert.False(raised);
        }
        finally
        {
            SldOrderService.sldPrintOrderRecieved -= handler;
        }
    }

    [Fact]
    public async Task CancelOrder_KnownIdIsCancelled_UnknownIdIsNot_AndAFailedOrderEndsWithError()
    {
        var order = Order(4, 6);
        string? cancelled = null;
        EventHandler<string> handler = (_, id) => cancelled = id;
        SldOrderService.sldOrderCancelled += handler;
        try
        {
            using var call = client.SendBelnezoPrintOrder(order);
            Assert.Equal("Order received", (await Next(call))!.Progress);

            // Cancelling succeeds for an id with an open order and raises sldOrderCancelled; an
            // unknown id gives Success false.
            Assert.True((await client.CancelBelnezoOrderAsync(new GCancel { Id = order.Id })).Success);
            Assert.Equal(order.Id, cancelled);
            Assert.False((await client.CancelBelnezoOrderAsync(new GCancel { Id = Guid.NewGuid().ToString() })).Success);

            // A Failed status reaches the stream as Error and ends it.
            OrderStatusManage.UpdateOrderStatus(order.Id, 0, 2, "Cancelled", SuccessStatus.Failed);
            Assert.Equal(GPrintingStatus.Error, (await Next(call))!.PrintingStatus);
            Assert.Null(await Next(call));
        }
        finally
        {
            SldOrderService.sldOrderCancelled -= handler;
        }
    }

    [Fact]
    public async Task PrintOrder_WhoseClientLeftTheStream_CanBeSentAgain()
    {
        var order = Order(6, 4);
        // Disposing the call leaves the stream from the client side while the order is still open.
        using (var call = client.SendBelnezoPrintOrder(order))
            Assert.Equal("Order received", (await Next(call))!.Progress);
        OrderStatusManage.UpdateOrderStatus(order.Id, 1, 2, "Printing", SuccessStatus.Printing);
        // After the wait, the same order id is accepted again and gets a new first reply.
        await Task.Delay(3000);

        using var again = client.SendBelnezoPrintOrder(order);
        Assert.Equal("Order received", (await Next(again))!.Progress);
        // Completing the order ends the second stream.
        OrderStatusManage.UpdateOrderStatus(order.Id, 2, 2, "Printed", SuccessStatus.Completed);
    }

    [Fact]
    public async Task PaperStatuses_AndPrinterStatus_AnswerWhatWasStored()
    {
        // Paper statuses are stored by printer name, and the query returns every stored entry, so
        // the test picks its own by name.
        SldOrderService.UpdatePaperStatus("PaperTestPrinter", "Ready", "Glossy", 1520, 80);
        var papers = await client.GetPaperStatusesAsync(new GEmpty());
        var paper = Assert.Single(papers.PaperStatusRoll, p => p.PrinterName == "PaperTestPrinter");
        Assert.Equal(("Ready", "Glossy", 1520d, 80), (paper.PrinterState, paper.MediaSurface, paper.PaperWidth, paper.Remaining));

        // Statuses from earlier tests are cleared, so the one set next is the one SetPrinterStatus
        // answers with.
        CommonPrinterStatus.ResetStatuses();
        CommonPrinterStatus.UpdatePrinterStatuses("StatusTestPrinter", 3);
        var response = await client.SetPrinterStatusAsync(new GPrinterStatus());
        Assert.True(response.Success);
        Assert.Equal("StatusTestPrinter", response.PrinterStatus.PrinterName);
        Assert.Equal(3, response.PrinterStatus.PrinterState);
    }
}
