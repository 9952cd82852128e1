/*
 * Starts the hardware bridge as an ASP.NET Core host that can run as a Windows service. Main
 * registers extra code pages, configures Serilog, builds the host and loads the terminal identity
 * file before serving. This ordering ensures TerminalConfiguration.Configuration is filled before
 * any request arrives.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using ESCPOS_NET.Emitters;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Ixrorio.HardwareLink.Services;
using Serilog;
using Serilog.Events;

namespace Ixrorio.HardwareLink
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            //Register a custom encoding provider to support additional code pages.
            //Currently used by the receipt printer code.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // Logs to the console and to a daily file capped at 1 GiB, rolling to a new file when
            // the cap is reached and keeping 31 files; ASP.NET Core's own messages below Warning
            // are dropped.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .MinimumLevel.Override("Microsoft.AspNetCore", LogEventLevel.Warning)
                .Enrich.FromLogContext()
                .WriteTo.Console()
                .WriteTo.File(
                    "HardwareLink-Log.txt",
                    fileSizeLimitBytes: 1073741824,
                    rollingInterval: RollingInterval.Day,
                    rollOnFileSizeLimit: true,
                    retainedFileCountLimit: 31)
                .CreateLogger();

            var host = CreateHostBuilder(args).Build();
            var hostEnvironment = host.Services.GetService<IHostEnvironment>();
            
            //Initial terminal configuration.
            await TerminalConfiguration.Init(hostEnvironment);

            // A host failure is logged as fatal rather than rethrown, and the finally block
            // flushes buffered log events before the process exits.
            try
            {
                Log.Information("Starting web host");
                await host.RunAsync();
            }
            catch (Exception ex)
            {
                Log.Fatal(ex, "Host terminated unexpectedly");
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host
                .CreateDefaultBuilder(args)
                .UseWindowsService()
                .ConfigureAppConfiguration((config) =>
                {
                    // The file is optional and reloaded on change, so settings written by POST
                    // /config reach IOptionsSnapshot without a restart.
                    config.AddJsonFile("appsettings.Hardware.json", true, true);
                })
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Listens on port 5050 on every network interface.
                    webBuilder.UseUrls("http://+:5050");
                    webBuilder.UseStartup<Startup>();
                })
                .UseSerilog();
        }
    }
}
