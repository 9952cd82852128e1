/*
 * Runs the built HardwareLink.dll as a separate dotnet process in a temporary working folder. It
 * checks that the service serves on port 5050, writes a new .terminalconfig there and reads the
 * hardware file placed there beforehand. It also checks that the service logs its start to the
 * console and to exactly one log file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    public class ServiceStartTests
    {
        [Fact]
        public async Task MainServesPort5050WithANewTerminalConfigAndTheHardwareFile()
        {
            var root = Directory.CreateTempSubdirectory("hardwarelink-").FullName;
            File.WriteAllText(Path.Combine(root, "appsettings.Hardware.json"), """{ "CustomerDisplay": { "Columns": 40 } }""");
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "HardwareLink.dll"))
            {
                WorkingDirectory = root,
                RedirectStandardOutput = true
            };

            using var service = Process.Start(start)!;
            // Standard output is drained while the process runs. The read completes once the
            // process is killed and the pipe closes.
            var console = service.StandardOutput.ReadToEndAsync();
            try
            {
                using var client = new HttpClient { BaseAddress = new Uri("http://localhost:5050") };
                var config = await GetConfigWhenServing(client);

                var stationId = config.GetProperty("terminal").GetProperty("IXRORIO-TERMINAL-STATION-ID").GetString();
                Assert.Contains($"IXRORIO-TERMINAL-STATION-ID={stationId}", File.ReadAllText(Path.Combine(root, ".terminalconfig")));
                Assert.Equal(40, config.GetProperty("customerDisplay").GetProperty("columns").GetInt32());
            }
            finally
            {
                // Killed in finally so that, when an assertion fails, the service does not keep
                // holding port 5050.
                service.Kill();
                await service.WaitForExitAsync();
            }

            Assert.Contains("Starting web host", await console);
            Assert.Contains("Starting web host", File.ReadAllText(Directory.GetFiles(root, "HardwareLink-Log*.txt").Single()));
            Directory.Delete(root, true);
        }

        private static async Task<JsonElement> GetConfigWhenServing(HttpClient client)
        {
            // Attempts 0 to 59 swallow a failed connection and wait 500 ms, about 30 seconds in
            // all. At attempt 60 the filter is false and the exception ends the test.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return await client.GetFromJsonAsync<JsonElement>("/config");
                }
                catch (HttpRequestException) when (attempt < 60)
                {
                    await Task.Delay(500);
                }
            }
        }
    }
}
