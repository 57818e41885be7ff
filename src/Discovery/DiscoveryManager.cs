/*
 * Builds the discovery methods for the chosen mode and re-raises their callbacks as its own
 * events. USB mode adds a USB method, BLE mode a BLE method, and ALL both; WIFI adds none, so
 * starting and stopping then do nothing. StartDiscovery and StopDiscovery call the methods in list
 * order. Each method reports back through the IDiscoveryManagerCallback members, which raise the
 * public events with this manager as sender. In ALL mode, completion is raised once per method,
 * each time with its own connection type.
 */
using System;
using System.Collections.Generic;
using XT3000PrinterLibrary.Printers;

namespace XT3000PrinterLibrary.Discovery
{
    public class DiscoveryManager : IDiscoveryManagerCallback
    {
        public enum DiscoverMode
        {
            USB,
            BLE,
            WIFI,
            ALL
        }

        public DiscoverMode DiscoveryMode;
        public event EventHandler<IDiscoveryMethod> OnDiscoveryStart;
        public event EventHandler<IDiscoveryMethod> OnDiscoveryStop;
        public event EventHandler<DiscoveryPrinterEventArgs> OnDiscovered;
        public event EventHandler<DiscoveryCompleteEventArgs> OnDiscoveredCompleted;

        private readonly List<IDiscoveryMethod> _methods = new List<IDiscoveryMethod>();

        public DiscoveryManager(DiscoverMode mode = DiscoverMode.USB)
        {
            DiscoveryMode = mode;

            if (mode == DiscoverMode.USB)
                _methods.Add(new UsbDiscovery(this));
            else if (DiscoverMode.BLE == mode)
                _methods.Add(new BleDiscovery(this));
            else if (DiscoverMode.WIFI == mode)
            {
            }
            else if (DiscoverMode.ALL == mode)
            {
                _methods.Add(new UsbDiscovery(this));
                _methods.Add(new BleDiscovery(this));
            }
        }

        /// <summary>
        /// Follows the same mode rules, but the USB method carries the window handle, which it
        /// passes to each UsbModule it creates.
        /// </summary>
        public DiscoveryManager(IntPtr hWnd,DiscoverMode mode = DiscoverMode.USB)
        {
            UsbDiscovery usbDiscovery = new UsbDiscovery(this);
            usbDiscovery.HWnd = hWnd;
            DiscoveryMode = mode;

            if (mode == DiscoverMode.USB)
                _methods.Add(usbDiscovery);
            else if (DiscoverMode.BLE == mode)
                _methods.Add(new BleDiscovery(this));
            else if (DiscoverMode.WIFI == mode)
            {
            }
            else if (DiscoverMode.ALL == mode)
            {
                _methods.Add(usbDiscovery);
                _methods.Add(new BleDiscovery(this));
            }
        }

        public void StartDiscovery()
        {
            foreach (IDiscoveryMethod item in _methods)
            {
                item.Start();
            }
        }

        public void StopDiscovery()
        {
            foreach (var item in _methods)
            {
                item.Stop();
            }
        }

        /// <summary>
        /// As an explicit interface member, this is reachable only through the callback interface
        /// that the methods hold.
        /// </summary>
        void IDiscoveryManagerCallback.OnDiscovery(LanrotorAbstractPrinter printer)
        {
            OnDiscovered?.Invoke(this, new DiscoveryPrinterEventArgs(printer));
        }

        public void OnDiscoveryCompleted(List<LanrotorAbstractPrinter> printerList, PrinterConnectionTypeEnum printerConnectionTypeEnum)
        {
            OnDiscoveredCompleted?.Invoke(this, new DiscoveryCompleteEventArgs(printerList, printerConnectionTypeEnum));
        }

        void IDiscoveryManagerCallback.OnDiscoveryStart(IDiscoveryMethod method)
        {
            OnDiscoveryStart?.Invoke(this, method);
        }

        void IDiscoveryManagerCallback.OnDiscoveryStop(IDiscoveryMethod method)
        {
            OnDiscoveryStop?.Invoke(this, method);
        }
    }
}
