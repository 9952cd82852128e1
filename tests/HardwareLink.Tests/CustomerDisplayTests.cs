/*
 * Sends customer-display requests to the host while a pseudo-terminal stands in for the serial
 * display, then compares the bytes it received. Each message arrives as ESC @ and CLR followed by
 * ASCII text, so requests in a row show up as such blocks appended in order.
 */
using System.Net;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    public class CustomerDisplayTests
    {
        [Fact]
        public async Task IdleTextReachesTheDisplay()
        {
            using var display = new PseudoTerminalDisplay();
            using var host = new HardwareLinkHost(Enabled(display));

            var response = await host.CreateClient().PostAsJsonAsync("/customer-display/idle-text", new { Text = "Welcome" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            byte[] expected = [0x1B, 0x40, 0x0C, .. "Welcome"u8];
            Assert.Equal(expected, display.Received(expected.Length));
        }

        [Fact]
        public async Task SideBySideLineFitsTheColumnsOrShowsTheTotal()
        {
            using var display = new PseudoTerminalDisplay();
            using var host = new HardwareLinkHost(Enabled(display));
            var client = host.CreateClient();

            // Left, one space and right must fit 19 columns: 19 − 5 for 12.50 − 1 leaves the first
            // 13 characters of Cappuccino grande. An empty Line0Left with a Line1Right shows
            // Total: 30.00 instead, and Tea with no right side still gets its space.
            await client.PostAsJsonAsync("/customer-display/side-by-side",
                new { Line0Left = "Cappuccino grande", Line0Right = "12.50", Line1Right = "30.00" });
            await client.PostAsJsonAsync("/customer-display/side-by-side", new { Line0Left = "", Line1Right = "30.00" });
            await client.PostAsJsonAsync("/customer-display/side-by-side", new { Line0Left = "Tea" });

            // Columns 20: the first line keeps to 19.
            byte[] expected = [0x1B, 0x40, 0x0C, .. "Cappuccino gr 12.50"u8, 0x1B, 0x40, 0x0C, .. "Total: 30.00"u8, 0x1B, 0x40, 0x0C, .. "Tea "u8];
            Assert.Equal(expected, display.Received(expected.Length));
        }

        [Fact]
        public async Task DisabledDisplayAnswers200WithoutOpeningAPort()
        {
            // With no ComPort, opening the display's port would fail the request.
            using var host = new HardwareLinkHost("""{ "CustomerDisplay": { "Enabled": false } }""");
            var client = host.CreateClient();

            var idle = await client.PostAsJsonAsync("/customer-display/idle-text", new { Text = "Welcome" });
            var line = await client.PostAsJsonAsync("/customer-display/side-by-side", new { Line0Left = "Tea", Line0Right = "2.50" });

            Assert.Equal(HttpStatusCode.OK, idle.StatusCode);
            Assert.Equal(HttpStatusCode.OK, line.StatusCode);
        }

        /// <summary>
        /// Columns 20 fixes the widths traced above. The $$ raw string leaves single braces as JSON
        /// and interpolates only the doubled ones.
        /// </summary>
        private static string Enabled(PseudoTerminalDisplay display)
            => $$"""{ "CustomerDisplay": { "Enabled": true, "ComPort": "{{display.ComPort}}", "Columns": 20 } }""";
    }
}
