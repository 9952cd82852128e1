/*
 * Body of POST /customer-display/idle-text; Text is shown on the display as sent.
 */
namespace Ixrorio.HardwareLink.Controllers.CustomerDisplay.Models
{
    public class DisplayIdleTextRequest
    {
        public string Text { get; set; }
    }
}
