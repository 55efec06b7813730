/*
 * Starts an in-process Kestrel host on a loopback port that the OS picks (port 0), maps
 * RefusingLicenceService on it, and points the ActivationUrl setting there before calling
 * Registration.ActivateAsync. The test changes both the setting and the static ApiData.Url, so
 * finally reloads the saved settings and restores the old Url.
 */
using System.Net;
using ErrorReporter;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ControllerSettings = SLDController.Properties.Settings;

namespace Tests;

/// <summary>
/// 017 registration: the ActivationUrl setting points 006's activation at the licence stand-in,
/// whose refusal is not counted as registered.
/// </summary>
public class ControllerRegistrationTests
{
    [Fact]
    public async Task Register_through_the_setting_against_the_refusing_service_is_refused()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0));
        await using var app = builder.Build();
        RefusingLicenceService.Map(app);
        await app.StartAsync();
        // The real port is only known after StartAsync, so it is read from the server's address
        // feature.
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        var defaultUrl = ApiData.Url;
        try
        {
            ControllerSettings.Default.ActivationUrl = address + "/api/";

            var (accepted, message) = await new SLDController.Registration.Registration().ActivateAsync(0);

            Assert.False(accepted);
            Assert.StartsWith("Registration refused", message);
            // After activation, ApiData.Url holds the setting's address, which is why finally puts
            // the old value back.
            Assert.Equal(address + "/api/", ApiData.Url);
        }
        finally
        {
            ControllerSettings.Default.Reload();
            ApiData.Url = defaultUrl;
        }
    }

}
