namespace Ixrorio.HardwareLink.Configuration;

/// <summary>
///   Our printer configuration.
/// </summary>
public class PrinterConfiguration
{
    /// <summary>
    ///   Our printer type, could be USB or Network.
    /// </summary>
    public PrinterType Type { get; set; } = PrinterType.Usb;

    /// <summary>
    ///   Our printer IP (if any).
    /// </summary>
    public string? IpAddress { get; set; }

    /// <summary>
    ///   Com port of the printer.
    /// </summary>
    public string ComPort { get; set; } = "COM1";

    /// <summary>
    ///   If the printer 1 is enabled or not.
    /// </summary>
    public bool Enabled { get; set; } = true;

    /// <summary>
    ///   Configuration for printer 2.
    /// </summary>
    public PrinterConfiguration? Printer2 { get; set; }
}

/// <summary>
///   Our printer type.
/// </summary>
public enum PrinterType
{
    /// <summary>
    /// First member and the default for Type, so an unset type means USB.
    /// </summary>
    Usb,
    Network
}
