/*
 * Status tree for a USB printer that needs no scanner: SetNotify accepts every request by
 * returning true without changing anything, and StopScan does nothing.
 */
using System.Collections.Concurrent;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class UsbStatus : LanrotorAbstractStatus
    {
        public UsbStatus(LanrotorAbstractPrinter printer) : base(printer)
        {
        }

        public override bool SetNotify(string id, bool notify)
        {
            return true;
        }

        public void StopScan()
        {
        }

    }
}
