/*
 * Holds at most one connection each for the primary and secondary receipt printers in static
 * fields. Each is created on first use from the configuration passed in and is reused by every
 * later request. Later configuration changes are ignored until Reset disposes both connections and
 * clears the fields.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using ESCPOS_NET;
using Ixrorio.HardwareLink.Configuration;

namespace Ixrorio.HardwareLink.Factories
{
    public static class PrinterFactory
    {
        private static BasePrinter _printer1;
        private static BasePrinter _printer2;

        public static BasePrinter Create(
            PrinterConfiguration configuration,
            bool isPrinter2)
        {
            if (!isPrinter2)
            {
                return Printer1(configuration);
            }

            // The secondary printer is built from the nested Printer2 section of the primary
            // configuration.
            return Printer2(configuration.Printer2);
        }

        /// <summary>
        /// Called after the settings file is rewritten; each three-second delay gives the disposed
        /// printers' background work time to finish before a new connection can be opened.
        /// </summary>
        public static async Task Reset()
        {
            _printer1?.Dispose();
            _printer2?.Dispose();
            //We need to wait to allow all internal task to finish or timeout before allow conecting print printer again.
            await Task.Delay(TimeSpan.FromSeconds(3));
            _printer1 = null;
            _printer2 = null;
            await Task.Delay(TimeSpan.FromSeconds(3));
        }

        private static BasePrinter Printer1(PrinterConfiguration configuration)
            => _printer1 ??= InnerCreate(configuration);

        private static BasePrinter Printer2(PrinterConfiguration configuration)
            => _printer2 ??= InnerCreate(configuration);

        private static BasePrinter InnerCreate(
            PrinterConfiguration configuration)
        {
            switch (configuration.Type)
            {
                case PrinterType.Usb:
                    // The Usb type talks over a serial COM port, and the port name must be one the
                    // system currently lists; otherwise an IOException names the ports that are
                    // available.
                    var availablePorts = SerialPort.GetPortNames();
                    if (!availablePorts.Contains(configuration.ComPort))
                    {
                        throw new IOException(
                            $"The specified COM port {configuration.ComPort} is not available. Available ports: {string.Join(", ", availablePorts)}");
                    }

                    return new SerialPrinter(
                        configuration.ComPort,
                        115200);

                case PrinterType.Network:
                    return new NetworkPrinter(
                        new NetworkPrinterSettings()
                        {
                            ConnectionString = $"{configuration.IpAddress}:9100"
                        });
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
