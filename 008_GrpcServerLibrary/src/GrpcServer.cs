/*
 * Hosts the order gRPC service in-process. StartServer puts the given SldOrderService in static
 * Startup.MyOrderService, then builds the host from Server.CreateHostBuilder and starts it.
 * StopServer stops the host and clears the field. The service slot is static, so every GrpcServer
 * instance shares it.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using ProtoLibrary.ImageflowServices;

namespace GrpcServerLibrary
{
    public class GrpcServer : IDisposable
    {
        private IHost? host;

        public event ReportPrinterStatus? ReportPrinterStatusChanged;

        public async Task StartServer(SldOrderService submitOrderService)
        {
            // Set before the host is built so Startup can reach the service; a null argument
            // throws before any host exists.
            Startup.MyOrderService =
                submitOrderService
                ?? throw new ArgumentNullException(nameof(submitOrderService));

            try
            {
                // creates the host
                host = Server.CreateHostBuilder(Array.Empty<string>()).Build();

                // start listening
                await host.StartAsync();

                host.Services.GetService(typeof(SldOrderService));
            }
            catch (Exception e)
            {
                // If Build succeeded but StartAsync failed, host stays assigned, so StopServer
                // still tries to stop it.
                throw new Exception("Cannot start server", e);
            }
        }

        public async Task StopServer() {

            if (host != null)
            {
                try
                {
                    await host.StopAsync();
                    // Clearing the field makes a repeated StopServer call do nothing.
                    host = null;
                }
                catch (Exception e)
                {
                    throw new Exception("Cannot stop server", e);
                }

            }

        }

        protected virtual void OnReportPrinterStatusChanged(string pcname, GPrinterStatus printerstatus)
        {
            ReportPrinterStatusChanged?.Invoke(this, pcname, printerstatus);
        }

        public void Dispose()
        {
            host?.Dispose();
        }

    }
}
