// Stand-in for the Bluetooth LE library (wclCommon, wclCommunication, wclBluetooth): one radio
// that finds the simulated printer and one other device, a GATT client that reaches the printer
// and a beacon watcher that hears its advertisements. Events come from threads of their own, as a
// radio's do. Calls return 0 for success, another code for an error.
using System;
using System.Threading;
using SimulatedDevice;
using wclCommon;
using wclCommunication;

namespace wclCommon
{
    public static class wclErrors
    {
        public const int WCL_E_SUCCESS = 0;
        public const int WCL_E_BLUETOOTH_DEVICE_NOT_FOUND = 0x00050011;
        public const int WCL_E_BLUETOOTH_DISCOVERING_RUNNING = 0x00050012;
        public const int WCL_E_BLUETOOTH_DISCOVERING_NOT_RUNNING = 0x00050013;
        public const int WCL_E_CONNECTION_ACTIVE = 0x00060001;
        public const int WCL_E_CONNECTION_NOT_ACTIVE = 0x00060002;
        public const int WCL_E_BLUETOOTH_LE_ATTRIBUTE_NOT_FOUND = 0x00051001;
        public const int WCL_E_BLUETOOTH_LE_WATCHER_RUNNING = 0x00051002;
        public const int WCL_E_BLUETOOTH_LE_WATCHER_NOT_RUNNING = 0x00051003;
    }
}

namespace wclCommunication
{
    public delegate void wclClientConnectionConnectEvent(object Sender, int Error);

    public delegate void wclClientConnectionDisconnectEvent(object Sender, int Reason);
}

namespace wclBluetooth
{
    public enum wclBluetoothDiscoverKind
    {
        dkClassic,
        dkBle
    }

    public enum wclBluetoothDeviceType
    {
        dtClassic,
        dtBle,
        dtMixed
    }

    public enum wclGattOperationFlag
    {
        goNone
    }

    public enum wclBluetoothLeAdvertisementType
    {
        atConnectableUndirected
    }

    [Flags]
    public enum wclBluetoothLeAdvertisementFlag
    {
        afNone = 0,
        afGeneralDiscoverableMode = 2
    }

    public struct wclGattUuid
    {
        public bool IsShortUuid;
        public ushort ShortUuid;
        public Guid LongUuid;
    }

    public struct wclGattService
    {
        public wclGattUuid Uuid;
    }

    public struct wclGattCharacteristic
    {
        public wclGattUuid Uuid;
        public ushort Handle;
    }

    public struct wclGattDescriptor
    {
    }

    public delegate void wclBluetoothEvent(object Sender, wclBluetoothRadio Radio);

    public delegate void wclBluetoothDeviceEvent(object Sender, wclBluetoothRadio Radio, long Address);

    public delegate void wclBluetoothResultEvent(object Sender, wclBluetoothRadio Radio, int Error);

    public delegate void wclGattCharacteristicChangedEvent(object Sender, ushort Handle, byte[] Value);

    public delegate void wclBluetoothLeManufacturerRawFrameEvent(object Sender, long Address, long Timestamp, sbyte Rssi, ushort CompanyId, byte[] Data);

    public delegate void wclBluetoothLeAdvertisementFrameInformationEvent(object Sender, long Address, long Timestamp, sbyte Rssi, string Name,
        wclBluetoothLeAdvertisementType PacketType, wclBluetoothLeAdvertisementFlag Flags);

    internal static class Air
    {
        public const long OtherDevice = 0x0000A0C91122;
        public const string OtherName = "HeadsetX";
        public static readonly Guid PrinterService = new Guid("569a1101-b87f-490c-92cb-11ba5ea5167c");
        public static readonly Guid NotifyCharacteristic = new Guid("569a2000-b87f-490c-92cb-11ba5ea5167c");
        public static readonly Guid WriteCharacteristic = new Guid("569a2001-b87f-490c-92cb-11ba5ea5167c");

        public static SimulatedPrinter Printer => SimulatedPrinter.Instance;

        public static void Run(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }
    }

    public class wclBluetoothManager
    {
        private readonly wclBluetoothRadio radio;
        private bool opened;

        public wclBluetoothManager()
        {
            radio = new wclBluetoothRadio(this);
        }

        public event wclBluetoothEvent OnDiscoveringStarted;
        public event wclBluetoothDeviceEvent OnDeviceFound;
        public event wclBluetoothResultEvent OnDiscoveringCompleted;

        public int Count => opened ? 1 : 0;

