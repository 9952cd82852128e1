/*
 * Puts an empty regular file at /dev/usb/lp7 around each test, as xUnit builds a new instance per
 * test. It checks that the USB list shows the file, and that a USB cash drawer writes only to the
 * device whose id matches its DeviceId.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Ixrorio.HardwareLink.Tests
{
    /// <summary>
    ///   A regular file at /dev/usb/lp7 stands in for a USB device; the tests remove what they made.
    /// </summary>
    public sealed class UsbDeviceTests : IDisposable
    {
        private const string Device = "/dev/usb/lp7";
        /// <summary>
        /// Field initializers run before the constructor body, so this records whether /dev/usb
        /// existed before the constructor creates it. Only in that case does Dispose remove the
        /// folder.
        /// </summary>
        private readonly bool _madeFolder = !Directory.Exists("/dev/usb");

        public UsbDeviceTests()
        {
            Directory.CreateDirectory("/dev/usb");
            File.WriteAllBytes(Device, []);
        }

        public void Dispose()
        {
            File.Delete(Device);
            if (_madeFolder)
            {
                Directory.Delete("/dev/usb");
            }
        }

        [Fact]
        public async Task UsbListShowsTheConnectedDevice()
        {
            using var host = new HardwareLinkHost();

            var devices = await host.CreateClient().GetFromJsonAsync<JsonElement[]>("/config/usb");

            Assert.Contains(devices!, device => device.GetProperty("deviceId").GetString() == Device);
        }

        [Fact]
        public async Task UsbDrawerWritesToTheMatchingDeviceOnly()
        {
            using (var host = new HardwareLinkHost("""{ "CashDrawer": { "Enabled": true, "Type": "Usb", "DeviceId": "/dev/usb/lp8" } }"""))
            {
                // A DeviceId with no device behind it still answers 200, and must leave lp7
                // untouched.
                var response = await host.CreateClient().PostAsync("/drawer/open", null);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Empty(File.ReadAllBytes(Device));
            }

            using (var host = new HardwareLinkHost($$"""{ "CashDrawer": { "Enabled": true, "Type": "Usb", "DeviceId": "{{Device}}" } }"""))
            {
                var response = await host.CreateClient().PostAsync("/drawer/open", null);

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // Unlike the drawer on the printer, there is no trailing ESC @: just the reset and
                // the 120 ms pulse.
                Assert.Equal([0x1B, 0x40, 0x1B, 0x70, 0x00, 0x3C, 0x78], File.ReadAllBytes(Device));
            }
        }
    }
}
