// Stand-in for the licence service that 006 ErrorReporter's Activation posts to (ApiData.Url +
// "If/PostActivateAndReset/" and "If/PostReset/"). It refuses every activation and every reset:
// an activation gets the reply RegisterResult { Success = false, Message }, which Activation.ActivateApi
// reports through regAlert as IsCritical (refused); a reset gets false, which ResetApi reports the
// same way. It makes no key, stores nothing and prints each request it receives.
// Usage: LicenceServer <port>   (listens on http://127.0.0.1:<port>/api/; point ApiData.Url there)
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

if (args.Length < 1 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("Usage: LicenceServer <port>");
    return 1;
}

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
var app = builder.Build();
RefusingLicenceService.Map(app);
Console.WriteLine($"Licence service stand-in (refuses everything) listening on http://127.0.0.1:{port}/api/");
app.Run();
return 0;

/// <summary>
/// The two licence calls, each answered with a refusal in the shape 006 reads.
/// </summary>
public static class RefusingLicenceService
{
    static readonly JsonSerializerOptions PascalCase = new JsonSerializerOptions();

    public static void Map(IEndpointRouteBuilder app)
    {
        app.MapPost("/api/If/PostActivateAndReset", async (HttpRequest request) =>
        {
            Console.WriteLine($"Activation refused: {await new StreamReader(request.Body).ReadToEndAsync()}");
            return Results.Json(new { Success = false, Message = "Activation refused by the licence service stand-in", ExpiryDate = (DateTime?)null }, PascalCase);
        });
        app.MapPost("/api/If/PostReset", async (HttpRequest request) =>
        {
            Console.WriteLine($"Reset refused: {await new StreamReader(request.Body).ReadToEndAsync()}");
            return Results.Json(false, PascalCase);
        });
    }
}
