using BeltaLix.Enums;
using Grpc.Core;
using GrpcServerLibrary;
using Grpc.Net.Client;
using ProtoLibrary.ImageflowServices;
using SLDController.Server;

namespace Tests;

// port 9941 is fixed in 008
[Collection("OrderServer9941")]
public class ServerStarterTests
{
    [Fact]
    public async Task The_started_server_queues_a_remote_order_and_after_StopServer_takes_none()
    {
        var orders = new ShellOrderProcessing();
        var starter = ServerStarter.ServerStarterInstance;
        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        var order = new GPrintOrder { Id = Guid.NewGuid().ToString(), OrderNumber = "S-1", WidthIn = 6 };
        order.Remoteprints.Add(new GRemotePrint { ImageFileName = "a.jpg", Quantity = 1, WidthIn = 6, HeightIn = 4 });

        await starter.StartServer(orders);
        try
        {
            using var channel = GrpcChannel.ForAddress("http://127.0.0.1:9941");
            var client = new ImageflowStatusService.ImageflowStatusServiceClient(channel);
            using var call = client.SendBelnezoPrintOrder(order, cancellationToken: cts.Token);
            Assert.True(await call.ResponseStream.MoveNext(cts.Token));
            var queued = await orders.FirstQueued.Task.WaitAsync(cts.Token);
            Assert.Equal("S-1", queued.OrderNumber);

            // a finished order ends its status stream, so the server can stop at once
            OrderStatusManage.UpdateOrderStatus(order.Id, 0, 1, "Cancelled", SuccessStatus.Failed);
            while (await call.ResponseStream.MoveNext(cts.Token)) { }
        }
        finally
        {
            cts.Cancel();
            await starter.StopServer();
        }

        using var after = GrpcChannel.ForAddress("http://127.0.0.1:9941");
        var stopped = new ImageflowStatusService.ImageflowStatusServiceClient(after);
        var error = await Assert.ThrowsAsync<RpcException>(async () =>
            await stopped.CancelBelnezoOrderAsync(new GCancel { Id = Guid.NewGuid().ToString() },
                deadline: DateTime.UtcNow.AddSeconds(5)));
        Assert.Equal(StatusCode.Unavailable, error.StatusCode);
    }
}
