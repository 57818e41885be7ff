/*
 * Drives a USB printer through a native driver wrapper: each send method writes a command's bytes,
 * then reads a reply and wraps it in a LanroTorResponse. Plain commands go out in one write,
 * parameter commands in chunks from SplitToChunks, and firmware packages in MTU-sized chunks from
 * FWUtils.ChunkArray. A reply is a 2048-byte read whose byte 7 decides the outcome: 'A' is
 * success, and anything else triggers one resend. Firmware upgrade commands also expect a second
 * 'S' package. Progress text goes to a window through SendMessage and details go to LoggerUtils.
 * Each send method resets and then fills the shared _response field, so two calls running at once
 * would overwrite each other's result.
 */
using System;
using UsbPrinterCLRLibrary;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Firmware;
using XT3000PrinterLibrary.Utils;
using static XT3000PrinterLibrary.Utils.DataTransferHelper;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    internal class UsbModule : LanrotorAbstractConnectionModule
    {
        /// <summary>
        /// Its OpenDevice, CloseDevice, WriteData and ReadData results are read by ReturnIsOK and
        /// ReturnTimeout: 1 is success, 2 is timeout, and any other value is treated as failure.
        /// </summary>
        private readonly UsbManagedCPlusPlusDriver _driver;
        /// <summary>
        /// Device path handed to OpenDevice in StartConnect.
        /// </summary>
        private readonly string _address;
        /// <summary>
        /// Result of the current send call; every send method sets it to null before doing anything
        /// else.
        /// </summary>
        private LanroTorResponse _response;
        /// <summary>
        /// Backs IsConnected; only StartConnect and DisConnect change it.
        /// </summary>
        private bool _connectedState;


        public UsbPrinter Printer { get; set; }
        public override bool IsConnected => _connectedState;

        public override bool IsConnectionStateChanging => throw new NotImplementedException();

        public override bool IsBusy => throw new NotImplementedException();

        /// <summary>
        /// Window that receives the progress strings; the constructor sets it from its argument or
        /// from a title lookup.
        /// </summary>
        IntPtr hWnd = new IntPtr(0);
        /// <summary>
        /// Message id sent to the test tool window; lParam points to an ANSI string allocated
        /// with StringToHGlobalAnsi and freed once SendMessage returns.
        /// </summary>
        const int WM_TXT = 0x0060;
        /// <summary>
        /// Millisecond-precision timestamp format that prefixes the window messages built from
        /// DateTime.Now.
        /// </summary>
        const string timeFormat = "MM/dd/yyyy HH:mm:ss:fff";

        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern int PostMessage(int hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(int hWnd, int Msg, IntPtr wParam, IntPtr lParam);
        [System.Runtime.InteropServices.DllImport("User32.dll", EntryPoint = "FindWindow")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Sets MTU from Global.USB_MTU, and WriteSyncFW uses MTU as its chunk size. A zero hWnd
        /// makes the constructor look up a top-level window by title; FindWindow returns
        /// IntPtr.Zero when none matches. Printer is not set here, so callbacks receive whatever
        /// Printer holds when they fire.
        /// </summary>
        public UsbModule(UsbManagedCPlusPlusDriver driver, string address, IntPtr hWnd)
        {
            _driver = driver;
            _address = address;
            MTU = Global.USB_MTU;
            if (hWnd == IntPtr.Zero)
            {
                this.hWnd = FindWindow(null, "XT3000_USB_TestTool");
            }
            else
            {
                this.hWnd = hWnd;
            }
        }

        /// <summary>
        /// A driver status of 1 means the call succeeded.
        /// </summary>
        private bool ReturnIsOK(int res)
        {
            return 1 == res;
        }

        /// <summary>
        /// A driver status of 2 means the call timed out; other values that are not 1 fall into the
        /// failure branches.
        /// </summary>
        private bool ReturnTimeout(int res)
        {
            return 2 == res;
        }

        /// <summary>
        /// Opens the device at _address and reports the outcome in two steps. First comes
        /// ConnectedCallback or ConnectFailed, with a null sender and Printer as the argument.
        /// Then, only on success, OnConnected is raised. _connectedState is assigned after the
        /// callbacks run, so a callback that reads IsConnected still sees the earlier value.
        /// </summary>
        public override void StartConnect()
        {
            var r = _driver.OpenDevice(_address);
            if (ReturnIsOK(r))
            {
                ConnectedCallback?.Invoke(null, Printer);
            }
            else
            {
                ConnectFailed?.Invoke(null, Printer);
            }

            _connectedState = ReturnIsOK(r);
            if (_connectedState)
            {
                OnConnected(new LanrotorConnectedEventArgs());
            }
        }

        /// <summary>
        /// Only a successful CloseDevice fires both disconnect callbacks, clears the connected flag
        /// and raises OnDisConnected. If CloseDevice fails, nothing is raised and IsConnected stays
        /// true.
        /// </summary>
        public override void DisConnect()
        {
            var res = _driver.CloseDevice();
            if (ReturnIsOK(res))
            {
                DisconnectedCallback?.Invoke(null, Printer);
                InnerDisconnectedCallback?.Invoke(null, null);
                _connectedState = false;
                OnDisConnected(new LanrotorConnectedEventArgs());
            }
        }

        /// <summary>
        /// Writes the whole Data array in a single driver call, without chunking, then reads one
        /// reply through ReadSync. Data must hold at least 8 bytes, because byte 7 is read before
        /// any length check. A write timeout throws TimeoutException; any other write failure is
        /// only logged and the method returns null.
        /// </summary>
        public override LanroTorResponse SendCommand(AbstractCommand command)
        {
            _response = null;
            byte[] CommandBytes = command.Data;
            int res;
            UInt32 lpErrCode;
            res = _driver.WriteData(CommandBytes, Global.USB_WRITE_TIMEOUT, out lpErrCode);
            int hiQuery = 0; int hiReadResult = 0; int offset = 0;
            // If byte 7 is 0x45 and the command is longer than 16 bytes, the bytes from offset 8
            // are scanned for 0x5E or 0x7E followed by 'H' and 'I'. The loop stops 4 bytes before
            // the end, so offset + 2 stays inside the array. A match sets hiQuery, which adds one
            // more read after the normal reply.
            if (CommandBytes[7] == 0x45 && CommandBytes.Length > 16)
            {
                for (offset = 8; offset < CommandBytes.Length - 4; offset++)
                {
                    if (CommandBytes[offset] == 0x5E || CommandBytes[offset] == 0x7E)
                    {
                        if (CommandBytes[offset + 1] == 'H' && CommandBytes[offset + 2] == 'I')
                        {
                            hiQuery = 1;
                        }
                    }
                }
            }
            if (ReturnIsOK(res))
            {
                // The window reads the string while SendMessage waits, so it is freed right after.
                IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Write Data OK, bytes written:" + CommandBytes.Length);
                SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                var data = ReadSync(command);

                if (data != null)
                {
                    var dat = System.Text.Encoding.ASCII.GetString(data);
                    string packageName = "";
                    // The reply name is characters 1 and 2 of the ASCII text, so a reply starting
                    // "xAB" is named "AB"; shorter replies keep an empty name.
                    if (data.Length >= 3)
                    {
                        packageName = dat.Substring(1, 2);
                    }
                    LoggerUtils.Logger.Info($"[{packageName}] return. Length:{data.Length}, Character:{dat}, Number:{data.GetStringofBytes()}");
                    _response = new LanroTorResponse(data);
                    _response.Name = packageName;
                }



                // The extra package is read into a 200-byte buffer with a fixed 5000 ms timeout.
                // Bytes from offset 10 are copied until a 0x03 byte or offset 190, so at most 180
                // bytes are kept. That text goes only to the window, never into the returned
                // response, and a failed read here is ignored.
                if (hiQuery == 1)
                {
                    byte[] lpInbuff = new byte[200];
                    byte[] lpOutbuff = new byte[200];
                    uint readErrCode = 0;

                    hiReadResult = _driver.ReadData(ref lpInbuff, 5000, ref readErrCode);
                    if (ReturnIsOK(hiReadResult))
                    {
                        for (offset = 10; offset < 190; offset++)
                        {
                            if (lpInbuff[offset] == 0x03) break;
                            lpOutbuff[offset - 10] = lpInbuff[offset];
                        }
                        ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi("*****" + System.Text.Encoding.ASCII.GetString(lpOutbuff));
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    }
                }



            }
            else
            {
                if (ReturnTimeout(res))
                {
                    LoggerUtils.Logger.Error($"[{command.Name} write timeout!]");
                    throw new TimeoutException($"[{command.Name}] Write Data Tiemout!");
                }
                else
                {
                    LoggerUtils.Logger.Error($"[{command.Name}] Write Data Failed,Error Code is {lpErrCode}");
                }
            }
            return _response;
        }

        /// <summary>
        /// Writes the command in chunks through WriteSync and reads a reply only if every chunk was
        /// written; otherwise it returns null without reading. TimeoutException from either step,
        /// and the cancellation exception for SG, propagate to the caller.
        /// </summary>
        public override LanroTorResponse SendParameterCommand(AbstractCommand command)
        {
            _response = null;
            if (WriteSync(command))
            {
                var data = ReadSync(command);
                if (data != null)
                {
                    var dat = System.Text.Encoding.ASCII.GetString(data);
                    string packageName = "";
                    if (data.Length >= 3)
                    {
                        packageName = dat.Substring(1, 2);
                    }
                    LoggerUtils.Logger.Info($"[{packageName}] return. Length:{data.Length}, Character:{dat}, Number:{data.GetStringofBytes()}");
                    _response = new LanroTorResponse(data);
                    _response.Name = packageName;
                }
            }
            return _response;
        }

        /// <summary>
        /// Uses the same single-write path as SendCommand, but takes its reply from
        /// ReadSyncForUpgradeFirmware. The returned response therefore wraps the 'S' package that
        /// follows the 'A' package, not the 'A' package itself, and is null when that second
        /// package is missing.
        /// </summary>
        public override LanroTorResponse SendUpgradeFirmwareCommand(AbstractCommand command)
        {
            _response = null;
            byte[] CommandBytes = command.Data;
            int res;
            UInt32 lpErrCode;
            res = _driver.WriteData(CommandBytes, Global.USB_WRITE_TIMEOUT, out lpErrCode);
            if (ReturnIsOK(res))
            {
                IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Write Data OK, bytes written:" + CommandBytes.Length);
                SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);

                var data = ReadSyncForUpgradeFirmware(command);

                if (data != null)
                {
                    var dat = System.Text.Encoding.ASCII.GetString(data);
                    string packageName = "";
                    if (data.Length >= 3)
                    {
                        packageName = dat.Substring(1, 2);
                    }
                    LoggerUtils.Logger.Info($"[{packageName}] return. Length:{data.Length}, Character:{dat}, Number:{data.GetStringofBytes()}");
                    _response = new LanroTorResponse(data);
                    _response.Name = packageName;
                }
            }
            else
            {
                if (ReturnTimeout(res))
                {
                    LoggerUtils.Logger.Error($"[" + command.Name + " write timeout!]");
                    throw new TimeoutException($"[{command.Name}] Write Data Tiemout!");
                }
                else
                {
                    LoggerUtils.Logger.Error($"[{command.Name}] Write Data Failed,Error Code is {lpErrCode}");
                }
            }
            return _response;
        }

        /// <summary>
        /// Writes the command and then blocks for Global.USB_DATA_NO_READ_INTERVAL instead of
        /// reading a reply. Nothing assigns _response here, so the method always returns null, and
        /// a write timeout shows up only as a TimeoutException.
        /// </summary>
        public override LanroTorResponse SendNoReadCommand(AbstractCommand command)
        {
            _response = null;
            byte[] CommandBytes = command.Data;

            int res;
            UInt32 lpErrCode;
            res = _driver.WriteData(CommandBytes, Global.USB_WRITE_TIMEOUT, out lpErrCode);
            if (ReturnIsOK(res))
            {
                IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Write Data OK, bytes written:" + CommandBytes.Length);
                SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                LoggerUtils.Logger.Info($"[" + command.Name + "] " + $"Read timeout time: 30 ms");
                System.Threading.Tasks.Task.Delay(Global.USB_DATA_NO_READ_INTERVAL).Wait();
            }
            else
            {
                if (ReturnTimeout(res))
                {
                    LoggerUtils.Logger.Error($"[" + command.Name + " write timeout!]");
                    throw new TimeoutException($"[{command.Name}] Write Data Tiemout!");
                }
                else
                {
                    LoggerUtils.Logger.Error($"[{command.Name}] Write Data Failed,Error Code is {lpErrCode}");
                }
            }
            return _response;
        }

        /// <summary>
        /// Casts to ParameterizedCommand, so any other command type throws InvalidCastException.
        /// Chunks are written in order, and the loop stops at the first chunk that fails, returning
        /// false. True means every chunk was written; a null or empty chunk array returns false.
        /// </summary>
        private bool WriteSync(AbstractCommand command)
        {
            var chunks = ((ParameterizedCommand)command).SplitToChunks(this);
            bool result = false;
            if (chunks != null)
            {
                for (int j = 0; j < chunks.Length; j++)
                {
                    // Only the SG command can be cancelled, and only between chunks. Token is
                    // checked before each write and throws OperationCanceledException once
                    // cancellation is requested.
                    if (CommandConstant.COMMAND_SG == command.Name)
                    {
                        if (Token.IsCancellationRequested)
                        {
                            LoggerUtils.Logger.Info("Canceled in SG Sending");
                            Token.ThrowIfCancellationRequested();
                        }
                    }
                    var res = _driver.WriteData(chunks[j], Global.USB_WRITE_TIMEOUT, out uint lpErrCode);
                    LoggerUtils.Logger.Info($"[{command.Name}] Write Data Times:{j + 1}");
                    // A timed-out chunk is rewritten until a write stops timing out or the count
                    // passes Global.USB_READ_WRITE_TIMEOUT_RETRY. With that value at 3, the chunk
                    // is written at most 4 times in all: the first write plus 3 retries.
                    if (ReturnTimeout(res))
                    {
                        var timeoutTimes = 1;
                        while (ReturnTimeout(res = _driver.WriteData(chunks[j], Global.USB_WRITE_TIMEOUT, out lpErrCode)))
                        {
                            LoggerUtils.Logger.Error($"[{command.Name}] write timeout, retry {timeoutTimes}");
                            timeoutTimes++;
                            if (timeoutTimes > Global.USB_READ_WRITE_TIMEOUT_RETRY)
                                break;
                        }
                    }

                    if (ReturnIsOK(res))
                    {
                        LoggerUtils.Logger.Info($"[{command.Name}] Write Data OK, bytes written:" + chunks[j].Length);
                        result = true;
                    }
                    else
                    {
                        // If the last attempt still timed out, the whole command is abandoned with
                        // TimeoutException; any other failure makes the method return false.
                        if (ReturnTimeout(res))
                        {
                            LoggerUtils.Logger.Error("[" + command.Name + "] write timeout, over");
                            throw new TimeoutException($"[{command.Name}] Write Data Tiemout!");
                        }
                        else
                        {
                            LoggerUtils.Logger.Error($"[{command.Name}] Write Data Failed,Error Code is " + lpErrCode);
                        }
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one reply of up to 2048 bytes, using a timeout that depends on the command and
        /// retrying a timeout once. A refused command is written and read once more.
        /// </summary>
        private byte[] ReadSync(AbstractCommand command, bool resent = false)
        {
            byte[] readData = null;
            // GetTimeoutValueOfUSB chooses the read timeout for each command, and the method waits
            // Global.USB_DATA_READ_INTERVAL before the first read.
            uint timeout = (uint)GetTimeoutValueOfUSB(command);


            LoggerUtils.Logger.Info($"[" + command.Name + "] " + $"Read timeout time: {timeout}ms");
            System.Threading.Tasks.Task.Delay(Global.USB_DATA_READ_INTERVAL).Wait();
            // Each call reads into a new buffer passed by ref, and the array held after the call
            // is the one returned.
            byte[] data = new byte[2048];
            uint lpErrCode = 0;
            var res = _driver.ReadData(ref data, timeout, ref lpErrCode);
            // Read timeouts are counted the same way as in WriteSync: at most 1 +
            // Global.USB_READ_WRITE_TIMEOUT_RETRY reads before the method gives up.
            if (ReturnTimeout(res))
            {
                var timeoutTimes = 1;
                while (ReturnTimeout(res = _driver.ReadData(ref data, timeout, ref lpErrCode)))
                {
                    LoggerUtils.Logger.Error($"[{command.Name}] read timeout, retry {timeoutTimes}");
                    timeoutTimes++;
                    if (timeoutTimes > Global.USB_READ_WRITE_TIMEOUT_RETRY)
                        break;
                }
            }

            if (ReturnIsOK(res))
            {
                if (data != null)
                {
                    // Byte 7 is the package type; 'A' is taken as success, and any other type
                    // leads to the single resend below.
                    if (data[7] == 'A')
                    {
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data: A");
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);

                    }
                    else
                    {
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data fail, retry");
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                        // On a non-'A' reply the command is written once more, in the same chunks
                        // as before, and the reply to that write is returned.
                        if (!resent && (command is ParameterizedCommand ? WriteSync(command) : command is FWDataPackage ? WriteSyncFW(command)
                            : ReturnIsOK(_driver.WriteData(command.Data, Global.USB_WRITE_TIMEOUT, out lpErrCode))))
                        {
                            return ReadSync(command, true);
                        }
                    }
                    // If resent is already true or the rewrite fails, the buffer that was not 'A'
                    // is itself returned, so callers can receive a refused reply.
                    readData = data;
                }
                else
                {
                    // Reached only if the driver set the buffer to null; this is thrown as a
                    // LanrotorException.
                    string strLog = DateTime.Now.ToString(timeFormat) + " Read Data Empty";
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    throw new LanrotorException(strLog);
                };
            }
            else
            {
                // Once the timeout retries run out, the read throws TimeoutException; any other
                // driver failure is only reported to the window and the method returns null.
                if (ReturnTimeout(res))
                {
                    string strLog = DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data Tiemout over";
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    throw new TimeoutException(strLog);
                }
                else
                {
                    string strLog = DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data failed, Error Code is " + lpErrCode;
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                }
            }
            return readData;
        }

        /// <summary>
        /// Reads in two stages: the first package must be of type 'A', then ReadSyncForSCmd reads a
        /// second package, and that second one is returned. Unlike ReadSync, this method has no
        /// timeout retry, and a resend always writes the whole Data in one call, even for chunked
        /// commands.
        /// </summary>
        private byte[] ReadSyncForUpgradeFirmware(AbstractCommand command, bool resent = false)
        {
            byte[] readData = null;
            uint timeout = (uint)GetTimeoutValueOfUSB(command);


            LoggerUtils.Logger.Info($"[" + command.Name + "] " + $"Read timeout time: {timeout}ms");
            System.Threading.Tasks.Task.Delay(Global.USB_DATA_READ_INTERVAL).Wait();
            byte[] data = new byte[2048];
            byte[] readDataS = null;
            uint lpErrCode = 0;
            var res = _driver.ReadData(ref data, timeout, ref lpErrCode);
            if (ReturnIsOK(res))
            {
                if (data != null)
                {
                    if (data[7] == 'A')
                    {
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data: A");
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                        readDataS = ReadSyncForSCmd(command);
                    }
                    else
                    {
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data fail, retry");
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                        // The command is written once more and the 'S' package answering it is
                        // returned; a second refusal leaves readDataS null.
                        if (!resent && ReturnIsOK(_driver.WriteData(command.Data, Global.USB_WRITE_TIMEOUT, out lpErrCode)))
                        {
                            readDataS = ReadSyncForUpgradeFirmware(command, true);
                        }
                    }
                    // readData takes the result of the second stage, so the 'A' buffer is never
                    // returned; the result is null whenever the second read fails.
                    readData = readDataS;
                }
                else
                {
                    string strLog = DateTime.Now.ToString(timeFormat) + " Read Data Empty";
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    throw new LanrotorException(strLog);
                };
            }
            else
            {
                if (ReturnTimeout(res))
                {
                    string strLog = DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data Tiemout over";
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    throw new TimeoutException(strLog);
                }
                else
                {
                    string strLog = DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data failed, Error Code is " + lpErrCode;
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(strLog);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                }
            }
            return readData;
        }

        /// <summary>
        /// Reads one package with no pause and no retry, and never throws. A timeout or failure is
        /// only sent to the window and gives null. A package whose byte 7 is not 'S' is still
        /// returned, so callers that need an 'S' package must check byte 7 themselves.
        /// </summary>
        private byte[] ReadSyncForSCmd(AbstractCommand command)
        {
            byte[] readData = null;
            byte[] data = new byte[2048];
            uint timeout = (uint)GetTimeoutValueOfUSB(command);
            uint lpErrCode = 0;
            var res = _driver.ReadData(ref data, timeout, ref lpErrCode);

            if (ReturnIsOK(res))
            {
                if (data != null)
                {
                    if (data[7] == 'S')
                    {
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data: S");
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    }
                    else
                    {
                        string dat = System.Text.Encoding.ASCII.GetString(data);
                        IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data: S fail, package's TYPE is not 'S'. package: " + dat);
                        SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                    }
                    readData = data;
                }
                else
                {
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " Read Data Empty");
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                };
            }
            else
            {
                if (ReturnTimeout(res))
                {
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data Tiemout over");
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                }
                else
                {
                    IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(DateTime.Now.ToString(timeFormat) + " [" + command.Name + "] Read Data failed, Error Code is " + lpErrCode);
                    SendMessage((int)hWnd, WM_TXT, IntPtr.Zero, ip);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
                }
            }
            return readData;
        }

        /// <summary>
        /// Writes a firmware data package in MTU-sized chunks and reads the reply with ReadSync.
        /// ReadSync resends through WriteSyncFW if the reply is refused and the command is an
        /// FWDataPackage. Unlike the other send methods, this one leaves the response Name unset.
        /// </summary>
        public override LanroTorResponse SendFWPackage(AbstractCommand command)
        {
            _response = null;
            if (WriteSyncFW(command))
            {
                var data = ReadSync(command);
                if (data != null)
                {
                    var dat = System.Text.Encoding.ASCII.GetString(data);
                    LoggerUtils.Logger.Info($"[FW Length:{data.Length}, Character:{dat}, Number:{data.GetStringofBytes()}");
                    _response = new LanroTorResponse(data);
                }
            }

            return _response;
        }
        /// <summary>
        /// Splits Data by MTU with FWUtils.ChunkArray and writes the chunks in order, with no
        /// timeout retry: the first timed-out chunk throws TimeoutException. Any other failure
        /// stops the loop and returns false; true means every chunk was written.
        /// </summary>
        private bool WriteSyncFW(AbstractCommand command)
        {
            var chunks = FWUtils.ChunkArray(command.Data, MTU);
            bool result = false;
            if (chunks != null)
            {
                for (int j = 0; j < chunks.Length; j++)
                {
                    var res = _driver.WriteData(chunks[j], Global.USB_WRITE_TIMEOUT, out uint lpErrCode);
                    LoggerUtils.Logger.Info($"[{command.Name}] Write Data Times:{j + 1}");
                    if (ReturnIsOK(res))
                    {
                        LoggerUtils.Logger.Info($"[{command.Name}] Write Data OK, bytes written:" + chunks[j].Length);
                        result = true;
                    }
                    else
                    {
                        if (ReturnTimeout(res))
                        {
                            LoggerUtils.Logger.Error($"[{command.Name}] Write Data Tiemout!");
                            throw new TimeoutException($"[{command.Name}] Write Data Tiemout!");
                        }
                        else
                        {
                            LoggerUtils.Logger.Error($"[{command.Name}] Write Data Failed,Error Code is " + lpErrCode);
                        }
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
