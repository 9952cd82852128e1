// Stands in for the Hid.Net package, which the package registry here does not serve:
// the connected HID devices are the nodes /dev/hidraw*.
using System.IO;
using System.Linq;
using Device.Net;

namespace Hid.Net.Windows;

public static class WindowsHidDeviceFactoryExtensions
{
    public static IDeviceFactory CreateWindowsHidDeviceFactory()
        => new DeviceNodeFactory("/dev", "hidraw", ProductName);

    /// <summary>HID_NAME of the HID device behind the node.</summary>
    private static string? ProductName(string node)
    {
        var device = DeviceNodeFactory.SysfsDevice("hidraw", node);
        var uevent = device == null ? null : Path.Combine(device.FullName, "uevent");

        return uevent == null || !File.Exists(uevent)
            ? null
            : File.ReadLines(uevent)
                .Where(line => line.StartsWith("HID_NAME="))
                .Select(line => line.Substring("HID_NAME=".Length))
                .FirstOrDefault();
    }
}
