/*
 * Turns a list of text lines into one ESC/POS byte stream and writes it to the primary or
 * secondary receipt printer. Lines are encoded to match the selected printer code page, and lines
 * marked [bb] are wrapped in bold double-height styling. The stream then feeds, cuts and resets
 * the printer. PrinterFactory supplies a connection that is reused until the configuration is
 * saved again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixrorio.HardwareLink.Configuration;
using Ixrorio.HardwareLink.Controllers.Printer.Models;
using Ixrorio.HardwareLink.Factories;
using Ixrorio.HardwareLink.Helpers;

namespace Ixrorio.HardwareLink.Controllers.Printer
{
    public class PrinterController : ControllerBase
    {
        /// <summary>
        /// Print a specified list of lines, using a predefined formatting.
        /// Used as an extensibility point to allow external clients to add support to different printers.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="printerOptions"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        [HttpPost("/printer/receipt")]
        public async Task<IActionResult> PrintReceipt(
            [FromBody] PrintReceiptRequest model,
            [FromServices] IOptionsSnapshot<PrinterConfiguration> printerOptions,
            [FromServices] ILogger<PrinterController> logger)
        {
            await Task.Yield();
            // Only a secondary printer that exists in the settings and is explicitly disabled is
            // skipped; the primary printer has no such check.
            if (model.IsPrinter2)
            {
                if (printerOptions.Value.Printer2?.Enabled == false)
                {
                    logger.LogInformation("Secondary printer request, but printer is disabled");
                    return this.Ok();
                }
            }

            logger.LogInformation(string.Join('\n', model.Content));
            var e = new EPSON();

            // The code page command goes first and must agree with the IBM00858 encoding used
            // below; that encoding is available only because Program.Main registers
            // CodePagesEncodingProvider.
            var bytesToSend = new List<byte[]>
            {
                e.CodePage(CodePage.PC858_EURO)
            };

            //https://en.wikipedia.org/wiki/Code_page_850
            var customEncoding = Encoding.GetEncoding("IBM00858");

            foreach (var line in model.Content.ToList())
            {
                //BB denotes bold line
                if (line.StartsWith("[bb]"))
                {
                    // Replace removes every [bb] in the line, not only the prefix; styles are
                    // reset to None afterwards so bold does not carry into following lines.
                    var withoutBb = line.Replace("[bb]", "");
                    bytesToSend.Add(e.SetStyles(PrintStyle.Bold | PrintStyle.DoubleHeight));
                    bytesToSend.Add(customEncoding.GetBytes($"{withoutBb}\n"));
                    bytesToSend.Add(e.SetStyles(PrintStyle.None));
                    continue;
                }

                bytesToSend.Add(customEncoding.GetBytes($"{line}\n"));
            }

            bytesToSend.Add(e.FeedLines(2));
            bytesToSend.Add(e.FullCut());
            bytesToSend.Add(EscPosHelper.ClearDataAndResetBuffer);

            logger.LogInformation(
                $"Creating printer with " +
                $"ComPort: {printerOptions.Value.ComPort}, " +
                $"IpAddress: {printerOptions.Value.IpAddress}, " +
                $"Type: {printerOptions.Value.Type}" +
                $"IsPrinter2: {printerOptions.Value.Printer2}");

            // Only connection and write failures become a 400; encoding errors above are not
            // caught here.
            try
            {
                var printer = PrinterFactory.Create(printerOptions.Value, model.IsPrinter2);
                // The same combined buffer is written once per copy; a Quantity of zero or less
                // prints nothing but still returns 200.
                for (var i = 0; i < model.Quantity; i++)
                {
                    printer.Write(ByteSplicer.Combine(bytesToSend.ToArray()));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error printing receipt.");
                return this.BadRequest("It was not possible print your receipt, please check your configuration an try again.");
            }

            return Ok();
        }
    }
}
