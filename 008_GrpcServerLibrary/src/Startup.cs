/*
 * Configures the ASP.NET Core host: raises Kestrel and gRPC size limits, serves SldOrderService
 * over gRPC and gRPC-Web, and answers GET at the root with a text notice. MyOrderService must be
 * set before requests arrive, since the container resolves the service from it.
 */
using Grpc.AspNetCore.Server;
using GrpcServerLibrary;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace GrpcServerLibrary;

public class Startup
{ 
    public static SldOrderService MyOrderService { get; set; }

    public void ConfigureServices(IServiceCollection services)
    {
        services.Configure<KestrelServerOptions>(Options =>
        {
            Options.Limits.MaxRequestBodySize = int.MaxValue;
        });
        services.AddGrpc().AddServiceOptions<SldOrderService>(options =>
        { 
            // 1000*1024*1024 is 1,048,576,000 bytes per received message; sends are capped at 200
            // MiB.
            options.MaxReceiveMessageSize = 1000*1024*1024;
            options.MaxSendMessageSize = 200*1024*1024;
            options.EnableDetailedErrors = true;
        });
        // Every scope receives that same static instance.
        services.AddScoped(_ => MyOrderService);
    }
    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        if (env.IsDevelopment())
        {
            app.UseDeveloperExceptionPage();
        }

        app.UseRouting();
        // Must sit between UseRouting and UseEndpoints for EnableGrpcWeb endpoints to accept
        // gRPC-Web calls.
        app.UseGrpcWeb();

        app.UseEndpoints(endpoints =>
        {
            endpoints.MapGrpcService<SldOrderService>().EnableGrpcWeb();
            endpoints.MapGet("/", async context =>
            {
                await context.Response.WriteAsync("Communication with gRPC endpoints must be made through a gRPC client. To learn how to create a client, visit: https://go.microsoft.com/fwlink/?linkid=2086909");
            });
        });
    }
}
