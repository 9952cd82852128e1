/*
 * Body of POST /printer/receipt; Quantity defaults to one copy, and IsPrinter2 selects the
 * secondary printer.
 */
namespace Ixrorio.HardwareLink.Controllers.Printer.Models
{
    public class PrintReceiptRequest
    {
        public string[] Content { get; set; }

        public int Quantity { get; set; } = 1;

        public bool IsPrinter2 { get; set; }
    }
}
