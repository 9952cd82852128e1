/*
 * Body of POST /customer-display/side-by-side; Line0Left and Line0Right form one row, and
 * Line1Right is shown as a total only when Line0Left is blank.
 */
namespace Ixrorio.HardwareLink.Controllers.CustomerDisplay.Models
{
    public class DisplaySideLineRequest
    {
        public string Line0Left { get; set; }
        public string Line0Right { get; set; }

        public string Line1Left { get; set; }
        public string Line1Right { get; set; }
    }
}