        /// <summary>
        /// Every index returns the same radio, even while Count is 0, whereas the library's indexer
        /// selects among the radios it has opened.
        /// </summary>
        public wclBluetoothRadio this[int index] => radio;

        public int Open()
        {
            opened = true;
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Close()
        {
            opened = false;
            return wclErrors.WCL_E_SUCCESS;
        }

        internal void RaiseStarted() => OnDiscoveringStarted?.Invoke(this, radio);

        internal void RaiseFound(long address) => OnDeviceFound?.Invoke(this, radio, address);

        internal void RaiseCompleted() => OnDiscoveringCompleted?.Invoke(this, radio, wclErrors.WCL_E_SUCCESS);
    }

    public class wclBluetoothRadio
    {
        private readonly wclBluetoothManager manager;
        private volatile bool discovering;

        internal wclBluetoothRadio(wclBluetoothManager manager)
        {
            this.manager = manager;
        }

        public bool Available => true;

        /// <summary>
        /// Starts a search; started, one found event per device and completed follow.
        /// </summary>
        public int Discover(byte duration, wclBluetoothDiscoverKind kind)
        {
            if (discovering)
            {
                return wclErrors.WCL_E_BLUETOOTH_DISCOVERING_RUNNING;
            }
            discovering = true;
            Air.Run(() =>
            {
                manager.RaiseStarted();
                long[] found = Air.Printer.BleInRange ? new[] { Air.Printer.BleAddress, Air.OtherDevice } : new[] { Air.OtherDevice };
                foreach (long address in found)
                {
                    Thread.Sleep(50);
                    if (!discovering)
                    {
                        break;
                    }
                    manager.RaiseFound(address);
                }
                discovering = false;
                manager.RaiseCompleted();
            });
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Terminate()
        {
            if (!discovering)
            {
                return wclErrors.WCL_E_BLUETOOTH_DISCOVERING_NOT_RUNNING;
            }
            discovering = false;
            return wclErrors.WCL_E_SUCCESS;
        }

        public int GetRemoteName(long address, out string name)
        {
            name = address == Air.Printer.BleAddress ? Air.Printer.BleName : address == Air.OtherDevice ? Air.OtherName : null;
            return name != null ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND;
        }

        public int GetRemoteDeviceType(long address, out wclBluetoothDeviceType deviceType)
        {
            // The type is fixed at dtBle in this stub, even for an unknown address, whereas the
            // library reports each device's own type.
            deviceType = wclBluetoothDeviceType.dtBle;
            return address == Air.Printer.BleAddress || address == Air.OtherDevice ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND;
        }
    }

    /// <summary>
    /// GATT client of the simulated printer: writes to the write characteristic reach the printer,
    /// and its replies come back as changes of the notify characteristic.
    /// </summary>
    public class wclGattClient
    {
        private const ushort NotifyHandle = 0x0012;
        private const ushort WriteHandle = 0x0015;
        private volatile bool connected;
        private volatile bool subscribed;

        public long Address { get; set; }

        public event wclClientConnectionConnectEvent OnConnect;
        public event wclClientConnectionDisconnectEvent OnDisconnect;
        public event wclGattCharacteristicChangedEvent OnCharacteristicChanged;

