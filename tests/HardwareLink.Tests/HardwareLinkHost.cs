using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Ixrorio.HardwareLink.Services;
using Xunit;

// The tests share port 9100, /dev/usb/lp7 and the printers that PrinterFactory caches.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixrorio.HardwareLink.Tests
{
    /// <summary>
    ///   The service's host, Program.CreateHostBuilder with Startup, on a temporary content root,
    ///   with the steps that Program.Main takes around it.
    /// </summary>
    public class HardwareLinkHost : WebApplicationFactory<Program>
    {
        public HardwareLinkHost(string? hardwareJson = null)
        {
            if (hardwareJson != null)
            {
                File.WriteAllText(Path.Combine(ContentRoot, "appsettings.Hardware.json"), hardwareJson);
            }

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            TerminalConfiguration.Init(Services.GetRequiredService<IHostEnvironment>()).GetAwaiter().GetResult();
        }

        public string ContentRoot { get; } = Directory.CreateTempSubdirectory("hardwarelink-").FullName;

        protected override void ConfigureWebHost(IWebHostBuilder builder) => builder.UseContentRoot(ContentRoot);

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The factory calls this more than once.
            if (Directory.Exists(ContentRoot))
            {
                Directory.Delete(ContentRoot, true);
            }
        }
    }

    /// <summary>
    ///   A network receipt printer stood in for by a listener on 127.0.0.1:9100.
    /// </summary>
    public sealed class NetworkPrinterListener : IDisposable
    {
        private readonly TcpListener _listener = new(IPAddress.Loopback, 9100);

        public NetworkPrinterListener() => _listener.Start();

        public bool Pending => _listener.Pending();

        /// <summary>What the printer's connections sent, once at least <paramref name="length"/> bytes came.</summary>
        public byte[] Received(int length)
        {
            using var received = new MemoryStream();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            while (received.Length < length)
            {
                using var client = _listener.AcceptTcpClientAsync(timeout.Token).AsTask().GetAwaiter().GetResult();
                client.GetStream().CopyTo(received);
            }

            return received.ToArray();
        }

        public void Dispose() => _listener.Stop();
    }

    /// <summary>
    ///   A serial customer display stood in for by a pseudo-terminal whose output socat copies to a file.
    /// </summary>
    public sealed class PseudoTerminalDisplay : IDisposable
    {
        private readonly string _folder = Directory.CreateTempSubdirectory("display-").FullName;
        private readonly Process _socat;

        public PseudoTerminalDisplay()
        {
            _socat = Process.Start("socat", $"-u pty,raw,echo=0,link={ComPort} OPEN:{Output},creat,append");
            WaitFor(() => File.Exists(ComPort));
        }

        public string ComPort => Path.Combine(_folder, "display");

        private string Output => Path.Combine(_folder, "display.bin");

        /// <summary>What reached the display, once at least <paramref name="length"/> bytes came.</summary>
        public byte[] Received(int length)
        {
            WaitFor(() => File.Exists(Output) && new FileInfo(Output).Length >= length);
            return File.ReadAllBytes(Output);
        }

        public void Dispose()
        {
            _socat.Kill();
            _socat.WaitForExit();
            Directory.Delete(_folder, true);
        }

        private static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(50);
            }
        }
    }
}
