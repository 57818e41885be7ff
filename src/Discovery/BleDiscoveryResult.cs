/*
 * Discovery result for a BLE device: pairs the wclBluetoothRadio that found it with the device's
 * 64-bit address, both settable after construction.
 */
using wclCommon;
using wclCommunication;
using wclBluetooth;
using System;

namespace XT3000PrinterLibrary.Discovery
{
    public class BleDiscoveryResult : IDiscoveryResult
    {
        public wclBluetoothRadio Radio { get; set; }
        public Int64 Address { get; set; }

        public BleDiscoveryResult(wclBluetoothRadio radio, Int64 address)
        {
            Radio = radio;
            Address = address;
        }
    }
}
