// Stand-in for the vendor's USB printer driver wrapper: it lists the simulated printer and one
// device of another VID/PID, and moves bytes to and from the simulated printer.
// Return codes: 1 done, 2 timeout, 0 failed (with a Win32-style error code).
using SimulatedDevice;

namespace UsbPrinterCLRLibrary
{
    public class UsbManagedCPlusPlusDriver
    {
        private const int OK = 1;
        private const int Timeout = 2;
        private const int Failed = 0;
        private const uint ErrorInvalidHandle = 6;
        private const uint ErrorDeviceNotConnected = 1167;

        private string openedPath;

        private static SimulatedPrinter Printer => SimulatedPrinter.Instance;

        /// <summary>
        /// Device paths; the printer's carries its display name after a fourth '#'.
        /// </summary>
        public string[] GetAllDeviceName()
        {
            string other = @"\\?\usb#vid_046d&pid_c52b#6&1a2b3c4d&0&2#{28d78fad-5a12-11d1-ae5b-0000f803a8c2}";
            return Printer.UsbAttached ? new[] { Printer.UsbPath + "#" + Printer.BleName, other } : new[] { other };
        }

        public int OpenDevice(string devicePath)
        {
            if (!Printer.UsbAttached || !string.Equals(devicePath, Printer.UsbPath, System.StringComparison.OrdinalIgnoreCase))
            {
                return Failed;
            }
            openedPath = devicePath;
            Printer.UsbOpened();
            return OK;
        }

        public int CloseDevice()
        {
            openedPath = null;
            return OK;
        }

        /// <summary>
        /// True when the device is open and still attached; otherwise sets the error code.
        /// </summary>
        private bool IsReachable(ref uint errorCode)
        {
            if (openedPath != null && Printer.UsbAttached)
            {
                return true;
            }
            errorCode = openedPath == null ? ErrorInvalidHandle : ErrorDeviceNotConnected;
            return false;
        }

        public int WriteData(byte[] data, uint timeout, out uint errorCode)
        {
            errorCode = 0;
            if (!IsReachable(ref errorCode))
            {
                return Failed;
            }
            Printer.Write(PrinterLink.Usb, data);
            return OK;
        }

        /// <summary>
        /// Fills the given buffer with the printer's next reply, waiting up to the timeout.
        /// </summary>
        public int ReadData(ref byte[] buffer, uint timeout, ref uint errorCode)
        {
            if (!IsReachable(ref errorCode))
            {
                return Failed;
            }
            byte[] reply = Printer.TakeReply(PrinterLink.Usb, (int)timeout);
            if (reply == null)
            {
                return Timeout;
            }
            System.Array.Copy(reply, buffer, System.Math.Min(reply.Length, buffer.Length));
            return OK;
        }
    }
}
