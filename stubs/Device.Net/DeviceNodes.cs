// Stands in for the Windows device access of the Device.Net, Hid.Net and Usb.Net packages:
// on Linux a connected device is a node under /dev, written to as a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Device.Net;

/// <summary>
///   Lists the nodes in one folder whose names start with a prefix, such as /dev/hidraw*.
/// </summary>
internal class DeviceNodeFactory(string folder, string prefix, Func<string, string?> productName) : IDeviceFactory
{
    public Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(
        CancellationToken cancellationToken = default)
    {
        IEnumerable<ConnectedDeviceDefinition> definitions = Directory.Exists(folder)
            ? Directory.GetFiles(folder, prefix + "*")
                .Order()
                .Select(path => new ConnectedDeviceDefinition(path, productName(Path.GetFileName(path))))
                .ToList()
            : [];

        return Task.FromResult(definitions);
    }

    public Task<IDevice?> GetDeviceAsync(ConnectedDeviceDefinition deviceDefinition)
    {
        var serves = Path.GetDirectoryName(deviceDefinition.DeviceId) == folder
                     && Path.GetFileName(deviceDefinition.DeviceId).StartsWith(prefix);

        return Task.FromResult<IDevice?>(serves ? new DeviceNode(deviceDefinition.DeviceId) : null);
    }

    /// <summary>
    ///   The folder that sysfs links as the node's device, or null where there is none.
    /// </summary>
    internal static DirectoryInfo? SysfsDevice(string sysfsClass, string node)
    {
        var link = new DirectoryInfo(Path.Combine("/sys/class", sysfsClass, node, "device"));

        return link.Exists ? (DirectoryInfo?)link.ResolveLinkTarget(true) ?? link : null;
    }
}

internal class DeviceNode(string path) : IDevice
{
    private FileStream? _stream;

    public bool IsInitialized => _stream != null;

    public Task InitializeAsync()
    {
        _stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);

        return Task.CompletedTask;
    }

    public async Task WriteAsync(byte[] data)
    {
        await _stream!.WriteAsync(data);
        await _stream.FlushAsync();
    }

    public void Close()
    {
        _stream?.Dispose();
        _stream = null;
    }

    public void Dispose() => Close();
}
