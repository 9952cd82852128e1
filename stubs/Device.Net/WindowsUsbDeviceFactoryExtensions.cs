// Stands in for the Usb.Net package, which the package registry here does not serve:
// the connected USB printer-class devices are the nodes /dev/usb/lp*.
using System.IO;
using Device.Net;

namespace Usb.Net.Windows;

public static class WindowsUsbDeviceFactoryExtensions
{
    public static IDeviceFactory CreateWindowsUsbDeviceFactory()
        => new DeviceNodeFactory("/dev/usb", "lp", ProductName);

    /// <summary>The product of the USB device whose interface the node is.</summary>
    private static string? ProductName(string node)
    {
        var product = DeviceNodeFactory.SysfsDevice("usbmisc", node)?.Parent is { } usbDevice
            ? Path.Combine(usbDevice.FullName, "product")
            : null;

        return product != null && File.Exists(product) ? File.ReadAllText(product).Trim() : null;
    }
}