        /// <summary>
        /// The radio argument is ignored here; reachability depends only on Address and the
        /// simulated printer.
        /// </summary>
        public int Connect(wclBluetoothRadio radio)
        {
            if (connected)
            {
                return wclErrors.WCL_E_CONNECTION_ACTIVE;
            }
            bool reachable = Address == Air.Printer.BleAddress && Air.Printer.BleInRange;
            connected = reachable;
            Air.Printer.BleConnected = reachable;
            Air.Run(() =>
            {
                OnConnect?.Invoke(this, reachable ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_BLUETOOTH_DEVICE_NOT_FOUND);
                while (connected)
                {
                    byte[] reply = Air.Printer.TakeReply(PrinterLink.Ble, 50);
                    if (reply != null && subscribed)
                    {
                        OnCharacteristicChanged?.Invoke(this, NotifyHandle, reply);
                    }
                }
            });
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Disconnect()
        {
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            connected = false;
            subscribed = false;
            Air.Printer.BleConnected = false;
            Air.Run(() => OnDisconnect?.Invoke(this, wclErrors.WCL_E_SUCCESS));
            return wclErrors.WCL_E_SUCCESS;
        }

        public int ReadServices(wclGattOperationFlag flag, out wclGattService[] services)
        {
            services = null;
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            services = new[]
            {
                new wclGattService { Uuid = new wclGattUuid { IsShortUuid = true, ShortUuid = 0x1800 } },
                new wclGattService { Uuid = new wclGattUuid { LongUuid = Air.PrinterService } }
            };
            return wclErrors.WCL_E_SUCCESS;
        }

        public int ReadCharacteristics(wclGattService service, wclGattOperationFlag flag, out wclGattCharacteristic[] characteristics)
        {
            characteristics = null;
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            if (service.Uuid.IsShortUuid || service.Uuid.LongUuid != Air.PrinterService)
            {
                characteristics = new wclGattCharacteristic[0];
                return wclErrors.WCL_E_SUCCESS;
            }
            characteristics = new[]
            {
                new wclGattCharacteristic { Uuid = new wclGattUuid { LongUuid = Air.NotifyCharacteristic }, Handle = NotifyHandle },
                new wclGattCharacteristic { Uuid = new wclGattUuid { LongUuid = Air.WriteCharacteristic }, Handle = WriteHandle }
            };
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Subscribe(wclGattCharacteristic characteristic)
        {
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            return characteristic.Handle == NotifyHandle ? wclErrors.WCL_E_SUCCESS : wclErrors.WCL_E_BLUETOOTH_LE_ATTRIBUTE_NOT_FOUND;
        }

        public int WriteClientConfiguration(wclGattCharacteristic characteristic, bool subscribe, wclGattOperationFlag flag)
        {
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            if (characteristic.Handle != NotifyHandle)
            {
                return wclErrors.WCL_E_BLUETOOTH_LE_ATTRIBUTE_NOT_FOUND;
            }
            subscribed = subscribe;
            return wclErrors.WCL_E_SUCCESS;
        }

        public int WriteCharacteristicValue(wclGattCharacteristic characteristic, byte[] value)
        {
            if (!connected)
            {
                return wclErrors.WCL_E_CONNECTION_NOT_ACTIVE;
            }
            if (characteristic.Handle != WriteHandle)
            {
                return wclErrors.WCL_E_BLUETOOTH_LE_ATTRIBUTE_NOT_FOUND;
            }
            Air.Printer.Write(PrinterLink.Ble, value);
            return wclErrors.WCL_E_SUCCESS;
        }
    }

    /// <summary>
    /// While started, hears the printer's name and manufacturer frame about once a second.
    /// </summary>
    public class wclBluetoothLeBeaconWatcher
    {
        private volatile bool running;

        public event EventHandler OnStarted;
        public event EventHandler OnStopped;
        public event wclBluetoothLeManufacturerRawFrameEvent OnManufacturerRawFrame;
        public event wclBluetoothLeAdvertisementFrameInformationEvent OnAdvertisementFrameInformation;

        public int Start(wclBluetoothRadio radio)
        {
            if (running)
            {
                return wclErrors.WCL_E_BLUETOOTH_LE_WATCHER_RUNNING;
            }
            running = true;
            Air.Run(() =>
            {
                OnStarted?.Invoke(this, EventArgs.Empty);
                while (running)
                {
                    SimulatedPrinter printer = Air.Printer;
                    if (printer.BleInRange)
                    {
                        long now = DateTime.UtcNow.Ticks;
                        // Signal strength is fixed at -60 in this stub, where the library passes
                        // the measured RSSI of each frame.
                        OnAdvertisementFrameInformation?.Invoke(this, printer.BleAddress, now, -60, printer.BleName,
                            wclBluetoothLeAdvertisementType.atConnectableUndirected, wclBluetoothLeAdvertisementFlag.afGeneralDiscoverableMode);
                        byte[] frame = printer.AdvertisementFrame();
                        byte[] data = new byte[frame.Length - 2];
                        Array.Copy(frame, 2, data, 0, data.Length);
                        OnManufacturerRawFrame?.Invoke(this, printer.BleAddress, now, -60, (ushort)(frame[0] | frame[1] << 8), data);
                    }
                    for (int i = 0; i < 20 && running; i++)
                    {
                        Thread.Sleep(50);
                    }
                }
                OnStopped?.Invoke(this, EventArgs.Empty);
            });
            return wclErrors.WCL_E_SUCCESS;
        }

        public int Stop()
        {
            if (!running)
            {
                return wclErrors.WCL_E_BLUETOOTH_LE_WATCHER_NOT_RUNNING;
            }
            running = false;
            return wclErrors.WCL_E_SUCCESS;
        }
    }
}
