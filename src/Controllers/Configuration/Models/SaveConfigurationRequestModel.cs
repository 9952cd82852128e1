/*
 * Body of POST /config; its three sections are serialized back as the entire
 * appsettings.Hardware.json.
 */
using Ixrorio.HardwareLink.Configuration;

namespace Ixrorio.HardwareLink.Controllers.Configuration.Models;

public class SaveConfigurationRequestModel
{
    public PrinterConfiguration Printer { get; set; }

    public CashDrawerConfiguration CashDrawer { get; set; }

    public CustomerDisplayConfiguration CustomerDisplay { get; set; }
}
