/*
 * Queues commands and sends them in order to a connection module on a background task, reporting
 * start, progress, errors, cancellation and completion through the printer's callback. Callers add
 * commands with AddCommand or AddCommandQueue and then await one of three Execute variants. Each
 * variant snapshots the queue and runs every non-null entry; in its finally block it unhooks its
 * handlers, calls the printer's CancelPrinting and empties the queue with Clear. One
 * CancellationTokenSource is shared with the connection module and is cancelled from the printer's
 * CancelEvent. A suspension blocks the worker until the printer's ContinueEvent fires or the token
 * is cancelled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Utils;
using ThreadState = System.Threading.ThreadState;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    internal class CommandSequenceClient
    {
        /// <summary>
        /// _cts and _token are created only in the constructors and never replaced. Once cancelled,
        /// the same instance keeps a cancelled token for every later run.
        /// </summary>
        private readonly CancellationTokenSource _cts;
      

        /// <summary>
        /// The printer whose Suspended flag, events and callback drive each run. Only the
        /// one-argument constructor sets it; the parameterless constructor leaves it null.
        /// </summary>
        private LanrotorAbstractPrinter lanrotorAbstractPrinter;

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int PostMessage(int hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Process-wide instance built with the parameterless constructor and returned by
        /// GetGlobalCommandSequenceClient.
        /// </summary>
        private static CommandSequenceClient _instance = new CommandSequenceClient();
        private const int WM_TXT = 0x0060;

        private const string timeFormat = "MM/dd/yyyy HH:mm:ss:fff";
        /// <summary>
        /// _commandTotalCount counts AddCommand calls since the last Clear. _commandOKCount is
        /// overwritten with the 1-based index of the last finished command, and the two together
        /// give the progress ratio.
        /// </summary>
        private int _commandOKCount { get; set; }
        private int _commandTotalCount { get; set; }
        /// <summary>
        /// Commands wait here in FIFO order until a run takes a snapshot of them. Clear drains the
        /// queue after every run.
        /// </summary>
        private readonly ConcurrentQueue<AbstractCommand> _commandQueue = new ConcurrentQueue<AbstractCommand>();
        /// <summary>
        /// Auto-reset, so each Set releases exactly one wait; it is reset before each suspension,
        /// so a Set from an earlier resume does not let a later suspension pass.
        /// </summary>
        private readonly EventWaitHandle _suspendWait = new AutoResetEvent(false);
        /// <summary>
        /// Starts as CancellationToken.None and is replaced with _cts.Token in both constructors.
        /// </summary>
        private readonly CancellationToken _token = CancellationToken.None;
        private IntPtr hWnd = new IntPtr(0);
        public CommandSequenceClient()
        {
            _cts = new CancellationTokenSource();
            _token = _cts.Token;
            // Finds a top-level window by title alone, because a null class name matches any
            // class.
            hWnd = FindWindow(null, "XT3000_USB_TestTool");
        }

        public CommandSequenceClient(LanrotorAbstractPrinter lanrotorAbstractPrinter)
        {
            this.lanrotorAbstractPrinter = lanrotorAbstractPrinter;

            _cts = new CancellationTokenSource();
            _token = _cts.Token;


            hWnd = FindWindow(null, "XT3000_USB_TestTool");
        }

        /// <summary>
        /// Returns the same shared instance on every call, whereas GetCommandSequenceClient builds
        /// a new client per call.
        /// </summary>
        public static CommandSequenceClient GetGlobalCommandSequenceClient()
        {
            return _instance;
        }

        public static CommandSequenceClient GetCommandSequenceClient(LanrotorAbstractPrinter lanrotorAbstractPrinter)
        {
            return new CommandSequenceClient(lanrotorAbstractPrinter);
        }

        /// <summary>
        /// Enqueues each command of the given queue in enumeration order, under a lock on this
        /// instance. AddCommand takes the same lock again, which works because Monitor locks are
        /// re-entrant. Enumerating the source queue does not dequeue from it.
        /// </summary>
        public CommandSequenceClient AddCommandQueue(ConcurrentQueue<AbstractCommand> commands)
        {
            lock (this)
            {
                foreach (var command in commands)
                {
                    AddCommand(command);
                }
            }

            return this;
        }

        public void Clear()
        {

            // Locks the printer, which is the same object the loops lock while writing
            // _commandOKCount. It resets both counters and then dequeues until the queue is empty.
            lock (lanrotorAbstractPrinter)
            {

                _commandTotalCount = 0;
                _commandOKCount = 0;
                AbstractCommand c = null;
                while (_commandQueue.TryDequeue(out c))
                {
                }

            }

        }
        /// <summary>
        /// The enqueue and the total increment happen together under a lock on this instance, so
        /// the total tracks the queued count when several threads add at once.
        /// </summary>
        public CommandSequenceClient AddCommand(AbstractCommand abstractCommand)
        {
            lock (this)
            {
                _commandQueue.Enqueue(abstractCommand);
                _commandTotalCount++;
            }

            return this;
        }

        public int GetPrintingProgress()
        {
            // Percentage of commands finished, truncated toward zero. Multiplying by 1.0 first
            // makes the division floating-point: with 3 of 7 done, 3 * 1.0 / 7 * 100 is about
            // 42.86 and the cast gives 42.
            return (int)(_commandOKCount * 1.0 / _commandTotalCount * 100);
        }

        /// <summary>
        /// Sends every queued command with execute, which returns a response per command. A null
        /// response ends the run with a command-timeout error and no success report. PrintStart
        /// fires before the task is even scheduled.
        /// </summary>
        public async Task Execute(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            lanrotorAbstractPrinter.PrinterCallback?.PrintStart();
            // Giving the connection module this client's source and token lets a cancel stop its
            // sends together with the loop.
            lanrotorAbstractConnectionModule.Cts = _cts;
            lanrotorAbstractConnectionModule.Token = _token;
            // Because _token is passed to Task.Run, the body never starts if cancellation was
            // already requested. The awaited task then ends as cancelled and the caller receives
            // PrintCanceled.
            var printTask = Task.Run(() =>
            {
                try
                {
                    CheckAndCancelPrint();

                    // Hooked before the loop, so a cancel request from the printer cancels _cts at
                    // any point, including during a suspension wait. The handler is removed in
                    // finally.
                    lanrotorAbstractPrinter.CancelEvent += CancelPrinting;


                    // Copies the queue into a list so the loop indexes a fixed snapshot. Commands
                    // added while it runs are not sent, and Clear drains them in finally.
                    List<AbstractCommand> commandsList = new List<AbstractCommand>();

                    foreach (var command in _commandQueue)
                    {
                        commandsList.Add(command);
                    }
                    int count = commandsList.Count;
                    Logger.Info("Command Total Count:" + count);
                    for (int i = 0; i < count; i++)
                    {
                        Logger.Info(string.Format("Start to send {0} th request to printer", i + 1));

                        AbstractCommand currentCmd = commandsList[i];
                        // Checked before each command, so a cancel takes effect between commands
                        // instead of only at the end.
                        CheckAndCancelPrint();


                        // Suspension is tested only before each command, so a command already
                        // being sent completes first.
                        if (lanrotorAbstractPrinter.Suspended)
                        {


                            Logger.Info("Suspend the printing.");
                            // Subscribed only while this suspension waits, so each resume event
                            // runs ContinuePrint once.
                            _suspendWait.Reset();
                            // Subscribed before the wait starts, so a resume raised after this
                            // point releases the wait.
                            lanrotorAbstractPrinter.ContinueEvent += ContinuePrint;
                            // Blocks this worker thread until ContinuePrint sets the event or the
                            // job is cancelled.
                            WaitHandle.WaitAny(new[] { _suspendWait, _token.WaitHandle });
                            // Unsubscribed straight after the wait, so a resume raised outside a
                            // suspension does not set the event.
                            lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                            // If the wait ended because of the token, this throws and leaves the
                            // loop. Otherwise the current command is sent as usual.
                            CheckAndCancelPrint();
                        }
                        // Only a null entry from the queue is skipped.
                        if (currentCmd != null)
                        {
                            // Blocks until the connection module returns. The response is checked
                            // here only for null.
                            LanroTorResponse ret = currentCmd.execute(lanrotorAbstractConnectionModule);
                            // Also checked after each send, so a cancel that arrives during a
                            // command stops the run before progress is reported.
                            CheckAndCancelPrint();
                            if (ret == null)
                            {

                                Logger.Error("Response is null, cancel printing");

                                lanrotorAbstractPrinter.InvokePrintingError(PrintingErrorEnum.CommandTimeoutError);


                                // Ends the task body from inside try: finally still runs, but no
                                // PrintOver call happens on this path.
                                return;
                            }


                            lock (lanrotorAbstractPrinter)
                            {
                                // Progress uses the 1-based index rather than a count of
                                // successes, so skipped null entries before it are counted too.
                                // For example, finishing the 4th of 10 reports 40%.
                                _commandOKCount = i + 1;

                                Logger.Info("Command Send Finished Count:" + _commandOKCount);
                                Logger.Info("Command Total Count:" + _commandTotalCount);
                                Logger.Info("Print Progress:" + GetPrintingProgress() + "%");
                                // The progress callback runs while the printer lock is held.
                                lanrotorAbstractPrinter.PrinterCallback?.PrintProgressUpdate(GetPrintingProgress());
                            }
                        }

                    }

                }
                catch (LanrotorException ex)
                {
                    // A command error ends the run with a failed PrintOver carrying the exception,
                    // and finally still cleans up.
                    Logger.Error("Printing Occurs Error, exit print:" + ex);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                catch (TimeoutException ex)
                {
                    // A timeout reports the printing error and a failed PrintOver, then asks the
                    // printer to cancel.
                    lanrotorAbstractPrinter.InvokePrintingError(PrintingErrorEnum.CommandTimeoutError);

                    Logger.Error("Error:Command Timeout, cancel print");
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);

                    lanrotorAbstractPrinter.CancelPrinting();
                    // Throws only if the token is cancelled at this point.
                    CheckAndCancelPrint();
                }
                catch (OperationCanceledException)
                {
                    // Rethrown so the task ends as Canceled, because the exception carries the
                    // token given to Task.Run. The awaiting code then reports PrintCanceled
                    // instead of an error.
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Other Error in Printing, exit print:" + ex);
                    // Like a null response, the return still runs finally and skips the success
                    // report after it.
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                finally
                {
                    // Removes both handlers on every exit path. Removing ContinuePrint when it is
                    // not subscribed has no effect.
                    lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                    lanrotorAbstractPrinter.CancelEvent -= CancelPrinting;
                    // The printer's CancelPrinting and Clear run on every exit, success included,
                    // so each run leaves an empty queue and zeroed counters.
                    lanrotorAbstractPrinter.CancelPrinting();

                    Clear();
                }

                // Reached when the try block ends without a return or a rethrow.
                Logger.Info("Print Success.");
                lanrotorAbstractPrinter.PrinterCallback?.PrintOver(true, null);
            }, _token);

            try
            {
                Logger.Info("About to wait for the print to complete...");
                // Awaiting turns a cancelled task into OperationCanceledException, which is
                // reported as PrintCanceled.
                await printTask;
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Printing has been canceled");
                lanrotorAbstractPrinter.PrinterCallback?.PrintCanceled();
            }

            // Logs the final task state, such as RanToCompletion or Canceled.
            Logger.Info("Print Task status is now:" + printTask.Status);
        }

        /// <summary>
        /// Same flow as Execute, with two differences. Commands named by the UDR and UDI constants
        /// are sent with executeForUpgradeFirmware. Each response is also routed to a firmware
        /// callback by command name before progress is reported.
        /// </summary>
        public async Task ExecuteForUpgradeFirmware(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            lanrotorAbstractPrinter.PrinterCallback?.PrintStart();
            lanrotorAbstractConnectionModule.Cts = _cts;
            lanrotorAbstractConnectionModule.Token = _token;
            var printTask = Task.Run(() =>
            {
                try
                {
                    CheckAndCancelPrint();

                    lanrotorAbstractPrinter.CancelEvent += CancelPrinting;


                    List<AbstractCommand> commandsList = new List<AbstractCommand>();

                    foreach (var command in _commandQueue)
                    {
                        commandsList.Add(command);
                    }
                    int count = commandsList.Count;
                    Logger.Info("Command Total Count:" + count);
                    for (int i = 0; i < count; i++)
                    {
                        Logger.Info(string.Format("Start to send {0} th request to printer", i + 1));

                        AbstractCommand currentCmd = commandsList[i];
                        CheckAndCancelPrint();

                        if (lanrotorAbstractPrinter.Suspended)
                        {


                            Logger.Info("Suspend the printing.");
                            _suspendWait.Reset();
                            lanrotorAbstractPrinter.ContinueEvent += ContinuePrint;
                            WaitHandle.WaitAny(new[] { _suspendWait, _token.WaitHandle });
                            lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                            CheckAndCancelPrint();
                        }
                        if (currentCmd != null)
                        {

                            LanroTorResponse ret = null;
                            // Only these two names use the firmware send path. Every other
                            // command, including UDS and the package end command, goes through
                            // execute.
                            if (currentCmd.Name == CommandConstant.XT_COMMAND_UP_FIRMWARE_UDR || currentCmd.Name == CommandConstant.XT_COMMAND_UP_FIRMWARE_UDI)
                            {
                                ret = currentCmd.executeForUpgradeFirmware(lanrotorAbstractConnectionModule);

                            }
                            else
                            {
                                ret = currentCmd.execute(lanrotorAbstractConnectionModule);
                            }
                            
                            CheckAndCancelPrint();
                            if (ret == null)
                            {

                                Logger.Error("Response is null, cancel printing");

                                lanrotorAbstractPrinter.InvokePrintingError(PrintingErrorEnum.CommandTimeoutError);


                                return;
                            }
                            // Routes each response by command name. Names not listed here only
                            // update progress.
                            switch (currentCmd.Name)
                            {
                                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDR:
                                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDI:
                                    string cmdType = ret.GetFirmwareUpgradeResponseCmdType();
                                    if (!string.IsNullOrEmpty(cmdType))
                                    {
                                        switch (cmdType)
                                        {
                                            case "R":
                                                lanrotorAbstractPrinter.PrinterCallback?.firmwareUpgradeGetVersion(true, ret);
                                                break;
                                            case "I":
                                                lanrotorAbstractPrinter.PrinterCallback?.firmwareUpgradeCheckUpgrade(true, ret);
                                                break;
                                        }
                                    }
                                    break;
                                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDS:
                                    lanrotorAbstractPrinter.PrinterCallback?.firmwareUpgradeRestartExecute(true, ret);
                                    break;
                                case CommandConstant.XT_COMMAND_UP_FIRMWARE_UDD_PRINT_END:
                                    lanrotorAbstractPrinter.PrinterCallback?.firmwareUpgradePackageExecute(true, ret);
                                    break;
                            }


                            lock (lanrotorAbstractPrinter)
                            {
                                _commandOKCount = i + 1;

                                Logger.Info("Command Send Finished Count:" + _commandOKCount);
                                Logger.Info("Command Total Count:" + _commandTotalCount);
                                Logger.Info("Print Progress:" + GetPrintingProgress() + "%");
                                lanrotorAbstractPrinter.PrinterCallback?.PrintProgressUpdate(GetPrintingProgress());
                            }
                        }

                    }

                }
                catch (LanrotorException ex)
                {
                    Logger.Error("Printing Occurs Error, exit print:" + ex);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                catch (TimeoutException ex)
                {
                    lanrotorAbstractPrinter.InvokePrintingError(PrintingErrorEnum.CommandTimeoutError);

                    Logger.Error("Error:Command Timeout, cancel print");
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);

                    lanrotorAbstractPrinter.CancelPrinting();
                    CheckAndCancelPrint();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Other Error in Printing, exit print:" + ex);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                finally
                {
                    lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                    lanrotorAbstractPrinter.CancelEvent -= CancelPrinting;
                    lanrotorAbstractPrinter.CancelPrinting();

                    Clear();
                }

                Logger.Info("Print Success.");
                lanrotorAbstractPrinter.PrinterCallback?.PrintOver(true, null);
            }, _token);

            try
            {
                Logger.Info("About to wait for the print to complete...");
                await printTask;
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Printing has been canceled");
                lanrotorAbstractPrinter.PrinterCallback?.PrintCanceled();
            }

            Logger.Info("Print Task status is now:" + printTask.Status);
        }

        /// <summary>
        /// Same flow as Execute, but each command is sent with executeForNoRead and no response is
        /// read. There is therefore no null-response stop, and progress advances as soon as a send
        /// returns.
        /// </summary>
        public async Task ExecuteForNoRead(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            lanrotorAbstractPrinter.PrinterCallback?.PrintStart();
            lanrotorAbstractConnectionModule.Cts = _cts;
            lanrotorAbstractConnectionModule.Token = _token;
            var printTask = Task.Run(() =>
            {
                try
                {
                    CheckAndCancelPrint();

                    lanrotorAbstractPrinter.CancelEvent += CancelPrinting;


                    List<AbstractCommand> commandsList = new List<AbstractCommand>();

                    foreach (var command in _commandQueue)
                    {
                        commandsList.Add(command);
                    }
                    int count = commandsList.Count;
                    Logger.Info("Command Total Count:" + count);
                    for (int i = 0; i < count; i++)
                    {
                        Logger.Info(string.Format("Start to send {0} th request to printer", i + 1));

                        AbstractCommand currentCmd = commandsList[i];
                        CheckAndCancelPrint();

                        if (lanrotorAbstractPrinter.Suspended)
                        {


                            Logger.Info("Suspend the printing.");
                            _suspendWait.Reset();
                            lanrotorAbstractPrinter.ContinueEvent += ContinuePrint;
                            WaitHandle.WaitAny(new[] { _suspendWait, _token.WaitHandle });
                            lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                            CheckAndCancelPrint();
                        }
                        if (currentCmd != null)
                        {
                            currentCmd.executeForNoRead(lanrotorAbstractConnectionModule);
                            CheckAndCancelPrint();
                            lock (lanrotorAbstractPrinter)
                            {
                                _commandOKCount = i + 1;

                                Logger.Info("Command Send Finished Count:" + _commandOKCount);
                                Logger.Info("Command Total Count:" + _commandTotalCount);
                                Logger.Info("Print Progress:" + GetPrintingProgress() + "%");
                                lanrotorAbstractPrinter.PrinterCallback?.PrintProgressUpdate(GetPrintingProgress());
                            }
                        }

                    }

                }
                catch (LanrotorException ex)
                {
                    Logger.Error("Printing Occurs Error, exit print:" + ex);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                catch (TimeoutException)
                {
                    // Unlike the other two variants, a timeout here calls no PrintOver. It only
                    // reports the printing error and asks the printer to cancel.
                    lanrotorAbstractPrinter.InvokePrintingError(PrintingErrorEnum.CommandTimeoutError);
                    Logger.Error("Error:Command Timeout, cancel print");
                    lanrotorAbstractPrinter.CancelPrinting();
                    CheckAndCancelPrint();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Error("Other Error in Printing, exit print:" + ex);
                    lanrotorAbstractPrinter.PrinterCallback?.PrintOver(false, ex);
                    return;
                }
                finally
                {
                    lanrotorAbstractPrinter.ContinueEvent -= ContinuePrint;
                    lanrotorAbstractPrinter.CancelEvent -= CancelPrinting;
                    lanrotorAbstractPrinter.CancelPrinting();

                    Clear();
                }

                Logger.Info("Print Success.");
                lanrotorAbstractPrinter.PrinterCallback?.PrintOver(true, null);
            }, _token);

            try
            {
                Logger.Info("About to wait for the print to complete...");
                await printTask;
            }
            catch (OperationCanceledException)
            {
                Logger.Info("Printing has been canceled");
                lanrotorAbstractPrinter.PrinterCallback?.PrintCanceled();
            }

            Logger.Info("Print Task status is now:" + printTask.Status);
        }

        /// <summary>
        /// Joins two SG parameter blocks into a single SG command at origin 0,0. W and H are
        /// decoded from four ASCII bytes each. Width comes from the first block, the heights are
        /// added, and the data bytes are concatenated first then second; heights 100 and 50 give
        /// 150.
        /// </summary>
        private AbstractCommand MergeCommands(SGParameterData currentCmd, SGParameterData nextCmd)
        {
            int w = DataTransferHelper.ConvertFourASCIIBytesToDecimal(currentCmd.W);
            int currentH = DataTransferHelper.ConvertFourASCIIBytesToDecimal(currentCmd.H);
            int nextH = DataTransferHelper.ConvertFourASCIIBytesToDecimal(nextCmd.H);
            byte[] mergeBytes = new byte[currentCmd.DATA.Length + nextCmd.DATA.Length];
            currentCmd.DATA.CopyTo(mergeBytes, 0);
            nextCmd.DATA.CopyTo(mergeBytes, currentCmd.DATA.Length);
            return ParameterizedCommandBuilder.SGCommandBuilder(0, 0, w, currentH + nextH, mergeBytes);
        }

        /// <summary>
        /// Throws OperationCanceledException carrying _token once cancellation has been requested,
        /// and otherwise returns.
        /// </summary>
        private void CheckAndCancelPrint()
        {
            if (_token.IsCancellationRequested)
            {
                _token.ThrowIfCancellationRequested();
            }
        }
        /// <summary>
        /// 停止任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelPrinting(object sender, EventArgs e)
        {
            // Runs from the printer's CancelEvent. Cancelling _cts releases a suspension wait and
            // makes the next check throw.
            _cts?.Cancel();
        }

        /// <summary>
        /// 继续打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ContinuePrint(object sender, EventArgs eventArgs)
        {
            // Releases the waiting loop; it is subscribed only while a suspension waits.
            _suspendWait.Set();
            Logger.Info("Continue the printing.");
        }
    }
}
