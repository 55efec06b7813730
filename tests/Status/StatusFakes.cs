using System.Net;
using System.Net.Sockets;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ProtoLibrary.ImageflowServices;

namespace Tests;

/// <summary>
/// The tests of 020 share its statics (ServiceManager, GetCurrentStatus, SldOrderService events),
/// so they run one after another.
/// </summary>
[CollectionDefinition("SLDStatus", DisableParallelization = true)]
public class StatusCollection { }

/// <summary>
/// A remote status server on the contract: counts what ServiceManager sends.
/// </summary>
internal sealed class FakeStatusServer : ImageflowStatusService.ImageflowStatusServiceBase, IAsyncDisposable
{
    /// <summary>
    /// A loopback address of its own: RpcClient keeps one channel per server name for the whole
    /// process, and other tests use 127.0.0.1 and localhost with other ports.
    /// </summary>
    public static readonly IPAddress Address = IPAddress.Parse("127.0.0.2");
    private WebApplication? _app;
    public int Port { get; private set; }
    public List<GPrinterSetting> Settings { get; } = new();
    public List<GPrinterStatus> Statuses { get; } = new();
    public List<GPaperStatus> Papers { get; } = new();
    public List<GInkStatus> Inks { get; } = new();
    public List<GMaintStatus> Maints { get; } = new();
    /// <summary>The number of paper statuses still to refuse.</summary>
    public int PapersToReject { get; set; }

    public static async Task<FakeStatusServer> StartAsync()
    {
        var fake = new FakeStatusServer();
        var probe = new TcpListener(Address, 0);
        probe.Start();
        fake.Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k =>
            k.Listen(Address, fake.Port, o => o.Protocols = Microsoft.AspNetCore.Server.Kestrel.Core.HttpProtocols.Http2));
        builder.Services.AddGrpc();
        builder.Services.AddSingleton(fake);
        fake._app = builder.Build();
        fake._app.MapGrpcService<FakeStatusServer>();
        await fake._app.StartAsync();
        return fake;
    }

    private static Task<GResponse> Ok<T>(List<T> list, T item)
    {
        lock (list) list.Add(item);
        return Task.FromResult(new GResponse { Success = true });
    }

    public override Task<GResponse> SetPrinterSetting(GPrinterSetting request, ServerCallContext context) => Ok(Settings, request);
    public override Task<GResponse> SetPrinterStatus(GPrinterStatus request, ServerCallContext context) => Ok(Statuses, request);
    public override Task<GResponse> SetPaperStatus(GPaperStatus request, ServerCallContext context) =>
        PapersToReject-- > 0 ? Task.FromResult(new GResponse { Success = false }) : Ok(Papers, request);
    public override Task<GResponse> SetInkStatus(GInkStatus request, ServerCallContext context) => Ok(Inks, request);
    public override Task<GResponse> SetMaintStatus(GMaintStatus request, ServerCallContext context) => Ok(Maints, request);

    public async ValueTask DisposeAsync()
    {
        if (_app != null) await _app.DisposeAsync();
    }
}
