/*
 * Runs GrpcServiceManager's order server over a loopback channel and follows a remote order into
 * the queue and out again. A first manager with its own OrderProcessing is started and stopped
 * before a second one starts, and the stopped one must not handle the later order. The client
 * sends a GPrintOrder with one print as a server-streaming call and waits until the order is
 * queued. It then compares the queued fields and cancels the order over gRPC. Finally it reports
 * the order as failed, so the stream can end.
 */
using BeltaLix.Enums;
using BeltaLix.Order;
using BeltaLix.OrderQueue;
using BeltaLix.Status;
using ImageManage;
using SldControl;
using Google.Protobuf;
using Grpc.Net.Client;
using GrpcServerLibrary;
using ProtoLibrary.ImageflowServices;
using SLDStatus.ServiceMonitor;

namespace Tests;

// port 9941 is fixed in 008, so this runs apart from the other tests of that server
[Collection("OrderServer9941")]
public class GrpcServiceManagerTests
{
    [Fact]
    public async Task A_remote_order_is_queued_once_after_a_restart_and_a_remote_cancel_cancels_it()
    {
        // the program's order processing; a server started and stopped before must not queue the order again
        using var folder = new TempFolder();
        // A fresh id keeps this order apart from anything other tests left in the static queue.
        var id = Guid.NewGuid();
        var earlier = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        var earlierQueued = 0;
        // Counts the statuses for this id on the first processing object; the count must stay
        // zero.
        earlier.OrderProcessingStatusEvent += (_, status) => earlierQueued += status.SplitOrderId == id ? 1 : 0;
        var earlierManager = new GrpcServiceManager(earlier);
        Assert.True((await earlierManager.StartServer()).isStarted);
        Assert.True((await earlierManager.StopServer()).IsDone);

        var orders = new OrderProcessing(folder.Path, ProfileSource.sRgb, "", false);
        var queuedStatuses = new List<PrinterOrderStatus>();
        orders.OrderProcessingStatusEvent += (_, status) => { lock (queuedStatuses) queuedStatuses.Add(status); };
        var manager = new GrpcServiceManager(orders);
        var started = await manager.StartServer();
        Assert.True(started.isStarted, started.message);
        // Every call and wait below is limited to thirty seconds, and the finally cancels the
        // source to end any open call.
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        try
        {
            using var channel = GrpcChannel.ForAddress("http://127.0.0.1:9941");
            var client = new ImageflowStatusService.ImageflowStatusServiceClient(channel);
            // With Options set to 2, the queued order comes out bordered and not flexible, as the
            // assertions below check.
            var order = new GPrintOrder
            {
                Id = id.ToString(), OrderNumber = "R-7", WidthIn = 6, Options = 2,
                SurfaceType = GPaperSurfaceType.Matte, PrinterName = "SL-D700"
            };
            order.Remoteprints.Add(new GRemotePrint
            {
                ImageFileName = "a.jpg", ImageFileBytes = ByteString.CopyFrom(1, 2, 3), Quantity = 2, WidthIn = 6, HeightIn = 8
            });

            using var call = client.SendBelnezoPrintOrder(order, cancellationToken: cts.Token);
            // The first reply shows the call is running; the queuing itself is awaited separately
            // through the status events.
            Assert.True(await call.ResponseStream.MoveNext(cts.Token));
            KioskPollerTests.WaitFor(() => { lock (queuedStatuses) return queuedStatuses.Any(p => p.SplitOrderId == id); });
            var queued = QueueHandling.GetQueuedOrder(id)!;

            Assert.Equal(0, earlierQueued);
            Assert.Equal(SenderType.Remote, queued.SenderType);
            Assert.Equal("R-7", queued.OrderNumber);
            Assert.True(queued.Border);
            Assert.False(queued.Flexible);
            Assert.Equal(SurfaceTypeEnum.Matte, queued.Surface);
            Assert.Equal("SL-D700", queued.PrinterName);
            Assert.Equal(6, queued.WidthInOrMm);
            var print = Assert.Single(queued.Prints);
            Assert.Equal(new byte[] { 1, 2, 3 }, print.ImageBytes);
            Assert.Equal("a.jpg", print.OriginalFilename);
            Assert.Equal(2, print.Quantity);
            // The HeightIn sent for the print arrives as LengthIn.
            Assert.Equal(8, print.LengthIn);

            var reply = await client.CancelBelnezoOrderAsync(new GCancel { Id = id.ToString() }, cancellationToken: cts.Token);
            Assert.True(reply.Success);
            // Cancelling is signalled through the queued order's own token source, so the loop
            // polls it until it is set or the 30 s token runs out.
            while (!queued.TokenSource.IsCancellationRequested && !cts.IsCancellationRequested)
            {
                await Task.Delay(50);
            }
            Assert.True(queued.TokenSource.IsCancellationRequested);

            // the program reports the cancelled order as failed, which ends the order's stream
            OrderStatusManage.UpdateOrderStatus(id.ToString(), 0, 2, "Cancelled", SuccessStatus.Failed);
            // Drains the remaining replies; MoveNext returns false once the server ends the
            // stream.
            while (await call.ResponseStream.MoveNext(cts.Token)) { }
        }
        finally
        {
            // Cancelling first ends any call that is still open before the server stops, and the
            // queued order is then removed from the static queue.
            cts.Cancel();
            await manager.StopServer();
            QueueHandling.RemoveQueuedOrder(id);
        }
    }
}
