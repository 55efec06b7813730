using System.Net;
using System.Net.Sockets;
using ErrorReporter;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Tests;

/// <summary>
/// 006 Activation.ActivateApi with ApiData.Url pointed at this machine (the setting the program uses):
/// a refusal must come back as IsCritical, an unreachable service as false with no alert.
/// </summary>
public class ActivationTests
{
    private static UserRegister Request() => new UserRegister { UserName = "tester", BoxDetails = "box", Key = "", Guid = Activation.CheckInstall(Guid.Empty), RegType = "SLDController" };

    [Fact]
    public async Task ActivateApi_RefusingService_ReportsRefusedAsCritical()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0));
        await using var app = builder.Build();
        RefusingLicenceService.Map(app);
        await app.StartAsync();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        var defaultUrl = ApiData.Url;
        try
        {
            ApiData.Url = address + "/api/";
            var alerts = new List<RegistrationEventArgs>();
            var activation = new Activation();
            activation.regAlert += (_, e) => alerts.Add(e);

            await activation.ActivateApi(Request(), 0);

            var alert = Assert.Single(alerts);
            Assert.Equal(RegisterAction.Activate, alert.registerAction);
            Assert.True(alert.IsCritical);
            Assert.Null(alert.ExpiryDate);
            Assert.Null(alert.Key);
        }
        finally
        {
            ApiData.Url = defaultUrl;
        }
    }

    [Fact]
    public async Task ActivateApi_UnreachableService_ReturnsFalseWithoutAlert()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var defaultUrl = ApiData.Url;
        try
        {
            ApiData.Url = $"http://127.0.0.1:{closedPort}/api/";
            var alerts = new List<RegistrationEventArgs>();
            var activation = new Activation();
            activation.regAlert += (_, e) => alerts.Add(e);

            Assert.False(await activation.ActivateApi(Request(), 0));
            Assert.Empty(alerts);
        }
        finally
        {
            ApiData.Url = defaultUrl;
        }
    }
}
