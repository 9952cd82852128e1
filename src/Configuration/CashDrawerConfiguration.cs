/*
 * Cash drawer settings: whether it is on, and whether it opens through the printer or USB.
 */
namespace Ixrorio.HardwareLink.Configuration;

public class CashDrawerConfiguration
{
    public bool Enabled { get; set; }

    public DrawerType Type { get; set; }

    public string? DeviceId { get; set; }
}

public enum DrawerType
{
    Printer,
    Usb
}
