/*
 * Finds USB printers on a separate thread. Start reports the start, then a new thread asks the
 * native driver for every device name and passes each one to OnDiscovery as a UsbDiscoveryResult.
 * OnDiscovery keeps only devices whose VID and PID match the supported printer, wraps each in a
 * UsbModule and UsbPrinter, reports it at once and adds it to the run's list. After the loop, that
 * list is sent as the completion result and stop is reported. Stop only reports stop and does not
 * end a running scan.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.LowLevel;
using UsbPrinterCLRLibrary;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Discovery
{
    public class UsbDiscovery : AbstractDiscoveryProducer, IDiscoveryMethod
    {
        public IntPtr HWnd
        {
            get => _hWnd;
            set => _hWnd = value;
        }

        /// <summary>
        /// Window handle given to each UsbModule; it is IntPtr.Zero unless HWnd was set.
        /// </summary>
        private IntPtr _hWnd = IntPtr.Zero;
        private List<LanrotorAbstractPrinter> _printers = new List<LanrotorAbstractPrinter>();

        public UsbDiscovery(IDiscoveryManagerCallback cb) : base(cb)
        {
        }

        public void Start()
        {
            callback.OnDiscoveryStart(this);
            // New threads are foreground by default, so a running scan keeps the process alive
            // until it ends.
            Thread thread = new Thread(DiscoveryProcess);
            thread.Start();
        }

        public void Stop()
        {
            callback.OnDiscoveryStop(this);
        }

        public override void OnDiscovery(IDiscoveryResult result)
        {
            UsbDiscoveryResult usbDiscoveryResult = result as UsbDiscoveryResult;
            // Devices without a VID or PID are skipped and not reported.
            if (usbDiscoveryResult.VID == null || usbDiscoveryResult.PID == null)
            {
                return;
            }
            string deviceDisplayName = usbDiscoveryResult.DeviceDisplayName;
            DevieTypeEnum deviceType = GetDeviceType(usbDiscoveryResult.VID, usbDiscoveryResult.PID);

            if (deviceType != DevieTypeEnum.INVALID)
            {
                string path = usbDiscoveryResult.DevicePath;

                UsbModule module = new UsbModule(new UsbManagedCPlusPlusDriver(), path, this._hWnd);

                UsbPrinter printer = new UsbPrinter(deviceDisplayName, deviceType, path, module);

                module.Printer = printer;

                callback.OnDiscovery(printer);
                this._printers.Add(printer);
            }
        }

        /// <summary>
        /// Runs one at a time, and each run fills a new list that it hands to the completion
        /// callback, so a later run leaves what earlier receivers hold as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void DiscoveryProcess()
        {
            var deviceNameArray = new UsbManagedCPlusPlusDriver().GetAllDeviceName();
            _printers = new List<LanrotorAbstractPrinter>();
            foreach (var deviceName in deviceNameArray)
            {
                OnDiscovery(new UsbDiscoveryResult(deviceName));
            }
            callback.OnDiscoveryCompleted(this._printers,PrinterConnectionTypeEnum.usb);
            callback.OnDiscoveryStop(this);
        }

        /// <summary>
        /// Joins the prefix, "_" and the last four characters of the serial number; for example,
        /// serial "AB123456" gives prefix + "_3456". Returns an empty string for a non-matching
        /// VID/PID or for a serial shorter than 4 characters.
        /// </summary>
        private string GetDeviceName(string vid, string pid, string serialNumber)
        {
            string deviceName = "";
            string deviceNamePrefix = "";
            if (Global.LANROTOR_VID == vid && pid == Global.TMGO_PID)
            {
                deviceNamePrefix = Global.DEVICE_NAME_TMGO;
            }

            if (serialNumber.Length >= 4 && !string.IsNullOrEmpty(deviceNamePrefix))
            {
                deviceName = deviceNamePrefix + "_" + serialNumber.Substring(serialNumber.Length - 4, 4);
            }

            return deviceName;
        }

        /// <summary>
        /// Maps a VID/PID pair to a device type with exact, case-sensitive string compares. Every
        /// pair but the supported one gives INVALID, which OnDiscovery filters out.
        /// </summary>
        private DevieTypeEnum GetDeviceType(string vid, string pid)
        {
            DevieTypeEnum deviceType = DevieTypeEnum.INVALID;
            if (Global.LANROTOR_VID == vid && pid == Global.TMGO_PID)
            {
                deviceType = DevieTypeEnum.TMGO;
            }
            return deviceType;
        }
    }
}
