/*
 * Points Activation.ActivateApi at a loopback port with no listener and checks that it returns
 * false and raises no regAlert. ApiData.Url is global, so it is restored in a finally block.
 */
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
/// an unreachable service comes back as false with no alert (a refusal: ControllerRegistrationTests).
/// </summary>
public class ActivationTests
{
    /// <summary>
    /// The key is blank and the field values are not checked, because the request is only sent
    /// toward a port where nothing listens.
    /// </summary>
    private static UserRegister Request() => new UserRegister { UserName = "tester", BoxDetails = "box", Key = "", Guid = Activation.CheckInstall(Guid.Empty), RegType = "SLDController" };

    [Fact]
    public async Task ActivateApi_UnreachableService_ReturnsFalseWithoutAlert()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Saved because ApiData.Url is static and would otherwise stay redirected for later tests.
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
