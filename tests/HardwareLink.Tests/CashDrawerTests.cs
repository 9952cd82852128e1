/*
 * Drives POST /drawer/open through the in-process host. It checks the bytes a drawer attached to
 * the network printer receives, and that a drawer that is switched off or can't be reached answers
 * 400.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    public class CashDrawerTests
    {
        [Fact]
        public async Task DrawerOnThePrinterGetsResetPulseReset()
        {
            using var printer = new NetworkPrinterListener();
            using var host = new HardwareLinkHost(
                """{ "Printer": { "Type": "Network", "IpAddress": "127.0.0.1" }, "CashDrawer": { "Enabled": true, "Type": "Printer" } }""");

            var response = await host.CreateClient().PostAsync("/drawer/open", null);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // ESC @, then ESC p 0 with 0x3C and 0x78, which at 2 ms a unit are a 120 ms pulse and
            // 240 ms off, then ESC @ again.
            byte[] expected = [0x1B, 0x40, 0x1B, 0x70, 0x00, 0x3C, 0x78, 0x1B, 0x40];
            Assert.Equal(expected, printer.Received(expected.Length));
        }

        [Fact]
        public async Task DisabledOrUnreachableDrawerAnswers400()
        {
            // Both configurations must fail the same way. The first has the drawer switched off;
            // the second has a printer with nothing listening, since no NetworkPrinterListener is
            // started here.
            foreach (var hardware in new[]
                     {
                         """{ "Printer": { "Type": "Network", "IpAddress": "127.0.0.1" }, "CashDrawer": { "Enabled": false } }""",
                         // No listener on 127.0.0.1:9100: the printer can't be reached.
                         """{ "Printer": { "Type": "Network", "IpAddress": "127.0.0.1" }, "CashDrawer": { "Enabled": true, "Type": "Printer" } }"""
                     })
            {
                using var host = new HardwareLinkHost(hardware);

                var response = await host.CreateClient().PostAsync("/drawer/open", null);

                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            }
        }
    }
}
