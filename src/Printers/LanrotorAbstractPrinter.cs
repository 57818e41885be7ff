/*
 * Drives a label printer through a connection module. It forwards the module's connection and busy
 * state as its own events, and it builds queues of commands whose payloads come from one shared
 * Session. Those queues go to a CommandSequenceClient for execution. Most sending methods follow a
 * fixed frame: a start command with the Session's start package, then body commands, then an end
 * command with the Session's over package. Which execute call is used depends on the operation:
 * plain execution for printing, a no-read variant for font download, and a firmware variant for
 * the UD commands. CheckStatus turns the first warning flag in a status response into a callback,
 * an OnPrintingError event and an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.CommonCommand;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Status;
using XT3000PrinterLibrary.Utils;
using System.Runtime.InteropServices;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// Base for printers on a LanrotorAbstractConnectionModule; subclasses pass in the module, and
    /// every connection, busy and send operation here goes through it.
    /// </summary>
    public abstract class LanrotorAbstractPrinter : AbstractPrinter
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so the event subscriptions made there
        /// stay attached to this same module for the printer's lifetime.
        /// </summary>
        protected readonly LanrotorAbstractConnectionModule _connectionModule;
        /// <summary>
        /// GetStatus returns this field as-is, so it is null until something assigns it.
        /// </summary>
        public LanrotorAbstractStatus _status;
        /// <summary>
        /// Upper bound checked by executeDOCommand; a call whose attempt counter has gone past this
        /// value returns false without sending.
        /// </summary>
        public const int DoCommandTimes = 3; //  专门给DO命令用的变量，因为只有它需要重试3次，在命令类里做重试而不是抽象层

        //Session Manager Object
        private Session sessionManager;
        /// <summary>
        /// Lazily created by getSessionInstance and then kept for the life of the process.
        /// </summary>
        private static Session sessionInstance;
       
        /// <summary>
        /// Win32 SendMessage import from User32, taking the window handle and message as ints and
        /// both parameters as pointers.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern int SendMessage(
                    int hWnd, // handle to destination window 
                    int Msg, // message 
                    IntPtr wParam, // first message parameter 
                    IntPtr lParam // second message parameter 
        );
        private const int WM_TXT = 0x0060;
        /// <summary>
        /// Win32 FindWindow import; passing null for the class name matches a window by title
        /// alone, and the call returns IntPtr.Zero when no window matches.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(
            string lpClassName, //类名  
             string lpWindowName //窗体标题  
             );

        /// <summary>
        /// Starts as a zero handle and is overwritten in the constructor with the result of the
        /// FindWindow lookup.
        /// </summary>
        private IntPtr hWnd = new IntPtr(0x0000);

        /// <summary>
        /// Same object as GetConnectionModule returns, exposed as a property.
        /// </summary>
        public LanrotorAbstractConnectionModule ConnectionModule => _connectionModule;

        /// <summary>
        /// 是否已经连接上
        /// </summary>
        public override bool IsConnected => _connectionModule.IsConnected;

        /// <summary>
        /// 连接状态是否正改变
        /// </summary>
        public override bool IsConnectionStateChanging => _connectionModule.IsConnectionStateChanging;

        /// <summary>
        /// 连接状态更新
        /// </summary>
        public override event EventHandler ConnectionStatusChanged;

        /// <summary>
        /// 忙状态，正在执行通信
        /// </summary>
        public override bool IsBusy => _connectionModule.IsBusy;

        /// <summary>
        /// 忙状态更新
        /// </summary>
        public override event EventHandler BusyStatusChanged;

        /// <summary>
        /// 手动切刀回调
        /// </summary>
        public IManualCutCallback ManualCutCallback { get; set; }

        /// <summary>
        /// 异常情况回调
        /// </summary>
        public IExceptionCallback ExceptionCallback { get; set; }

        /// <summary>
        /// 打印机发送状态流回调
        /// </summary>
        public IPrinterCallback PrinterCallback { get; set; }

        /// <summary>
        /// 打印机完成准备监听
        /// </summary>
        public EventHandler<LanrotorAbstractPrinter> PrinterPrepared { get; set; }

        /// <summary>
        /// 挂起复位打印机状态
        /// </summary>
        public bool Suspended { get; set; }

        /// <summary>
        /// Creates the Session on first call and returns the same instance afterwards, which is why
        /// every printer shares one Session.
        /// </summary>
        public static Session getSessionInstance()
        {
            if (sessionInstance == null)
            {
                sessionInstance = new Session();
            }
            return sessionInstance;
        }

        public event EventHandler ContinueEvent;

        public event EventHandler CancelEvent;

        public event EventHandler<PrintingErrorEventArgs> OnPrintingError;

        /// <summary>
        /// Raises OnPrintingError with the given error wrapped in PrintingErrorEventArgs; with no
        /// subscribers nothing happens.
        /// </summary>
        internal void InvokePrintingError(PrintingErrorEnum error)
        {
            OnPrintingError?.Invoke(this, new PrintingErrorEventArgs(error));
        }

        /// <summary>
        /// The module is stored before its events are hooked, and the Session is fetched last so
        /// that the queue-building methods can use sessionManager.
        /// </summary>
        protected LanrotorAbstractPrinter(LanrotorAbstractConnectionModule connectionModule)
        {
            // Looks up a top-level window by its title; if none is open, hWnd ends up as
            // IntPtr.Zero.
            hWnd = FindWindow(null, "XT3000_USB_TestTool");

            _connectionModule = connectionModule;
            // Re-raises the module's connection change with this printer as sender and the
            // module's original EventArgs.
            _connectionModule.ConnectionStatusChanged += (sender, e) => {
                ConnectionStatusChanged?.Invoke(this, e);
            };
            // Re-raises busy changes with this printer as sender and null arguments, so
            // subscribers cannot read anything from the module's EventArgs.
            _connectionModule.BusyStatusChanged += (b, d) => {
                BusyStatusChanged?.Invoke(this, null);
            };

            sessionManager = getSessionInstance();
        }

        public LanrotorAbstractConnectionModule GetConnectionModule()
        {
            return _connectionModule;
        }

        public override void StartConnect()
        {
            _connectionModule.StartConnect();
        }

        public override void Disconnect()
        {
            _connectionModule.DisConnect();
        }

        /// <summary>
        /// Sends a DO command built from calibrationValue and retries by recursion while the
        /// response is null. The times argument counts attempts, and the method returns true on the
        /// first non-null response.
        /// </summary>
        private bool executeDOCommand(int calibrationValue, int times)
        {
            // Worked example: starting with times = 1 gives attempts at 1, 2 and 3; the call with
            // times = 4 exceeds DoCommandTimes and returns false, so three sends at most.
            if (times > DoCommandTimes)
            {
                return false;
            }
            LanroTorResponse response = ParameterizedCommandBuilder.DOCommandBuilder(calibrationValue).execute(_connectionModule);
            // A null response counts as failure and triggers the next attempt with times + 1.
            if (response != null)
            {
                return true;
            }
            else
            {
                return executeDOCommand(calibrationValue, times + 1);
            }
        }

        public override IStatus GetStatus()
        {
            return _status;
        }

        public override ICommands GetGlobalCommands()
        {
            // Returns a fresh GlobalCommands bound to the same connection module on each call;
            // nothing is cached.
            return new GlobalCommands(_connectionModule);
        }

        /// <summary>
        /// XT3000 Test PC APP STARTSESSION
        /// </summary>
        public async Task StartSession()
        {
            // A queue holding only the start command with the Session's start package, for opening
            // a session without sending a body.
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);
            // Pattern used throughout: get the sequence client for this printer, add the queue,
            // then await execution over the connection module in enqueue order.
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }

        /// <summary>
        /// XT3000 Test PC APP END SESSION
        /// </summary>
        public async Task EndSession()
        {
            // Counterpart of StartSession: sends only the end command carrying the Session's over
            // package.
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }

        /// <summary>
        /// XT3000 Test PC APP START SESSION, Send printing method(Rectangle)
        /// </summary>
        public async Task XTPrintRectangle()
        {
            // Unlike the other senders, all three commands here are built without Session
            // packages; only the command constants are sent.
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START);
            GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_RECTANGLE);
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END);
            cqueue.Enqueue(startCommand);
            cqueue.Enqueue(bodyCommand);
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }

        /// <summary>
        /// XT3000 Test PC APP X打印ZPL命令，传入的是ZPL命令
        /// </summary>
        public async Task XTPrintZPLCommand(string commandStr)
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);

            // The Session splits the ZPL text into packages; a null or empty list sends a start
            // command followed directly by an end command, with no body.
            List<SessionPrintTransactionPackage> pkgList = sessionManager.createPackageList(commandStr);

            if (pkgList != null && pkgList.Count > 0)
            {
                foreach (SessionPrintTransactionPackage pkg in pkgList)
                {
                    GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, pkg.getBytes());
                    cqueue.Enqueue(bodyCommand);
                }
            }

            // The end command is enqueued whether or not any body packages were produced, so the
            // frame is always closed.
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);    
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }
        /// <summary>
        /// XT3000 Test PC APP Download True Type
        /// </summary>
        public async Task DownloadUnlimitedTrueType(string fontName, string extension, string filePath)
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            // The fixed first argument and the font name, extension and file path go into
            // CommandDU, which supplies both the header command value and the file data.
            CommandDU cmdDu = new CommandDU("F:", fontName, extension, filePath);
            // File data is cut into string chunks whose size comes from the Session's
            // getOneFormatSize.
            List<String> strList = cmdDu.transformFileDataToPackages(sessionManager.getOneFormatSize());
            // If the file yields no chunks, nothing is sent at all, not even the start command.
            if (strList != null && strList.Count > 0)
            {
                GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
                cqueue.Enqueue(startCommand);

                // The header uses createOnePackage with SESSION_PRINT_TYPE, while the data chunks
                // below use createOnePackageNoDisguise.
                SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(cmdDu.getCommandValue(), TransactionPackage.SESSION_PRINT_TYPE);
                GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_DOWNLOAD_DU, spTPackage.getBytes());
                cqueue.Enqueue(bodyCommand);

                for (int i = 0; i < strList.Count; i++)
                {
                    String file = strList[i];
                    SessionPrintTransactionPackage pkgFileData = null;
                    // Only the final chunk is typed SESSION_LABEL_END_TYPE. With 3 chunks, indices
                    // 0 and 1 get SESSION_PRINT_TYPE and index 2 gets the end type; a single chunk
                    // is both first and last, so it gets the end type.
                    if (i == (strList.Count - 1))
                    {
                        pkgFileData = sessionManager.createOnePackageNoDisguise(file, TransactionPackage.SESSION_LABEL_END_TYPE);
                    }
                    else {
                        pkgFileData = sessionManager.createOnePackageNoDisguise(file, TransactionPackage.SESSION_PRINT_TYPE);
                    }
                    GeneralXTCommand gCommandData = new GeneralXTCommand(CommandConstant.XT_COMMAND_DOWNLOAD_TRUETYPE, pkgFileData.getBytes());
                    cqueue.Enqueue(gCommandData);
                }

                GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END, sessionManager.getOverTransactionPackage());
                cqueue.Enqueue(endCommand);
                // This sequence runs through ExecuteForNoRead instead of Execute, unlike the print
                // methods.
                await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).ExecuteForNoRead(_connectionModule);
            }
        }

        /// <summary>
        /// Get Printer firmware version.
        /// </summary>
        public async Task GetFirmwareVersion()
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            // A UD command with "R"; its single body package is typed SESSION_LABEL_END_TYPE
            // because it is the only body package in the queue.
            CommandUD cmdUd = new CommandUD("R");
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);
            SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(cmdUd.getCommandValue(), TransactionPackage.SESSION_LABEL_END_TYPE);
            GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDR, spTPackage.getBytes());
            cqueue.Enqueue(bodyCommand);
            // The end command uses a UDR-specific end constant rather than XT_COMMAND_PRINT_END,
            // and the sequence runs through ExecuteForUpgradeFirmware.
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDR_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).ExecuteForUpgradeFirmware(_connectionModule);
        }

        /// <summary>
        /// Check firmware upgrade.
        /// </summary>
        public async Task CheckFirmwareUpgrade()
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            // Same three-command frame as GetFirmwareVersion, but with UD "I" and the UDI command
            // and end constants.
            CommandUD cmdUd = new CommandUD("I");
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);
            SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(cmdUd.getCommandValue(), TransactionPackage.SESSION_LABEL_END_TYPE);
            GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDI, spTPackage.getBytes());
            cqueue.Enqueue(bodyCommand);
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDI_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).ExecuteForUpgradeFirmware(_connectionModule);
        }

        /// <summary>
        /// Same chunked layout as DownloadUnlimitedTrueType, using UD "D" with the file path and
        /// UDD constants. An empty or null chunk list sends nothing.
        /// </summary>
        public async Task SendFirmwareData(string filePath)
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            CommandUD cmdUd = new CommandUD("D", filePath);
            List<String> strList = cmdUd.transformFileDataToPackages(sessionManager.getOneFormatSize());

            if (strList != null && strList.Count > 0)
            {
                GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
                cqueue.Enqueue(startCommand);

                SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(cmdUd.getCommandValue(), TransactionPackage.SESSION_PRINT_TYPE);
                GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDD, spTPackage.getBytes());
                cqueue.Enqueue(bodyCommand);

                // As in the font download, the final data chunk alone carries
                // SESSION_LABEL_END_TYPE so that the end of the data is marked.
                for (int i = 0; i < strList.Count; i++)
                {
                    String file = strList[i];
                    SessionPrintTransactionPackage pkgFileData = null;
                    if (i == (strList.Count - 1))
                    {
                        pkgFileData = sessionManager.createOnePackageNoDisguise(file, TransactionPackage.SESSION_LABEL_END_TYPE);
                    }
                    else
                    {
                        pkgFileData = sessionManager.createOnePackageNoDisguise(file, TransactionPackage.SESSION_PRINT_TYPE);
                    }
                    GeneralXTCommand gCommandData = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDD_DATA, pkgFileData.getBytes());
                    cqueue.Enqueue(gCommandData);
                }

                GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDD_PRINT_END, sessionManager.getOverTransactionPackage());
                cqueue.Enqueue(endCommand);
                // Firmware data goes through ExecuteForUpgradeFirmware like the other UD
                // sequences.
                await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).ExecuteForUpgradeFirmware(_connectionModule);
            }
        }

        /// <summary>
        /// Same frame as GetFirmwareVersion, with UD "S" and the UDS command and end constants.
        /// </summary>
        public async Task RestartFirmware()
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            CommandUD cmdUd = new CommandUD("S");
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);
            SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(cmdUd.getCommandValue(), TransactionPackage.SESSION_LABEL_END_TYPE);
            GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDS, spTPackage.getBytes());
            cqueue.Enqueue(bodyCommand);
            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_UP_FIRMWARE_UDS_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).ExecuteForUpgradeFirmware(_connectionModule);
        }

        /// <summary>
        /// Builds one ZPL label inside a session frame. The ^XA header goes first, then the ^FO and
        /// ^GF image packages, then ^XZ; each is sent as a XT_COMMAND_PRINT_ZPL_COMMAND.
        /// </summary>
        public async Task PrintImage(int startX, int startY, String filePath)
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);

            CommandXA commandXA = new CommandXA();
            // The ^XA value is followed by fixed settings; in ZPL, ^LL720 and ^PW720 set label
            // length and print width to 720 dots regardless of the image size.
            String tmpXAStr = String.Format("{0}^PMN^LL720^PW720", commandXA.getCommandValue());
            SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(tmpXAStr, TransactionPackage.SESSION_PRINT_TYPE);
            GeneralXTCommand gCommandXA = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, spTPackage.getBytes());
            cqueue.Enqueue(gCommandXA);

            //^FO
            CommandFO commandFO = new CommandFO(startX, startY);

            //^GF
            CommandGF commandGF = new CommandGF(filePath, "A");
            // ^FO is placed before ^GF so that the field origin at (startX, startY) applies to the
            // graphic field that follows.
            String tmpGFStr = String.Format("{0}{1}", commandFO.getCommandValue(), commandGF.getCommandValue());

            // Image data is split with createPrintImagePackageList rather than createPackageList;
            // if it yields nothing, the label holds only the header and ^XZ.
            List<SessionPrintTransactionPackage> pkgList = sessionManager.createPrintImagePackageList(tmpGFStr);

            if (pkgList != null && pkgList.Count > 0)
            {
                foreach (SessionPrintTransactionPackage pkg in pkgList)
                {
                    GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, pkg.getBytes());
                    cqueue.Enqueue(bodyCommand);
                }
            }

            CommandXZ commandXZ = new CommandXZ();
            // ^XZ is the only package typed SESSION_LABEL_END_TYPE in this label; the header and
            // image packages use the print type.
            SessionPrintTransactionPackage xzPackage = sessionManager.createOnePackage(commandXZ.getCommandValue(), TransactionPackage.SESSION_LABEL_END_TYPE);
            GeneralXTCommand gCommandXZ = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, xzPackage.getBytes());
            cqueue.Enqueue(gCommandXZ);

            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }

        /// <summary>
        /// Same sequence as the file-path overload; only the ^GF command is built from an in-memory
        /// Bitmap.
        /// </summary>
        public async Task PrintImage(int startX, int startY, Bitmap bitmap)
        {
            ConcurrentQueue<AbstractCommand> cqueue = new ConcurrentQueue<AbstractCommand>();
            GeneralXTCommand startCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_START, sessionManager.getStartTransactionPackage());
            cqueue.Enqueue(startCommand);

            CommandXA commandXA = new CommandXA();
            String tmpXAStr = String.Format("{0}^PMN^LL720^PW720", commandXA.getCommandValue());
            SessionPrintTransactionPackage spTPackage = sessionManager.createOnePackage(tmpXAStr, TransactionPackage.SESSION_PRINT_TYPE);
            GeneralXTCommand gCommandXA = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, spTPackage.getBytes());
            cqueue.Enqueue(gCommandXA);

            //^FO
            CommandFO commandFO = new CommandFO(startX, startY);

            //^GF
            CommandGF commandGF = new CommandGF(bitmap, "A");
            String tmpGFStr = String.Format("{0}{1}",commandFO.getCommandValue(),commandGF.getCommandValue());

            List<SessionPrintTransactionPackage> pkgList = sessionManager.createPrintImagePackageList(tmpGFStr);

            if (pkgList != null && pkgList.Count > 0)
            {
                foreach (SessionPrintTransactionPackage pkg in pkgList)
                {
                    GeneralXTCommand bodyCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, pkg.getBytes());
                    cqueue.Enqueue(bodyCommand);
                }
            }

            CommandXZ commandXZ = new CommandXZ();
            SessionPrintTransactionPackage xzPackage = sessionManager.createOnePackage(commandXZ.getCommandValue(), TransactionPackage.SESSION_LABEL_END_TYPE);
            GeneralXTCommand gCommandXZ = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_ZPL_COMMAND, xzPackage.getBytes());
            cqueue.Enqueue(gCommandXZ);

            GeneralXTCommand endCommand = new GeneralXTCommand(CommandConstant.XT_COMMAND_PRINT_END, sessionManager.getOverTransactionPackage());
            cqueue.Enqueue(endCommand);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(cqueue).Execute(_connectionModule);
        }

        /// <summary>
        /// 检查Status状态中的打印机警告代码
        /// </summary>
        public void CheckStatus(DSResponse dSResponse)
        {
            // Flags are checked in a fixed order: cancel, cabin, invalid material, no material,
            // scissors. The first set flag fires its callback and event, then throws, so only one
            // is reported per call. If cabin-open and no-material are both set, only CabinOpen is
            // raised; if no flag is set, the method returns normally.
            if (dSResponse.Status.CancelPrint)
            {
                ExceptionCallback?.OnCancelPrint();
                InvokePrintingError(PrintingErrorEnum.PrintCanceled);
                throw new LanrotorException("Printer cancels the printing.");
            }
            if (dSResponse.Status.CabinOpen)
            {
                ExceptionCallback?.OnCabinOpen();
                InvokePrintingError(PrintingErrorEnum.CabinOpen);
                throw new LanrotorException("Printer cabin is open, printer not ready.");
            }
            if (dSResponse.Status.InvalidMaterial)
            {
                ExceptionCallback?.OnInvalidMaterial();
                InvokePrintingError(PrintingErrorEnum.InvalidMaterial);
                throw new LanrotorException("Material is invalid, printer not ready.");
            }
            if (dSResponse.Status.NoMaterial)
            {
                ExceptionCallback?.OnNoMaterial();
                InvokePrintingError(PrintingErrorEnum.NoMaterial);
                throw new LanrotorException("No material, printer not ready.");
            }
            if (dSResponse.Status.ScissorsError)
            {
                ExceptionCallback?.OnScissorsError();
                InvokePrintingError(PrintingErrorEnum.ScissorsError);
                throw new LanrotorException("Scissors Error, printer not ready.");
            }
        }

        public bool IsCutByManual()
        {
            // Ordinal prefix match of the printer Name against each entry in
            // Global.PRINTER_TYPES_MANUAL_CUT. For example, a Name "P1-200" matches an entry "P1"
            // and returns true; if no entry matches, the result is false.
            foreach (string p in Global.PRINTER_TYPES_MANUAL_CUT)
            {
                if (Name.StartsWith(p, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only raises CancelEvent with null arguments; Suspended and the connection are left
        /// untouched.
        /// </summary>
        public void CancelPrinting()
        {
            CancelEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Clears the pause and lets a suspended print go on.
        /// </summary>
        public void ContinuePrinting()
        {
            // Suspended is cleared before ContinueEvent fires, so handlers already see the printer
            // as not suspended.
            Suspended = false;
            ContinueEvent?.Invoke(this, null);
        }

        public string GetMaterialArticleNumber()
        {
            // Sends a GA command synchronously over the connection module; a non-null response is
            // parsed for the article number, and a null response makes the method return null.
            GeneralCommand gCommand = new GeneralCommand(CommandConstant.COMMAND_GA);
            LanroTorResponse response = gCommand.execute(_connectionModule);
            if (response != null)
            {
                GAResponse gAResponse = response.GAResponseParse();
                return gAResponse.ArticleNumber;
            }
            return null;
        }
    }
}
