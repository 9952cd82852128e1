/*
 * Checks GET /config and POST /config against a host whose content root is a fresh temporary
 * folder. The first test writes a hardware file before start-up and expects the response to echo
 * it in camelCase, beside the terminal identity from .terminalconfig and a non-empty apiVersion.
 * The second starts with no hardware file, saves one through the API and expects the same host to
 * serve the new values on the next request.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public async Task GetConfigReturnsTheTerminalAndTheHardwareInForce()
        {
            using var host = new HardwareLinkHost(
                """
                {
                  "Printer": { "Type": "Network", "IpAddress": "127.0.0.1", "Printer2": { "Enabled": false } },
                  "CashDrawer": { "Enabled": true, "Type": "Usb", "DeviceId": "/dev/usb/lp0" },
                  "CustomerDisplay": { "Enabled": true, "ComPort": "/dev/ttyS1", "Columns": 20 }
                }
                """);

            var config = await host.CreateClient().GetFromJsonAsync<JsonElement>("/config");

            var terminal = config.GetProperty("terminal");
            // The file must hold exactly the two station lines, in this order, each ending in a
            // single newline. The response's two values are rebuilt into that text to compare.
            Assert.Equal(
                File.ReadAllText(Path.Combine(host.ContentRoot, ".terminalconfig")),
                $"IXRORIO-TERMINAL-STATION-ID={terminal.GetProperty("IXRORIO-TERMINAL-STATION-ID")}\n" +
                $"IXRORIO-TERMINAL-STATION-NAME={terminal.GetProperty("IXRORIO-TERMINAL-STATION-NAME")}\n");
            var printer = config.GetProperty("printer");
            Assert.Equal("127.0.0.1", printer.GetProperty("ipAddress").GetString());
            Assert.False(printer.GetProperty("printer2").GetProperty("enabled").GetBoolean());
            Assert.Equal("/dev/usb/lp0", config.GetProperty("cashDrawer").GetProperty("deviceId").GetString());
            Assert.Equal(20, config.GetProperty("customerDisplay").GetProperty("columns").GetInt32());
            Assert.False(string.IsNullOrEmpty(config.GetProperty("apiVersion").GetString()));
        }

        [Fact]
        public async Task PostConfigWritesTheHardwareFileAndTheNextRequestUsesIt()
        {
            using var host = new HardwareLinkHost();
            var client = host.CreateClient();

            // PostAsJsonAsync sends these names in camelCase, as it uses web defaults, while the
            // file check below expects the key Printer in PascalCase.
            var saved = await client.PostAsJsonAsync("/config", new
            {
                Printer = new { Type = "Network", IpAddress = "127.0.0.1" },
                CashDrawer = new { Enabled = true, Type = "Usb", DeviceId = "/dev/usb/lp3" },
                CustomerDisplay = new { Enabled = true, ComPort = "/dev/ttyS2", Columns = 24 }
            });

            Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
            using var file = JsonDocument.Parse(File.ReadAllText(Path.Combine(host.ContentRoot, "appsettings.Hardware.json")));
            Assert.Equal("Network", file.RootElement.GetProperty("Printer").GetProperty("Type").GetString());
            // No new host is built, so the saved values must be in force at once.
            var config = await client.GetFromJsonAsync<JsonElement>("/config");
            Assert.Equal("127.0.0.1", config.GetProperty("printer").GetProperty("ipAddress").GetString());
            Assert.Equal("/dev/usb/lp3", config.GetProperty("cashDrawer").GetProperty("deviceId").GetString());
            Assert.Equal(24, config.GetProperty("customerDisplay").GetProperty("columns").GetInt32());
        }
    }
}
