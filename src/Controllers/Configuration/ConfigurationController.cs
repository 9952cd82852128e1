/*
 * Exposes HTTP endpoints that read and replace the hardware settings and list attached devices.
 * GET /config returns the terminal key/value pairs loaded at startup, plus the current printer,
 * cash drawer and customer display options. POST /config overwrites appsettings.Hardware.json in
 * the content root and then resets the cached printers, so the next print uses the new settings.
 * GET /config/usb lists connected HID and USB devices.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Device.Net;
using Hid.Net.Windows;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ixrorio.HardwareLink.Configuration;
using Ixrorio.HardwareLink.Controllers.Configuration.Models;
using Ixrorio.HardwareLink.Factories;
using Ixrorio.HardwareLink.Services;
using Usb.Net.Windows;

namespace Ixrorio.HardwareLink.Controllers.Configuration;

public class ConfigurationController : ControllerBase
{
    /// <summary>
    /// Used for both reading and writing the posted body: property names match case-insensitively
    /// on input, and enums are written as names in indented output.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        Converters =
        {
            new JsonStringEnumConverter()
        }
    };

    [HttpGet("/config")]
    public async Task<IActionResult> GetTerminalConfiguration(
        [FromServices] IOptionsSnapshot<PrinterConfiguration> printerOptions,
        [FromServices] IOptionsSnapshot<CashDrawerConfiguration> cashDrawerOptions,
        [FromServices] IOptionsSnapshot<CustomerDisplayConfiguration> customerDisplayOptions)
    {
        await Task.Yield();
        // ApiVersion is null when the assembly carries no version.
        return this.Ok(new
        {
            Terminal = TerminalConfiguration.Configuration,

            Printer = printerOptions.Value,

            CashDrawer = cashDrawerOptions.Value,

            CustomerDisplay = customerDisplayOptions.Value,

            ApiVersion = typeof(Startup).Assembly.GetName().Version?.ToString()
        });
    }

    [HttpPost("/config")]
    public async Task<IActionResult> SaveTerminalConfiguration(
        [FromServices] IHostEnvironment host,
        [FromServices] ILogger<ConfigurationController> logger)
    {
        var sr = new StreamReader(Request.Body);
        var body = await sr.ReadToEndAsync();

        var modelRequest =
            JsonSerializer.Deserialize<SaveConfigurationRequestModel>(body, _jsonOptions);

        // The body is re-serialized rather than written raw, so unknown properties are dropped and
        // the file holds only top-level Printer, CashDrawer and CustomerDisplay keys.
        var terminalConfigurationJson =
            JsonSerializer.Serialize(modelRequest, _jsonOptions);

        await System.IO.File.WriteAllTextAsync(
            Path.Combine(host.ContentRootPath, "appsettings.Hardware.json"),
            terminalConfigurationJson);

        // This must follow the write, because the cached printers were built from the old settings
        // and would keep being reused; Reset takes about six seconds before the response returns.
        await PrinterFactory.Reset();

        logger.LogInformation("Hardware configuration updated.");

        return this.Ok();
    }

    [HttpGet("/config/usb")]
    public async Task<IActionResult> GetUsbDevices()
    {
        // Aggregate merges both factories, so one enumeration returns HID and USB devices
        // together.
        IDeviceFactory deviceFactory =

            //Add HID device support.
            WindowsHidDeviceFactoryExtensions.CreateWindowsHidDeviceFactory()
                //Add USB device support.
                .Aggregate(WindowsUsbDeviceFactoryExtensions.CreateWindowsUsbDeviceFactory());

        var definitions = await deviceFactory.GetConnectedDeviceDefinitionsAsync();

        return this.Ok(definitions.Select(x => new
        {
            x.DeviceId,
            x.ProductName
        }));
    }
}
