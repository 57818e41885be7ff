/*
 * Printer reached over BLE. The constructor records name, type and address, marks the connection
 * as BLE, and creates the BleStatus that serves notification requests for it.
 */
using XT3000PrinterLibrary.LoggerUtils;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class BlePrinter : LanrotorAbstractPrinter
    {
        public BlePrinter(string deviceName, DevieTypeEnum deviceType, string deviceAddress, LanrotorAbstractConnectionModule connectionModule) : base(connectionModule)
        {
            this.ConnectionType = PrinterConnectionTypeEnum.Ble;
            this.DeviceType = deviceType;
            this.Address = deviceAddress;
            this.Name = deviceName;
            _status = new BleStatus(this);
        }

    }
}
