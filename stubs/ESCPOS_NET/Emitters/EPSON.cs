// Stands in for the ESCPOS_NET package, which the package registry here does not serve:
// the ESC/POS commands that HardwareLink sends, as the bytes an Epson-compatible device expects.
using System;
using System.Text;

namespace ESCPOS_NET.Emitters;

/// <summary>
///   Builds ESC/POS commands for Epson-compatible printers and customer displays.
/// </summary>
public class EPSON
{
    private const byte Esc = 0x1B;
    private const byte Gs = 0x1D;

    /// <summary>ESC @: clears the buffer and resets the device.</summary>
    public byte[] Initialize() => new byte[] { Esc, (byte)'@' };

    /// <summary>CLR: clears a customer display's screen.</summary>
    public byte[] Clear() => new byte[] { 0x0C };

    /// <summary>The text as ASCII, the character set every display shows after ESC @.</summary>
    public byte[] Print(string text) => Encoding.ASCII.GetBytes(text);

    /// <summary>ESC t n: selects the character code table.</summary>
    public byte[] CodePage(CodePage codePage) => new byte[] { Esc, (byte)'t', (byte)codePage };

    /// <summary>ESC ! n: selects the print mode.</summary>
    public byte[] SetStyles(PrintStyle styles) => new byte[] { Esc, (byte)'!', (byte)styles };

    /// <summary>ESC d n: prints the buffer and feeds n lines.</summary>
    public byte[] FeedLines(int lineCount) => new byte[] { Esc, (byte)'d', (byte)lineCount };

    /// <summary>GS V 0: full cut.</summary>
    public byte[] FullCut() => new byte[] { Gs, (byte)'V', 0 };

    /// <summary>ESC p 0 t1 t2: a pulse on drawer pin 2, the times in units of 2 ms.</summary>
    public byte[] CashDrawerOpenPin2(int pulseOnTimeMs, int pulseOffTimeMs)
        => new byte[] { Esc, (byte)'p', 0, (byte)(pulseOnTimeMs / 2), (byte)(pulseOffTimeMs / 2) };
}

/// <summary>
///   Character code tables, by their ESC t number.
/// </summary>
public enum CodePage
{
    PC858_EURO = 19
}

/// <summary>
///   Print modes, by their ESC ! bit.
/// </summary>
[Flags]
public enum PrintStyle
{
    None = 0,
    Bold = 0x08,
    DoubleHeight = 0x10
}
