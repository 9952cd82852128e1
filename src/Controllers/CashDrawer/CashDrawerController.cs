/*
 * Handles a POST request that opens a cash drawer, reading drawer and printer settings on each
 * request through options snapshots. The drawer type picks the route. Printer builds a printer
 * through PrinterFactory and sends ESC/POS reset and pin-2 pulse commands to it. Usb searches the
 * connected HID and USB devices for the configured DeviceId and writes raw bytes to that device.
 * Any exception from either route becomes a 400 response with a general message, and the details
 * go only to the log.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device.Net;
using ESCPOS_NET.Emitters;
using ESCPOS_NET.Utilities;
using Hid.Net.Windows;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixrorio.HardwareLink.Configuration;
using Ixrorio.HardwareLink.Factories;
using Ixrorio.HardwareLink.Helpers;
using Usb.Net.Windows;

namespace Ixrorio.HardwareLink.Controllers.CashDrawer;

/// <summary>
///   Cash drawer control.
/// </summary>
public class CashDrawerController : ControllerBase
{
    /// <summary>
    ///   Tries Open the cash drawer
    /// </summary>
    [HttpPost("/drawer/open")]
    public async Task<IActionResult> OpenDrawer(
        [FromServices] IOptionsSnapshot<CashDrawerConfiguration> drawerOptions,
        [FromServices] IOptionsSnapshot<PrinterConfiguration> printerOptions,
        [FromServices] ILogger<CashDrawerController> logger)
    {
        await Task.Yield();

        // A disabled drawer is refused with 400 before any hardware is touched.
        if (!drawerOptions.Value.Enabled)
        {
            logger.LogInformation("Cash drawer not enabled, please review your configuration");

            return BadRequest("Cash drawer not enabled, please review your configuration");
        }

        try
        {
            // A Type value outside the two enum members matches no case, so the method does
            // nothing and still returns 200 OK.
            switch (drawerOptions.Value.Type)
            {
                case DrawerType.Printer:
                    await OpenFromPrinter(printerOptions.Value);
                    break;

                case DrawerType.Usb:
                    await OpenFromUsb(drawerOptions.Value);
                    break;
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Something went wrong tring to open drawer.");

            return BadRequest("It was not possible open your cash drawer, please check your configuration an try again.");
        }

        return Ok();
    }

    private async Task OpenFromUsb(CashDrawerConfiguration drawerConfiguration)
    {
        var factories = WindowsHidDeviceFactoryExtensions.CreateWindowsHidDeviceFactory()
                                     .Aggregate(WindowsUsbDeviceFactoryExtensions.CreateWindowsUsbDeviceFactory());

        var definitions = await factories.GetConnectedDeviceDefinitionsAsync(CancellationToken.None);
        // If no connected device has the configured DeviceId, definition is null and the method
        // returns without writing, so the caller still reports success.
        var definition  = definitions.FirstOrDefault(x => x.DeviceId == drawerConfiguration.DeviceId);

        if (definition != null)
        {
            IDevice? drawer = null;

            try
            {
                drawer = await factories.GetDeviceAsync(definition);

                if (drawer is null)
                {
                    return;
                }

                // Initialization runs only when the factory hands back a device that is not yet
                // initialized.
                if (!drawer.IsInitialized)
                {
                    await drawer.InitializeAsync();
                }

                // Reset printer & pulse pin 2 (120 ms on, 240 ms off, in 2 ms units) to open the drawer.
                await drawer.WriteAsync(new byte[] {0x1B, 0x40, 0x1B, 0x70, 0x00, 0x3C, 0x78});
            }
            finally
            {
                // This runs even when the write throws, so the device is closed and disposed
                // before the exception reaches OpenDrawer's catch.
                drawer?.Close();
                drawer?.Dispose();
            }
        }
    }

    private async Task OpenFromPrinter(PrinterConfiguration printerConfiguration)
    {
        await Task.Yield();

        var epson   = new EPSON();
        var printer = PrinterFactory.Create(printerConfiguration, false);

        // The pulse command sits between two buffer clears, and all three are combined into one
        // array and sent in a single Write.
        printer.Write(
            ByteSplicer.Combine(
                EscPosHelper.ClearDataAndResetBuffer,
                epson.CashDrawerOpenPin2(120, 240),
                EscPosHelper.ClearDataAndResetBuffer));
    }
}
