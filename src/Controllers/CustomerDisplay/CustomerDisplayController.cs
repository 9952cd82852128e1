/*
 * Drives a serial customer display with ESC/POS commands. Each endpoint first checks the display's
 * Enabled setting and returns 200 without touching the port when it is off. Otherwise it opens a
 * new serial connection on the configured COM port, sends initialize, clear and one text string,
 * then disposes the connection, so nothing is held between requests.
 */
using System;
using System.Threading.Tasks;
using ESCPOS_NET;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixrorio.HardwareLink.Configuration;
using Ixrorio.HardwareLink.Controllers.CustomerDisplay.Models;

namespace Ixrorio.HardwareLink.Controllers.CustomerDisplay
{
    public class CustomerDisplayController : ControllerBase
    {
        /// <summary>
        /// Display an idle text in the customer display.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="displayOptions"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        [HttpPost("/customer-display/idle-text")]
        public async Task<IActionResult> DisplayIdleText(
            [FromBody] DisplayIdleTextRequest model,
            [FromServices] IOptionsSnapshot<CustomerDisplayConfiguration> displayOptions,
            [FromServices] ILogger<CustomerDisplayController> logger)
        {
            await Task.Yield();
            if (!displayOptions.Value.Enabled)
            {
                logger.LogInformation("Customer display is disabled in configuration");
                return this.Ok();
            }
            
            // The connection is opened at 115200 baud on every request, unlike receipt printers,
            // which PrinterFactory caches.
            var printer = new SerialPrinter(
                displayOptions.Value.ComPort,
                115200);

            var e = new EPSON();

            printer.Write(ByteSplicer.Combine(
                e.Initialize(),
                e.Clear(),
                e.Print(model.Text)));

            printer.Dispose();

            return this.Ok();
        }

        [HttpPost("/customer-display/side-by-side")]
        public async Task<IActionResult> DisplaySideBySideLine(
            [FromBody] DisplaySideLineRequest model,
            [FromServices] IOptionsSnapshot<CustomerDisplayConfiguration> displayOptions,
            [FromServices] ILogger<CustomerDisplayController> logger)
        {
            await Task.Yield();
            if (!displayOptions.Value.Enabled)
            {
                logger.LogInformation("Customer display is disabled in configuration");
                return this.Ok();
            }

            // Example with Columns 20, Line0Left "Chocolate croissant" and Line0Right "4.50":
            // columns is 19, the left text is cut to 19 - 4 - 1 = 14 characters ("Chocolate
            // croi"), and the line becomes "Chocolate croi 4.50", which is 19 characters.
            var columns = displayOptions.Value.Columns - 1;
            var fullLine = string.Empty;

            // Only one line is ever sent: the left/right pair when Line0Left has text, otherwise
            // the total from Line1Right, otherwise an empty string that leaves the display
            // cleared. Line1Left is only logged.
            if (!string.IsNullOrWhiteSpace(model.Line0Left))
            {
                var truncatedLine =
                    TruncateString(model.Line0Left, columns - (model.Line0Right?.Length ?? 0) - 1);
                fullLine = truncatedLine + " " + model.Line0Right;
            }
            else if (!string.IsNullOrWhiteSpace(model.Line1Right))
            {
                fullLine = "Total: " + model.Line1Right;
            }

            logger.LogInformation("0 - " + model.Line0Left + " " + model.Line0Right);
            logger.LogInformation("1 - " + model.Line1Left + " " + model.Line1Right);

            var printer = new SerialPrinter(
                displayOptions.Value.ComPort,
                115200);

            var e = new EPSON();

            printer.Write(ByteSplicer.Combine(
                e.Initialize(),
                e.Clear(),
                e.Print(fullLine)));

            printer.Dispose();

            return this.Ok();
        }

        /// <summary>
        /// Returns an empty string for a non-positive limit, such as when the right text fills the
        /// row; otherwise returns at most maxLength characters of s.
        /// </summary>
        private string TruncateString(string s, int maxLength)
        {
            if (maxLength <= 0)
            {
                return "";
            }
            if (s.Length < maxLength)
            {
                return s;
            }
            s = s.Substring(0, maxLength);
            return s;
        }
    }
}
