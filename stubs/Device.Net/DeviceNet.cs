// Stands in for the Device.Net package, which the package registry here does not serve:
// the device factory and device types that HardwareLink calls.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Device.Net;

public class ConnectedDeviceDefinition
{
    public ConnectedDeviceDefinition(string deviceId, string? productName)
    {
        DeviceId = deviceId;
        ProductName = productName;
    }

    public string DeviceId { get; }

    public string? ProductName { get; }
}

public interface IDevice : System.IDisposable
{
    bool IsInitialized { get; }

    Task InitializeAsync();

    Task WriteAsync(byte[] data);

    void Close();
}

public interface IDeviceFactory
{
    Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(
        CancellationToken cancellationToken = default);

    /// <summary>The device, or null when this factory does not serve it.</summary>
    Task<IDevice?> GetDeviceAsync(ConnectedDeviceDefinition deviceDefinition);
}

public static class DeviceFactoryExtensions
{
    /// <summary>One factory that lists the devices of both and opens any of them.</summary>
    public static IDeviceFactory Aggregate(this IDeviceFactory first, IDeviceFactory second)
        => new AggregateDeviceFactory(first, second);

    private class AggregateDeviceFactory(IDeviceFactory first, IDeviceFactory second) : IDeviceFactory
    {
        public async Task<IEnumerable<ConnectedDeviceDefinition>> GetConnectedDeviceDefinitionsAsync(
            CancellationToken cancellationToken = default)
            => (await first.GetConnectedDeviceDefinitionsAsync(cancellationToken))
                .Concat(await second.GetConnectedDeviceDefinitionsAsync(cancellationToken))
                .ToList();

        public async Task<IDevice?> GetDeviceAsync(ConnectedDeviceDefinition deviceDefinition)
            => await first.GetDeviceAsync(deviceDefinition) ?? await second.GetDeviceAsync(deviceDefinition);
    }
}
