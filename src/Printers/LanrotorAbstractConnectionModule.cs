using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.Lables;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Lanrotor Printer Layer Module
    /// </summary>
    public abstract class LanrotorAbstractConnectionModule
    {
        /// <summary>
        /// If printer will make sure whether current connected or not.
        /// </summary>
        public abstract bool IsConnected { get; }

        /// <summary>
        /// If printer will make sure whether it is changing connection state or not.
        /// </summary>
        public abstract bool IsConnectionStateChanging { get; }

        /// <summary>
        /// If printer will make sure whether busy or not.
        /// </summary>
        public abstract bool IsBusy { get; }

        /// <summary>
        /// Triggers when connection status changed.
        /// </summary>
        public event EventHandler<LanrotorConnectedEventArgs> ConnectionStatusChanged;

        /// <summary>
        /// Triggers when busy status changed.
        /// </summary>
        public event EventHandler BusyStatusChanged;

        /// <summary>
        /// Callback when connected.
        /// </summary>
        public EventHandler<LanrotorAbstractPrinter> ConnectedCallback;

        /// <summary>
        /// Callback when connect failed
        /// </summary>
        public EventHandler<LanrotorAbstractPrinter> ConnectFailed;

        /// <summary>
        /// Callback when disconnected.
        /// </summary>
        public EventHandler<LanrotorAbstractPrinter> DisconnectedCallback;

        /// <summary>
        /// Inner Disconnected Callback
        /// </summary>
        public EventHandler InnerDisconnectedCallback;

        /// <summary>
        /// Cancel all tasks.
        /// </summary>
        public CancellationTokenSource Cts { get; set; }

        /// <summary>
        /// Printer Callback
        /// </summary>
        public IPrinterCallback PrinterCallback { get; set; }

        /// <summary>
        /// Start to establish connection.
        /// </summary>
        public abstract void StartConnect();

        /// <summary>
        /// Disconnect printer
        /// </summary>
        public abstract void DisConnect();

        /// <summary>
        /// Command Frame. Will transfer V2 Response.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract LanroTorResponse SendCommand(AbstractCommand command);

        /// <summary>
        /// Command Frame with Parameter Data
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract LanroTorResponse SendParameterCommand(AbstractCommand command);

        /// <summary>
        /// Send Firmware Package
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract LanroTorResponse SendFWPackage(AbstractCommand command);

        /// <summary>
        /// Command Frame
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract LanroTorResponse SendUpgradeFirmwareCommand(AbstractCommand command);

        /// <summary>
        /// Without ack
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public abstract LanroTorResponse SendNoReadCommand(AbstractCommand command);

        /// <summary>
        /// MTU
        /// </summary>
        public int MTU
        {
            get;
            set;
        }

        /// <summary>
        /// Cancellation Token
        /// </summary>
        public CancellationToken Token
        {
            get;
            internal set;
        }

        /// <summary>
        /// Triggers when connected
        /// </summary>
        /// <param name="args"></param>
        protected internal void OnConnected(LanrotorConnectedEventArgs args)
        {
            OnConnectionStatusChanged(args);
        }

        /// <summary>
        /// Triggers when disconnected
        /// </summary>
        /// <param name="args"></param>
        protected internal void OnDisConnected(LanrotorConnectedEventArgs args)
        {
            OnConnectionStatusChanged(args);
        }

        /// <summary>
        /// Triggers when Connection Status Changed
        /// </summary>
        /// <param name="args"></param>
        protected void OnConnectionStatusChanged(LanrotorConnectedEventArgs args)
        {
            // If no handlers are subscribed, nothing happens. The handler list is read twice here,
            // so it can change between the check and the call when another thread unsubscribes.
            if (this.ConnectionStatusChanged != null)
            {
                this.ConnectionStatusChanged(this, args);
            }
        }

        /// <summary>
        /// Triggers when Busy Status Changed
        /// </summary>
        protected void OnBusyStatusChanged()
        {
            if (this.BusyStatusChanged != null)
            {
                // Busy changes pass null as the event arguments, so handlers must not read from
                // them.
                this.BusyStatusChanged(this, null);
            }
        }

        /// <summary>
        /// Get timeout value of a command for USB connection
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public int GetTimeoutValueOfUSB(AbstractCommand command)
        {
            // Any command name not listed below uses this 3000 ms default.
            int timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
            switch (command.Name)
            {
                case CommandConstant.COMMAND_XT:
                    // The type is matched by its simple name, so only a ManualXTCommand, or
                    // another type with the same name, gets the 15000 ms limit. Any other XT
                    // command gets 5000 ms.
                    if (command.GetType().Name.Equals(typeof(ManualXTCommand).Name))
                    {
                        timeout = 15000;
                        Logger.Info("Manual Cut timeout :" + timeout + "ms,Command name is:" + command.Name);
                    }
                    else
                    {
                        timeout = 5000;
                    }
                    break;
                case CommandConstant.COMMAND_SG:
                    ParameterizedCommand parameterCmd = (ParameterizedCommand)command;
                    byte[] H = (parameterCmd.ParameterData as SGParameterData).H;
                    string hDigit = System.Text.Encoding.UTF8.GetString(H);
                    int h = 0;
                    // If the height text does not parse, h stays 0 and the timeout depends only on
                    // the rows left over from the previous SG.
                    int.TryParse(hDigit, out h);

                    int leftColumnsLastSG = (parameterCmd.ParameterData as SGParameterData).LeftColumnsLastSG;
                    Logger.Info("Left Columns Last SG:" + leftColumnsLastSG + ", Current Columns:" + h);

                    // This allows one second for each 56 rows, that is 8 times 7, rounded up, and
                    // never less than 2000 ms. For example 100 leftover rows plus 40 new rows
                    // gives 140 / 56, which rounds up to 3, so the limit is 3000 ms.
                    timeout = (int)Math.Ceiling(1.0 * (leftColumnsLastSG + h) / 8 / 7);
                    if (timeout == 0)
                    {
                        timeout = 1;
                    }
                    timeout = timeout * 1000;
                    if (timeout < 2000)
                    {
                        timeout = 2000;
                    }
                    Logger.Info("Timeout is " + timeout + "ms");
                    break;
                case CommandConstant.XT_COMMAND_PRINT_START:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_DOWNLOAD_TRUETYPE:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_DOWNLOAD_DU:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDR:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDI:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDD:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDS:
                    timeout = Global.USB_COMMAND_TIMEOUT_SPAN;
                    break;
            }
            return timeout;
        }

        /// <summary>
        /// Get timeout value of a command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public int GetTimeoutValue(AbstractCommand command)
        {
            // For non-USB connections the default is 10000 ms. Only the commands listed below
            // change it.
            int timeout = Global.BLE_COMMAND_TIMEOUT_SPAN;
            switch (command.Name)
            {
                case CommandConstant.COMMAND_DS:
                case CommandConstant.COMMAND_DH:
                case CommandConstant.COMMAND_C:
                    // DS, DH and C get a short 500 ms limit only on consecutive material. On other
                    // material they keep the 10000 ms default.
                    if (command.LabelTypeUsed == MaterialTypeEnum.Consecutive)
                    {
                        timeout = Global.BLE_COMMAND_TIMEOUT_SPAN_SHORT;
                        Logger.Info("Short timeout :" + timeout + "ms,Command name is:" + command.Name);
                    }
                    break;
                case CommandConstant.COMMAND_XT:
                    // On this path an XT command that is not manual keeps the 10000 ms default,
                    // not the 5000 ms used for USB.
                    if (command.GetType().Name.Equals(typeof(ManualXTCommand).Name))
                    {
                        timeout = Global.BLE_MANUAL_CUT_TIMEOUT;
                        Logger.Info("Manual Cut timeout :" + timeout + "ms,Command name is:" + command.Name);
                    }
                    break;
                case CommandConstant.COMMAND_SG:
                    ParameterizedCommand parameterCmd = (ParameterizedCommand)command;
                    byte[] H = (parameterCmd.ParameterData as SGParameterData).H;
                    string hDigit = System.Text.Encoding.UTF8.GetString(H);
                    int h = 0;
                    int.TryParse(hDigit, out h);

                    int leftColumnsLastSG = (parameterCmd.ParameterData as SGParameterData).LeftColumnsLastSG;
                    Logger.Info("Left Columns Last SG:" + leftColumnsLastSG + ", Current Columns:" + h);

                    // This uses the same rule as for USB: one second per 56 rows including the
                    // leftover rows, with a floor of 2000 ms.
                    timeout = (int)Math.Ceiling(1.0 * (h + leftColumnsLastSG) / Global.MM_DOT_UNIT / Global.BLE_PRINT_SPEED);
                    if (timeout == 0)
                    {
                        timeout = 1;
                    }
                    timeout = timeout * 1000;
                    if (timeout < 2000)
                    {
                        timeout = 2000;
                    }
                    Logger.Info("Timeout is " + timeout + "ms");
                    break;
            }
            return timeout;
        }
    }
}
