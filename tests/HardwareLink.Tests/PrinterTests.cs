/*
 * Posts receipts to /printer/receipt and checks the ESC/POS bytes that reach a listener on port
 * 9100. It covers the count of copies, when Printer2 is used, and the 400 answer for a USB printer
 * whose port does not exist.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    public class PrinterTests
    {
        private const string NetworkPrinter1 = """{ "Printer": { "Type": "Network", "IpAddress": "127.0.0.1", "Printer2": { "Enabled": false } } }""";

        [Fact]
        public async Task ReceiptReachesTheNetworkPrinterQuantityTimes()
        {
            using var printer = new NetworkPrinterListener();
            using var host = new HardwareLinkHost(NetworkPrinter1);

            var response = await host.CreateClient().PostAsJsonAsync("/printer/receipt", new
            {
                Content = new[] { "[bb]Shop", "Tea 2,50 €" },
                Quantity = 2
            });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // ESC t 19 selects PC858, where € is 0xD5. [bb] becomes ESC ! 0x18, bold 0x08 with
            // double height 0x10, and is dropped from the text; ESC ! 0 then restores normal
            // print. Each line ends in 0x0A, and ESC d 2, GS V 0 and ESC @ feed, cut and reset.
            byte[] copy =
            [
                0x1B, 0x74, 19,
                0x1B, 0x21, 0x18, .. "Shop\n"u8, 0x1B, 0x21, 0x00,
                .. "Tea 2,50 "u8, 0xD5, 0x0A,
                0x1B, 0x64, 2, 0x1D, 0x56, 0, 0x1B, 0x40
            ];
            Assert.Equal(copy.Concat(copy).ToArray(), printer.Received(2 * copy.Length));
        }

        [Fact]
        public async Task Printer2PrintsOnlyWhenEnabled()
        {
            using var printer = new NetworkPrinterListener();
            var receipt = new { Content = new[] { "2nd" }, IsPrinter2 = true };

            using (var host = new HardwareLinkHost(NetworkPrinter1))
            {
                var response = await host.CreateClient().PostAsJsonAsync("/printer/receipt", receipt);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // Pending is false when no connection waits at the listener, so nothing was sent
                // for the Printer2 receipt.
                Assert.False(printer.Pending);
            }

            // The main printer is on a port that does not exist, so a 200 and the bytes below show
            // the receipt went to Printer2 alone.
            using (var host = new HardwareLinkHost(
                       """{ "Printer": { "Type": "Usb", "ComPort": "/dev/no-such-port", "Printer2": { "Type": "Network", "IpAddress": "127.0.0.1" } } }"""))
            {
                var response = await host.CreateClient().PostAsJsonAsync("/printer/receipt", receipt);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                byte[] copy = [0x1B, 0x74, 19, .. "2nd\n"u8, 0x1B, 0x64, 2, 0x1D, 0x56, 0, 0x1B, 0x40];
                Assert.Equal(copy, printer.Received(copy.Length));
            }
        }

        [Fact]
        public async Task UsbPrinterOnAPortThatIsNotAvailableAnswers400()
        {
            using var host = new HardwareLinkHost();
            var client = host.CreateClient();
            // Saving the configuration drops the printers cached by earlier requests.
            await client.PostAsJsonAsync("/config", new { Printer = new { Type = "Usb", ComPort = "/dev/no-such-port" } });

            var response = await client.PostAsJsonAsync("/printer/receipt", new { Content = new[] { "x" } });

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
    }
}
