namespace Ixrorio.HardwareLink.Configuration;

/// <summary>
///   Configuration for customer display hardware.
/// </summary>
public class CustomerDisplayConfiguration
{
    /// <summary>
    ///   Whether the customer display is enabled or not.
    /// </summary>
    public bool Enabled { get; set; } = false;

    /// <summary>
    ///   The COM port on which we have the customer display connected.
    /// </summary>
    public string? ComPort { get; set; }

    /// <summary>
    ///   Number of columns supported by the customer display.
    /// </summary>
    public int Columns { get; set; }
}
