using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

using ClassLibraryNet6;

namespace GrpcServerLibrary
{
    public class Server
    {

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Keeps hosting startup messages out of the console of the embedding
                    // application.
                    webBuilder.SuppressStatusMessages(true);
                    // Listens on port 9941 on every network interface, not only loopback, so
                    // workstations can connect; the port cannot be changed by arguments.
                    webBuilder.ConfigureKestrel(options => options.ListenAnyIP(9941));
                    webBuilder.UseStartup<Startup>();
                });
    }
}
