// Stands in for the ESCPOS_NET package, which the package registry here does not serve:
// printers on a serial port or on the network, each write sent as it is given.
using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace ESCPOS_NET;

public abstract class BasePrinter : IDisposable
{
    public abstract void Write(byte[] bytes);

    public virtual void Dispose()
    {
    }
}

/// <summary>
///   A printer on a serial port, opened when it is created.
/// </summary>
public class SerialPrinter : BasePrinter
{
    private readonly SerialPort _port;

    public SerialPrinter(string portName, int baudRate)
    {
        _port = new SerialPort(portName, baudRate);
        _port.Open();
    }

    public override void Write(byte[] bytes) => _port.Write(bytes, 0, bytes.Length);

    public override void Dispose() => _port.Dispose();
}

public class NetworkPrinterSettings
{
    /// <summary>host:port</summary>
    public string ConnectionString { get; set; } = "";
}

/// <summary>
///   A printer on the network: each write goes over a TCP connection of its own.
/// </summary>
public class NetworkPrinter : BasePrinter
{
    private readonly string _host;
    private readonly int _port;

    public NetworkPrinter(NetworkPrinterSettings settings)
    {
        var separator = settings.ConnectionString.LastIndexOf(':');
        _host = settings.ConnectionString.Substring(0, separator);
        _port = int.Parse(settings.ConnectionString.Substring(separator + 1));
    }

    public override void Write(byte[] bytes)
    {
        using var client = new TcpClient(_host, _port);
        client.GetStream().Write(bytes, 0, bytes.Length);
    }
}
