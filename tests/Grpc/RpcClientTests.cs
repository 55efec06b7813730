/*
 * Starts an in-process ASP.NET Core gRPC host on a loopback port and serves a status service that
 * queues every request it gets and answers success. The first test points RpcClient at that host,
 * makes one call of each kind, and checks three things: each call returns true, no error event is
 * raised, and the queued messages carry the values passed in, in call order. The second test aims
 * the client at a loopback port with nothing listening and expects false plus exactly one error
 * event.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using Google.Protobuf;
using Grpc.Core;
using GRpcClient;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ProtoLibrary.ImageflowServices;

namespace Tests;

public class RpcClientTests
{
    /// <summary>A status server on the contract that records what it receives.</summary>
    private class RecordingService : ImageflowStatusService.ImageflowStatusServiceBase
    {
        /// <summary>
        /// Static, because the gRPC host may create a new service instance per call; the first test
        /// reads it by index, so it assumes no other writer in the process.
        /// </summary>
        public static readonly ConcurrentQueue<IMessage> Received = new();
        /// <summary>
        /// Each request is enqueued before its reply is returned, and the client awaits every call
        /// in turn, so the queue order follows the call order.
        /// </summary>
        private static Task<GResponse> Ok(IMessage m) { Received.Enqueue(m); return Task.FromResult(new GResponse { Success = true }); }
        public override Task<GResponse> SetPrinterSetting(GPrinterSetting r, ServerCallContext c) => Ok(r);
        public override Task<GResponse> SetPrinterStatus(GPrinterStatus r, ServerCallContext c) => Ok(r);
        public override Task<GResponse> SetPaperStatus(GPaperStatus r, ServerCallContext c) => Ok(r);
        public override Task<GResponse> SetInkStatus(GInkStatus r, ServerCallContext c) => Ok(r);
        public override Task<GResponse> SetMaintStatus(GMaintStatus r, ServerCallContext c) => Ok(r);
    }

    [Fact]
    public async Task Calls_ReachAStatusServerOnTheContract()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        // Port 0 lets the OS pick a free port; the endpoint is forced to HTTP/2 because gRPC needs
        // it and there is no TLS here to negotiate it.
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0, l => l.Protocols = HttpProtocols.Http2));
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<RecordingService>();
        await app.StartAsync();
        // The chosen port is only known after StartAsync, so it is read back from the server's
        // address feature.
        var port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First()).Port;

        var errors = new List<string>();
        var client = new RpcClient("TestPc", port.ToString());
        client.ReportErrorEvent += (_, e) => errors.Add(e);
        client.SetChannel("127.0.0.1");

        Assert.True(await client.CallSldPrinterSettings("P1", "D700", true));
        Assert.True(await client.CallSldPrinterStatuses("P1", 2, 40, 1, "ok"));
        Assert.True(await client.CallSldPaperStatuses("P1", 152, new GPaperSurface { MediaNumber = 1, MediaSurface = "Glossy" }, GPaperSource.Source2, GPaperPrintState.Idle, "Roll"));
        // IkLC is checked as LightCyan at the server, so the test expects both names to give one
        // enum value.
        Assert.True(await client.CallSldInkStatus("P1", GInkColor.IkLC, GInkState.InkLow, 12));
        Assert.True(await client.CallSldMaintStatus("P1", GInkState.InkEnd, 99));
        Assert.Empty(errors);

        var received = RecordingService.Received.ToArray();
        var setting = Assert.IsType<GPrinterSetting>(received[0]);
        // PcName comes from the client's constructor argument; PcType is expected to be General
        // though the test never sets it.
        Assert.Equal(("P1", "D700", true, "TestPc", GPcType.General), (setting.PrinterName, setting.PrinterModel, setting.IsEnabled, setting.PrinterId.PcName, setting.PrinterId.PcType));
        Assert.Equal(40, Assert.IsType<GPrinterStatus>(received[1]).PrintCount);
        Assert.Equal(GPaperSource.Source2, Assert.IsType<GPaperStatus>(received[2]).PaperSource);
        Assert.Equal(GInkColor.LightCyan, Assert.IsType<GInkStatus>(received[3]).Color);
        Assert.Equal(99, Assert.IsType<GMaintStatus>(received[4]).Usage);
        // The hand-kept GPrinterId and GPrinterSettings point at descriptor indexes 22 and 23.
        Assert.Contains("\"PcName\": \"TestPc\"", setting.ToString());
        Assert.Equal(nameof(GPrinterSettings), GPrinterSettings.Descriptor.Name);
        // Stops the host explicitly before the await using disposes it.
        await app.StopAsync();
    }

    [Fact]
    public async Task UnreachableServer_IsReportedThroughTheErrorEvent()
    {
        // Binding to port 0 and stopping at once gives a port that is most likely free, so the
        // call below meets a closed port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var errors = new List<string>();
        // Channels are cached per server name, so this test uses a name the other test does not.
        var client = new RpcClient("TestPc", port.ToString());
        client.ReportErrorEvent += (_, e) => errors.Add(e);
        client.SetChannel("localhost");

        // The failure comes back as false rather than an exception, and its text arrives through
        // ReportErrorEvent.
        Assert.False(await client.CallSldPrinterSettings("P1", "D700", true));
        Assert.Single(errors);
    }
}
