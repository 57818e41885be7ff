/*
 * Wraps one Bluetooth manager, one beacon watcher and one GATT client behind a shared instance.
 * Together they handle BLE printer discovery, connection, request-reply traffic and advertisement
 * monitoring. During discovery, OnDeviceFound wraps each BLE device as a BlePrinter, and
 * OnDiscoveringCompleted then reads names and keeps only the printers whose name has a supported
 * prefix. StartConnect begins the link, and the connect event reads services, then
 * characteristics, then subscribes, reporting success only after all three. Each send resets one
 * AutoResetEvent, writes to the write characteristic and waits; the notification handler stores
 * the reply in the shared response field and sets the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using wclBluetooth;
using wclCommunication;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.BleAd;
using XT3000PrinterLibrary.Printers.LowLevel;
using XT3000PrinterLibrary.Status;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Discovery
{
    /// <summary>
    /// Holds the state of one connection at a time. bleModule, the chosen service and
    /// characteristics, and the last response are fields that each connect or send replaces.
    /// </summary>
    public class BleManager
    {
        /// <summary>
        /// Shared instance returned by InitBleManager. It is volatile so that another thread
        /// reading it sees the assignment made after OnCreate finished.
        /// </summary>
        private static volatile BleManager Instance = null;

        /// <summary>
        /// Discovery run whose callback receives the start, found and completed reports.
        /// StartDiscovery sets it, and the radio event handlers read it.
        /// </summary>
        private BleDiscovery bleDiscovery;

        /// <summary>
        /// Module of the printer being connected to or talked to. StartConnect sets it, and every
        /// client event handler and send method uses it for timeouts, chunking and callbacks.
        /// </summary>
        private BleModule bleModule;

        /// <summary>
        /// Every BLE device found in the current discovery. It is cleared when discovering starts
        /// and filtered by name when discovering completes.
        /// </summary>
        private List<LanrotorAbstractPrinter> printerList;

        /// <summary>
        /// Target of advertisement monitoring. Its Name picks which advertiser's address is
        /// learned, and its Address picks whose manufacturer frames are decoded into status.
        /// </summary>
        public BleScanner LEScanner { get; set; }

        wclBluetoothManager Manager;
        wclBluetoothLeBeaconWatcher wclBluetoothLeBeaconWatcher;

        wclGattClient Client;
        /// <summary>
        /// Last notification received, written by Client_OnCharacteristicChanged and read by the
        /// send methods after the wait handle fires. Each waiting send clears it first, so a
        /// timeout with no reply returns null.
        /// </summary>
        LanroTorResponse response;
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne and then clears itself, so one notification
        /// ends one wait.
        /// </summary>
        EventWaitHandle eventWaitHandle = new AutoResetEvent(initialState: false);

        /// <summary>
        /// Raw GATT lists read from the client; Cleanup sets them back to null.
        /// </summary>
        wclGattCharacteristic[] FCharacteristics;
        wclGattDescriptor[] FDescriptors;
        wclGattService[] FServices;
        wclGattService service;
        /// <summary>
        /// Characteristic that SetValue writes every command buffer to.
        /// </summary>
        wclGattCharacteristic writeCharacteristic;
        /// <summary>
        /// Characteristic that Subscribe enables notifications on; its notifications carry the
        /// printer's replies.
        /// </summary>
        wclGattCharacteristic notifyCharacteristic;
        
        #region Init
        /// <summary>
        /// The instance is assigned only after OnCreate has opened the manager, so other callers
        /// never see a half-built one. The null check is not locked, so two first calls racing can
        /// each build a manager. A disposed instance is opened again in place, so whoever holds it
        /// can go on using it.
        /// </summary>
        public static BleManager InitBleManager()
        {
            if (Instance == null)
            {
                BleManager m = new BleManager();
                m.OnCreate();
                Instance = m;
            }
            else if (Instance.Manager == null)
            {
                Instance.OnCreate();
            }

            return Instance;
        }

        #endregion Init

        #region Interaction with printer

        /// <summary>
        /// Splits the command into chunks sized by bleModule and writes them one by one, with
        /// Global.BLE_DATA_SEND_INTERVAL ms between writes. It then waits once for a single reply.
        /// The event is reset only before the first chunk, so a notification that arrives mid-send
        /// stays signalled and ends the final wait at once. Returns the reply, or null on timeout.
        /// </summary>
        public LanroTorResponse SendParameterCommand(AbstractCommand command)
        {
            response = null;
            // The cast throws InvalidCastException when the command is not a ParameterizedCommand.
            byte[][] list = ((ParameterizedCommand)command).SplitToChunks(bleModule);
            eventWaitHandle.Reset();
            for (int i = 0; i < list.Length; i++)
            {
                // Only the SG command checks the module's cancellation token between chunks.
                if (CommandConstant.COMMAND_SG == command.Name)
                {
                    if (bleModule.Token.IsCancellationRequested)
                    {
                        eventWaitHandle.Set();
                        response = null;
                        Logger.Info("Canceled in SG sending progress!");
                        // Throws OperationCanceledException here, so the remaining chunks are not
                        // sent and no reply is awaited.
                        bleModule.Token.ThrowIfCancellationRequested();
                    }
                }
                Logger.Info("[" + command.Name + "] LanrotorAndroidBleModule.SendData: " + i);
                SetValue(list[i]);
                // Blocks the calling thread to pace the writes. With n chunks, the send phase
                // takes at least n times the interval.
                Task.Delay(Global.BLE_DATA_SEND_INTERVAL).Wait();
            }

            long startTime = DataTransferHelper.GetTimeStampMills();
            // The timeout is fetched after all chunks are written, so it covers only the wait for
            // the reply and not the send time.
            int timeout = bleModule.GetTimeoutValue(command);
            Logger.Info("[" + command.Name + "] sent. Timeout setting is:" + timeout);
            // WaitOne returns false when timeout ms pass with no notification.
            bool isTimeout = !eventWaitHandle.WaitOne(timeout);
            long endTime = DataTransferHelper.GetTimeStampMills();
            Logger.Info("[" + command.Name + "] Wait for " + (endTime - startTime) + "ms");
            if (isTimeout)
            {
                Logger.Info("[" + command.Name + "] timeout " + timeout + "!");
            }
            return response;
        }

        /// <summary>
        /// Writes one buffer to the write characteristic. A non-zero result is only logged, so the
        /// caller still goes on to wait for a reply.
        /// </summary>
        private void SetValue(byte[] val)
        {
            int Error = Client.WriteCharacteristicValue(writeCharacteristic, val);
            if (Error == 0)
            {
                Logger.Info("WriteCharacteristicValue OK, bytes count:" + val?.Length);
            }
            else
            {
                Logger.Error("WriteCharacteristicValue Error: 0x" + Error.ToString("X8"));
            }
        }

        /// <summary>
        /// Writes the whole command in one write and waits for one notification. The C command
        /// returns at once with a response built from null, without waiting.
        /// </summary>
        public LanroTorResponse SendCommand(AbstractCommand command)
        {
            response = null;
            eventWaitHandle.Reset();
            SetValue(command.Data);
            if (command.Name == CommandConstant.COMMAND_C)
            {
                Logger.Info("[C] Clean Cache command not wait for response");
                return new LanroTorResponse(null);
            }
            int timeout = bleModule.GetTimeoutValue(command);
            Logger.Info("[" + command.Name + "] sent. Timeout setting is:" + timeout);
            if (!eventWaitHandle.WaitOne(timeout))
            {
                Logger.Info("[" + command.Name + "] timeout " + timeout + "!");
            }
            return response;
        }

        /// <summary>
        /// Writes the command, then waits until the S package that follows the acknowledgement
        /// arrives. Returns null on timeout.
        /// </summary>
        public LanroTorResponse SendUpgradeFirmwareCommand(AbstractCommand command)
        {
            response = null;
            eventWaitHandle.Reset();
            SetValue(command.Data);
            int timeout = bleModule.GetTimeoutValue(command);
            // The deadline is fixed once, so each pass waits only for the time left. For example,
            // with a timeout of 5000 and a non-S reply after 1200 ms, the next wait is 3800 ms.
            // Math.Max turns a passed deadline into WaitOne(0), which only polls.
            long endTime = DataTransferHelper.GetTimeStampMills() + timeout;
            while (eventWaitHandle.WaitOne((int)Math.Max(0, endTime - DataTransferHelper.GetTimeStampMills())))
            {
                LanroTorResponse current = response;
                // Replies of 7 bytes or fewer, or with another byte at index 7, loop back to wait
                // again.
                if (current?.ResponseByte != null && current.ResponseByte.Length > 7 && current.ResponseByte[7] == 'S')
                {
                    return current;
                }
            }
            Logger.Info("[" + command.Name + "] timeout " + timeout + "!");
            return null;
        }

        /// <summary>
        /// Writes the command and gives the printer Global.BLE_DATA_SEND_INTERVAL ms; no reply is
        /// read.
        /// </summary>
        public LanroTorResponse SendNoReadCommand(AbstractCommand command)
        {
            SetValue(command.Data);
            Task.Delay(Global.BLE_DATA_SEND_INTERVAL).Wait();
            return null;
        }
        #endregion

        /// <summary>
        /// Does nothing until InitBleManager has created the instance.
        /// </summary>
        public static void DisposeBleManager()
        {
            if (Instance != null)
            {
                Instance.Dispose();
            }
        }

        #region Connect method
        /// <summary>
        /// A non-zero result from the client is only logged.
        /// </summary>
        public void DisConnect()
        {
            int Error = Client.Disconnect();
            if (Error != 0)
            {
                Logger.Error("Disconnect Error: 0x" + Error.ToString("X8"));
            }
        }

        /// <summary>
        /// Creates a new manager, watcher and client and attaches every handler to them before
        /// opening the manager. InitBleManager calls it both for a new instance and to reopen a
        /// disposed one. A reopen replaces the old objects rather than reusing them.
        /// </summary>
        private void OnCreate()
        {
            Manager = new wclBluetoothManager();
            wclBluetoothLeBeaconWatcher = new wclBluetoothLeBeaconWatcher();
            Client = new wclGattClient();
            printerList = new List<LanrotorAbstractPrinter>();
            Manager.OnDeviceFound += Manager_OnDeviceFound;
            Manager.OnDiscoveringCompleted += Manager_OnDiscoveringCompleted;
            Manager.OnDiscoveringStarted += Manager_OnDiscoveringStarted;
            Client.OnCharacteristicChanged += Client_OnCharacteristicChanged;
            Client.OnConnect += Client_OnConnect;
            Client.OnDisconnect += Client_OnDisconnect;
            wclBluetoothLeBeaconWatcher.OnManufacturerRawFrame += wclBluetoothLeBeaconWatcher_OnManufacturerRawFrame;
            wclBluetoothLeBeaconWatcher.OnAdvertisementFrameInformation += wclBluetoothLeBeaconWatcher_OnAdvertisementFrameInformation;
            wclBluetoothLeBeaconWatcher.OnStarted += new System.EventHandler(wclBluetoothLeBeaconWatcher_OnStarted);
            wclBluetoothLeBeaconWatcher.OnStopped += new System.EventHandler(wclBluetoothLeBeaconWatcher_OnStopped);
            Manager.Open();
            Cleanup();
        }

        /// <summary>
        /// Stores the module before connecting, because every client event handler reads
        /// this.bleModule. The result normally arrives in Client_OnConnect. A non-zero result from
        /// Connect reports ConnectFailed here with a null sender. A null module only logs a warning
        /// and leaves any earlier module in place.
        /// </summary>
        public void StartConnect(BleModule bleModule)
        {
            if (bleModule == null)
            {
                Logger.Warn("Connect Failed, no discovery result");
            }
            else
            {
                this.bleModule = bleModule;
                Client.Address = bleModule.DiscoveryResult.Address;
                int Error = Client.Connect(bleModule.DiscoveryResult.Radio);
                if (Error != 0)
                {
                    Logger.Error("Connect Error: 0x" + Error.ToString("X8"));
                    if (bleModule.ConnectFailed != null)
                    {
                        bleModule.ConnectFailed(null, bleModule.Printer);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Stops discovery on the radio. OnDiscoveryStop is reported only when Terminate succeeds,
        /// and nothing happens when no radio is found.
        /// </summary>
        public void StopDiscovery(BleDiscovery bleDiscovery)
        {
            wclBluetoothRadio Radio = GetRadio();
            if (Radio != null)
            {
                int Error = Radio.Terminate();
                if (Error == 0)
                {
                    Logger.Info("Terminating discovering OK");
                    bleDiscovery.callback.OnDiscoveryStop(bleDiscovery);
                    return;
                }
                Logger.Error("Error terminating discovering: 0x" + Error.ToString("X8"));
            }
        }

        public void StartDiscovery(BleDiscovery bleDiscovery)
        {
            // Without a usable radio, nothing is started, stored or reported.
            wclBluetoothRadio br = GetRadio();
            if (br != null)
            {
                // Stored before Discover, because OnDeviceFound and OnDiscoveringCompleted report
                // through this run's callback.
                this.bleDiscovery = bleDiscovery;
                // The discovery duration is passed to the radio. Results arrive through
                // OnDeviceFound and OnDiscoveringCompleted.
                int Error = br.Discover(Global.BLE_DISCOVERY_TIMEOUT, wclBluetoothDiscoverKind.dkBle);
                if (Error != 0)
                {
                    Logger.Error("Error starting discovering: 0x" + Error.ToString("X8"));
                }
                else
                {
                    bleDiscovery.callback.OnDiscoveryStart(bleDiscovery);
                    Logger.Info("Starting discovering OK");
                }
            }
        }


        /// <summary>
        /// Marks the module disconnected, then notifies the public callback, the module's event and
        /// the inner callback, in that order. Finally it clears the cached GATT lists, so the next
        /// connect reads them again.
        /// </summary>
        private void Client_OnDisconnect(object Sender, int Reason)
        {
            bleModule.ConnectedSate = false;
            bleModule.DisconnectedCallback?.Invoke(null, bleModule.Printer);
            bleModule.OnDisConnected(new LanrotorConnectedEventArgs());
            bleModule.InnerDisconnectedCallback?.Invoke(null, null);
            Logger.Info("Disconnect from " + ((wclGattClient)Sender).Address + "Reason", "0x" + Reason.ToString("X8"));
            Cleanup();
        }

        private void Client_OnConnect(object Sender, int Error)
        {
            if (Error == 0)
            {
                Logger.Info("Connected to " + ((wclGattClient)Sender).Address + " Successfully.");
                // Blocks the client's connect event for half a second before the GATT reads begin.
                Task.Delay(500).Wait();
                bleModule.ConnectedSate = true;
                // Runs the service, characteristic and subscribe sequence synchronously on this
                // event.
                GetServices();
            }
            else
            {
                Logger.Info("Connected to " + ((wclGattClient)Sender).Address + " Error", "0x" + Error.ToString("X8"));
                bleModule.ConnectFailed?.Invoke(null, bleModule.Printer);
            }
        }

        /// <summary>
        /// Turns every non-empty notification into the shared response and sets the wait handle,
        /// whatever its Handle. Null or empty values are dropped without signalling, so a waiter
        /// keeps waiting. The Name is the characters at indexes 1 and 2, so bytes spelling "[SG..."
        /// give "SG". A reply shorter than 3 bytes gets an empty Name.
        /// </summary>
        private void Client_OnCharacteristicChanged(object Sender, ushort Handle, byte[] Value)
        {
            Logger.Info(((wclGattClient)Sender).Address + " ValueChanged,Handle", Handle.ToString("X4"));
            if (Value == null)
            {
                Logger.Warn("Value is Null");
                return;
            }
            if (Value.Length == 0)
            {
                Logger.Warn("Value Length is 0");
                return;
            }

            // ASCII decoding gives one char per byte, and bytes above 127 become '?'.
            string returnCode = Encoding.ASCII.GetString(Value);
            string commandCode = "";
            if (Value.Length >= 3)
            {
                commandCode = returnCode.Substring(1, 2);
            }
            Logger.Info(
                $"[{commandCode}] return. Length:{Value.Length}, Character:{returnCode}, Number:{DataTransferHelper.GetStringofBytes(Value)}");
            response = new LanroTorResponse(Value);
            response.Name = commandCode;
            eventWaitHandle.Set();
        }

        #region Start and Stop Discovery
        /// <summary>
        /// Empties the found list so that each run reports only its own devices.
        /// </summary>
        private void Manager_OnDiscoveringStarted(object Sender, wclBluetoothRadio Radio)
        {
            Logger.Info("Ble Discovering started");
            printerList?.Clear();
        }

        /// <summary>
        /// Reads each found device's name from the radio and sets it on the printer. A printer is
        /// kept when that name starts with any entry of Global.PRINTER_TYPES_SUPPORTED, and a
        /// device whose name read fails is skipped. The completion callback always receives a list,
        /// which is empty when nothing was found.
        /// </summary>
        private void Manager_OnDiscoveringCompleted(object Sender, wclBluetoothRadio Radio, int Error)
        {
            if (printerList.Count == 0)
            {
                Logger.Error("No BLE devices were found.");
                bleDiscovery.callback.OnDiscoveryCompleted(new List<LanrotorAbstractPrinter>(), PrinterConnectionTypeEnum.Ble);
            }
            else
            {
                List<LanrotorAbstractPrinter> list = new List<LanrotorAbstractPrinter>();
                for (int i = 0; i < printerList.Count; i++)
                {
                    LanrotorAbstractPrinter printer = printerList[i];
                    // Parses back the 12-digit hex string written in OnDeviceFound; for example,
                    // "00000000ABCD" becomes 0xABCD.
                    long address = Convert.ToInt64(printer.Address, 16);
                    int Error2 = Radio.GetRemoteName(address, out string DeviceName);
                    if (Error2 != 0)
                    {
                        Logger.Error("Get device name Error: 0x" + Error2.ToString("X8"));
                        continue;
                    }

                    Logger.Info("Get device name OK: DevName is " + DeviceName);
                    printer.Name = DeviceName;
                    for (int j = 0; j < Global.PRINTER_TYPES_SUPPORTED.Length; j++)
                    {
                        // StartsWith with a single string argument compares culture-sensitively
                        // and case-sensitively.
                        if (DeviceName.StartsWith(Global.PRINTER_TYPES_SUPPORTED[j]))
                        {
                            list.Add(printer);
                            break;
                        }
                    }
                }
                bleDiscovery.callback.OnDiscoveryCompleted(list, PrinterConnectionTypeEnum.Ble);
            }
            Logger.Info("Discovering completed");
        }

        /// <summary>
        /// Wraps only devices that the radio types as dtBle; any other type, and any failed type
        /// read, is ignored. Each one gets its own BleModule bound to this manager and a BlePrinter
        /// with an empty name, which is filled in on completion. It is reported at once and kept
        /// for the completion filter.
        /// </summary>
        private void Manager_OnDeviceFound(object Sender, wclBluetoothRadio Radio, long Address)
        {
            wclBluetoothDeviceType DevType = wclBluetoothDeviceType.dtMixed;
            int Error = Radio.GetRemoteDeviceType(Address, out DevType);
            if (Error != 0)
            {
                Logger.Error("DeviceFound Error: 0x" + Error.ToString("X8"));
                return;
            }
            switch (DevType)
            {
                case wclBluetoothDeviceType.dtBle:
                    {
                        Logger.Info("BLE Device found:" + Address);
                        BleDiscoveryResult discoveryResult = new BleDiscoveryResult(Radio, Address);
                        BleModule bleModule = new BleModule(discoveryResult, this);
                        // X12 pads the address to 12 uppercase hex digits; for example, 0xABCD
                        // gives "00000000ABCD".
                        BlePrinter blePrinter = new BlePrinter("", DevieTypeEnum.TMGO, Address.ToString("X12"), bleModule);
                        bleModule.Printer = blePrinter;

                        bleDiscovery.callback.OnDiscovery(blePrinter);
                        printerList.Add(blePrinter);
                        break;
                    }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Sets Client and Manager to null; Instance itself stays set, and InitBleManager or
        /// StartMonitor opens it again.
        /// </summary>
        public void Dispose()
        {
            // The result of the disconnect is ignored here.
            Client.Disconnect();
            Client = null;
            // StopMonitor runs while Manager is still set; once Manager is null, it would only log
            // an error.
            StopMonitor();
            wclBluetoothLeBeaconWatcher.Stop();
            Manager.Close();
            Manager = null;
            Cleanup();
            printerList.Clear();
        }

        #endregion


        /// <summary>
        /// With exactly one radio, that radio is returned even if it is not Available. With
        /// several, the first Available one is returned. Returns null when there are none or none
        /// is available.
        /// </summary>
        private wclBluetoothRadio GetRadio()
        {
            if (Manager.Count == 1)
            {
                return Manager[0];
            }

            for (int i = 0; i < Manager.Count; i++)
            {
                if (Manager[i].Available)
                {
                    return Manager[i];
                }
            }

            return null;
        }

        /// <summary>
        /// On the first failure, ReportConnectFailed reports the failure and disconnects. Only
        /// success reaches ConnectedCallback, from Subscribe.
        /// </summary>
        private void GetServices()
        {
            FServices = null;
            // ReadServices fills FServices through the out parameter, using the flag from OpFlag.
            int Error = Client.ReadServices(OpFlag(), out FServices);
            if (Error != 0)
            {
                Logger.Error("Get Services Error: 0x" + Error.ToString("X8"));
                ReportConnectFailed();
                return;
            }

            if (FServices == null)
            {
                ReportConnectFailed();
                return;
            }

            foreach (wclGattService service in FServices)
            {
                string UUID;
                if (service.Uuid.IsShortUuid)
                {
                    ushort shortUuid = service.Uuid.ShortUuid;
                    // A short UUID becomes four uppercase hex digits; for example, 0x180A gives
                    // "180A".
                    UUID = shortUuid.ToString("X4");
                }
                else
                {
                    Guid longUuid = service.Uuid.LongUuid;
                    // Guid.ToString gives lowercase digits with hyphens, matching the constant
                    // below.
                    UUID = longUuid.ToString();
                }
                Logger.Info("Found Service:" + UUID);
                // Ordinal compare. Only the first matching service is used, and the services after
                // it are not examined.
                if (UUID.Equals(BluetoothModuleConstant.PoVX_SERVICE_UUID))
                {
                    Logger.Info("Found Lanraria Service");
                    this.service = service;
                    // GetCharacteristics reads from this.service, which is set just above.
                    Task.Delay(500).Wait();
                    // A failed read has already reported the failure and disconnected.
                    if (!GetCharacteristics())
                    {
                        return;
                    }
                    Task.Delay(500).Wait();
                    Subscribe();
                    return;
                }
            }

            // Reached only when no service matched the constant.
            Logger.Info("Not Found Lanraria Valid Service");
            ReportConnectFailed();
        }

        /// <summary>
        /// Single place that picks the operation flag for every GATT read and for the client
        /// configuration write.
        /// </summary>
        private wclGattOperationFlag OpFlag()
        {
            return wclGattOperationFlag.goNone;
        }

        /// <summary>
        /// Scans all characteristics of the chosen service for the notify and write UUIDs. found
        /// becomes true when at least one of the two matches.
        /// </summary>
        private bool GetCharacteristics()
        {
            FCharacteristics = null;
            int Error = Client.ReadCharacteristics(service, OpFlag(), out FCharacteristics);
            if (Error != 0)
            {
                Logger.Error("Get Characteristics Error: 0x" + Error.ToString("X8"));
                ReportConnectFailed();
                return false;
            }

            if (FCharacteristics == null)
            {
                ReportConnectFailed();
                return false;
            }

            bool found = false;
            foreach (wclGattCharacteristic characteristic in FCharacteristics)
            {
                string UUID;
                if (characteristic.Uuid.IsShortUuid)
                {
                    ushort shortUuid = characteristic.Uuid.ShortUuid;
                    UUID = shortUuid.ToString("X4");
                }
                else
                {
                    Guid longUuid = characteristic.Uuid.LongUuid;
                    UUID = longUuid.ToString();
                }

                Logger.Info("Found Character:" + UUID);
                if (UUID.Equals(BluetoothModuleConstant.PoVX_CHARACTERISTIC_NOTIFY_UUID))
                {
                    Logger.Info("Found Notify Character");
                    notifyCharacteristic = characteristic;
                    found = true;
                }
                else if (UUID.Equals(BluetoothModuleConstant.PoVX_CHARACTERISTIC_WRITE_UUID))
                {
                    Logger.Info("Found Write Character");
                    writeCharacteristic = characteristic;
                    found = true;
                }
            }

            if (!found)
            {
                Logger.Info("Not Found Lanraria Valid Character");
                ReportConnectFailed();
            }
            return found;
        }

        /// <summary>
        /// Calls ConnectFailed with a null sender and then DisConnect. Every failure in the GATT
        /// setup chain goes through here.
        /// </summary>
        private void ReportConnectFailed()
        {
            bleModule.ConnectFailed?.Invoke(null, bleModule.Printer);
            DisConnect();
        }

        /// <summary>
        /// Drops only the cached lists; the chosen service and characteristics stay set.
        /// </summary>
        private void Cleanup()
        {
            FCharacteristics = null;
            FDescriptors = null;
            FServices = null;
        }

        /// <summary>
        /// Subscribes on the client, then writes the client configuration to enable notifications.
        /// Both must succeed before ConnectedCallback and OnConnected are raised. MTU is set after
        /// those calls, so code running inside them still sees the earlier MTU.
        /// </summary>
        private void Subscribe()
        {
            int Error = Client.Subscribe(notifyCharacteristic);
            if (Error != 0)
            {
                Logger.Error("Subscribe Error: 0x" + Error.ToString("X8"));
                ReportConnectFailed();
                return;
            }

            Error = Client.WriteClientConfiguration(notifyCharacteristic, true, OpFlag());
            if (Error != 0)
            {
                Logger.Error("WriteClientConfiguration Error: 0x" + Error.ToString("X8"));
                ReportConnectFailed();
                return;
            }

            bleModule.ConnectedCallback?.Invoke(null, bleModule.Printer);
            bleModule.OnConnected(new LanrotorConnectedEventArgs());
            bleModule.MTU = BluetoothModuleConstant.MTU_BLE_WINDOWS;
        }

        /// <summary>
        /// Starts the beacon watcher on the radio from GetRadio, and logs and returns when there is
        /// no radio. Results come back through the watcher's started, frame and stopped handlers.
        /// </summary>
        public void StartMonitor()
        {
            if (Manager == null)
            {
                InitBleManager();
            }

            wclBluetoothRadio radio = GetRadio();
            if (radio == null)
            {
                Logger.Error("No one Bluetooth Radio found");
                return;
            }

            int Error = wclBluetoothLeBeaconWatcher.Start(radio);
            if (Error != 0)
            {
                Logger.Error("StartMonitor Error: 0x" + Error.ToString("X8"));
            }
        }

        public void StopMonitor()
        {
            if (Manager == null)
            {
                Logger.Error("Bluetooth Manager was not opened");
                return;
            }

            int Error = wclBluetoothLeBeaconWatcher.Stop();
            if (Error != 0)
            {
                Logger.Error("StopMonitor Error: 0x" + Error.ToString("X8"));
            }
        }

        /// <summary>
        /// Mirrors the watcher's state in LEScanner.Scanning when a scanner is set.
        /// </summary>
        private void wclBluetoothLeBeaconWatcher_OnStopped(object sender, System.EventArgs e)
        {
            if (LEScanner != null)
            {
                LEScanner.Scanning = false;
            }
            Logger.Info("Monitor stopped");
        }

        private void wclBluetoothLeBeaconWatcher_OnStarted(object sender, System.EventArgs e)
        {
            if (LEScanner != null)
            {
                LEScanner.Scanning = true;
            }
            Logger.Info("Monitor started");
        }

        /// <summary>
        /// Learns the scanner's address from its advertised name. The address is stored as 12 hex
        /// digits, the same form the raw-frame handler compares against.
        /// </summary>
        private void wclBluetoothLeBeaconWatcher_OnAdvertisementFrameInformation(object Sender, long Address, long Timestamp, sbyte Rssi, string Name, wclBluetoothLeAdvertisementType PacketType, wclBluetoothLeAdvertisementFlag Flags)
        {
            if (LEScanner.Name == Name)
            {
                LEScanner.Address = Address.ToString("X12");
            }
        }

        /// <summary>
        /// Handles manufacturer data only from the learned address. The company ID goes back in
        /// front of the data, low byte first as BLE sends it, so AdCustomData parses the whole
        /// field; for example, 0x1234 gives bytes 34 12. Every node in NotifyNodes is then updated,
        /// errors are checked, and changes are published once.
        /// </summary>
        private void wclBluetoothLeBeaconWatcher_OnManufacturerRawFrame(object Sender, long Address, long Timestamp, sbyte Rssi, ushort CompanyId, byte[] Data)
        {
            if (LEScanner.Address == Address.ToString("X12"))
            {
                // AdvertisementFrame
                byte[] companyIdBytes = new[] { (byte)(CompanyId & 0xff), (byte)((CompanyId >> 8) & 0xff) };
                byte[] bytes = DataTransferHelper.MergeByteArray(companyIdBytes, Data);
                var s = "";
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Builds a hex dump used only for the log line.
                    s += bytes[i].ToString("X2");
                }
                Logger.Info("Receive " + LEScanner.Name + " Packge content:" + s);

                AdCustomData adCustomData = new AdCustomData();
                adCustomData.SetStatus(bytes);
                adCustomData.SetIsConnectable(adCustomData.PowerStatus.IsConnectable);
                foreach (var statusNode in LEScanner.NotifyNodes.Values)
                {
                    LEScanner.Status.UpdateLeafNodeByAd(statusNode, adCustomData);
                    Logger.Info("update node [" + statusNode.id + "]");
                }

                LEScanner.CheckErrorNotification(adCustomData);
                LEScanner.Status.PublishChanges();
            }
        }
    }
}
