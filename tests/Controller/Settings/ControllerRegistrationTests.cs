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
/// and only an answer the service accepted counts as registered.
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
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        var defaultUrl = ApiData.Url;
        try
        {
            ControllerSettings.Default.ActivationUrl = address + "/api/";

            var (accepted, message) = await new SLDController.Registration.Registration().ActivateAsync(0);

            Assert.False(accepted);
            Assert.StartsWith("Registration refused", message);
            Assert.Equal(address + "/api/", ApiData.Url);
        }
        finally
        {
            ControllerSettings.Default.Reload();
            ApiData.Url = defaultUrl;
        }
    }

    [Fact]
    public void Answer_is_accepted_only_for_a_successful_alert_that_is_not_critical()
    {
        var accepted = new RegistrationEventArgs(RegisterAction.Activate) { Success = true, Message = "ok" };
        var refused = new RegistrationEventArgs(RegisterAction.Activate) { Success = true, IsCritical = true, Message = "no" };
        var failed = new RegistrationEventArgs(RegisterAction.Activate) { Success = false, Message = "Service failure" };

        Assert.Equal((true, "Registration accepted: ok"), SLDController.Registration.Registration.Answer(true, accepted));
        Assert.Equal((false, "Registration refused: no"), SLDController.Registration.Registration.Answer(true, refused));
        Assert.Equal((false, "Registration failed: Service failure"), SLDController.Registration.Registration.Answer(true, failed));
        Assert.Equal((false, "Cannot reach the licence service"), SLDController.Registration.Registration.Answer(false, null));
    }
}
