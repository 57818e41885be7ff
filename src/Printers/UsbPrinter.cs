/*
 * Builds the printer object for a USB connection: the base receives the UsbModule, the constructor
 * fills in connection type, device type, address and name, and _status gets a UsbStatus bound to
 * this printer.
 */
using XT3000PrinterLibrary.Printers.LowLevel;

namespace XT3000PrinterLibrary.Printers
{
    internal class UsbPrinter : LanrotorAbstractPrinter
    {
        public UsbPrinter(string deviceName, DevieTypeEnum deviceType, string deviceAddress, UsbModule module) : base(module)
        {
            ConnectionType = PrinterConnectionTypeEnum.usb;
            DeviceType = deviceType;
            Address = deviceAddress;
            Name = deviceName;
            
            _status = new UsbStatus(this);
        }
    }
}
