namespace Ixrorio.HardwareLink.Helpers
{
    /// <summary>
    /// Raw ESC/POS byte sequences used alongside the EPSON emitter. This one is appended to the end
    /// of every receipt.
    /// </summary>
    public class EscPosHelper
    {
        //Byte sequence to clear and reset printers data buffer
        //https://reference.epson-biz.com/modules/ref_escpos/index.php?content_id=16
        public static readonly byte[] ClearDataAndResetBuffer = { 0x1b, 0x40 };
    }
}
