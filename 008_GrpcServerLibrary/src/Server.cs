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
                    // workstations can connect; the port cannot be changed by arguments. HTTP/2 only:
                    // without TLS, Kestrel cannot offer HTTP/2 beside HTTP/1.1, and gRPC clients
                    // connect with HTTP/2 without TLS.
                    webBuilder.ConfigureKestrel(options => options.ListenAnyIP(9941, listen => listen.Protocols = Microsoft.AspNetCore.Server.Kestrel.Core.HttpProtocols.Http2));
                    webBuilder.UseStartup<Startup>();
                });
    }
}
