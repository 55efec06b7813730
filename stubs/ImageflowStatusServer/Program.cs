// Stand-in for the remote status ("Imageflow") server that 020 reports printer settings and
// printer, paper, ink and maintenance-tank status to through 007 RpcClient. It serves the
// ImageflowStatusService contract of 009 over HTTP/2 without TLS (as RpcClient connects), answers
// the five calls RpcClient makes with Success = true and prints each call it receives.
// Usage: ImageflowStatusServer <port>
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ProtoLibrary.ImageflowServices;

if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("Usage: ImageflowStatusServer <port>");
    return 1;
}

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(port, o => o.Protocols = HttpProtocols.Http2));
builder.Services.AddGrpc();
var app = builder.Build();
app.MapGrpcService<StatusService>();
Console.WriteLine($"Imageflow status stand-in listening on http://localhost:{port}");
app.Run();
return 0;

class StatusService : ImageflowStatusService.ImageflowStatusServiceBase
{
    private static Task<GResponse> Received(string call, object request)
    {
        Console.WriteLine($"{DateTime.Now:HH:mm:ss} {call} {request}");
        return Task.FromResult(new GResponse { Success = true });
    }

    public override Task<GResponse> SetPrinterSetting(GPrinterSetting request, ServerCallContext context) => Received(nameof(SetPrinterSetting), request);
    public override Task<GResponse> SetPrinterStatus(GPrinterStatus request, ServerCallContext context) => Received(nameof(SetPrinterStatus), request);
    public override Task<GResponse> SetPaperStatus(GPaperStatus request, ServerCallContext context) => Received(nameof(SetPaperStatus), request);
    public override Task<GResponse> SetInkStatus(GInkStatus request, ServerCallContext context) => Received(nameof(SetInkStatus), request);
    public override Task<GResponse> SetMaintStatus(GMaintStatus request, ServerCallContext context) => Received(nameof(SetMaintStatus), request);
}
