/*
 * Helpers shared by the device tests: a Recorder that turns each printer and exception callback
 * into a string, and helpers that discover and connect a printer, poll for a condition and read
 * back what the shared SimulatedPrinter.Instance received. A test connects through
 * ConnectedUsbPrinter or ConnectedBlePrinter, runs a job, then reads Recorder.Calls and
 * SessionFrames. Both connect helpers clear the device's received frames, so SessionFrames holds
 * only the frames sent after connecting. Tests run one at a time, as the assembly attribute below
 * sets, because they all change state on that single device.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SimulatedDevice;
using Xunit;
using XT3000PrinterLibrary.Commands.CommonCommand;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.Printers;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// Records the callbacks a caller gets, in order.
    /// </summary>
    internal class Recorder : IPrinterCallback, IExceptionCallback
    {
        /// <summary>
        /// Callbacks arrive on the job's thread while the test thread reads, hence a concurrent
        /// queue; entries look like "Progress:33" or "PrintOver:True:null".
        /// </summary>
        public readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();
        /// <summary>
        /// Only the four firmware callbacks fill this, so Responses.Last() is the latest firmware
        /// answer.
        /// </summary>
        public readonly ConcurrentQueue<LanroTorResponse> Responses = new ConcurrentQueue<LanroTorResponse>();

        /// <summary>
        /// Runs on the job's thread after each call is recorded, as a caller's own code would.
        /// </summary>
        public Action<string> OnCall;

        /// <summary>
        /// The call is queued before OnCall runs, so a call whose OnCall throws is still recorded
        /// and the exception reaches the library code that made the callback.
        /// </summary>
        private void Add(string call)
        {
            Calls.Enqueue(call);
            OnCall?.Invoke(call);
        }

        /// <summary>
        /// The response is queued before the call string, so once a test sees the call its response
        /// is already in Responses.
        /// </summary>
        private void Add(string call, LanroTorResponse response)
        {
            Responses.Enqueue(response);
            Add(call);
        }

        public void PrintStart() => Add("PrintStart");
        public void PrintProgressUpdate(int progress) => Add("Progress:" + progress);
        /// <summary>
        /// bool prints as True or False; for example, PrintOver(false, new
        /// InvalidOperationException()) records "PrintOver:False:InvalidOperationException".
        /// </summary>
        public void PrintOver(bool success, Exception exception) => Add("PrintOver:" + success + ":" + (exception == null ? "null" : exception.GetType().Name));
        public void PrintCanceled() => Add("PrintCanceled");
        public void firmwareUpgradeGetVersion(bool success, LanroTorResponse response) => Add("GetVersion:" + success, response);
        public void firmwareUpgradeCheckUpgrade(bool success, LanroTorResponse response) => Add("CheckUpgrade:" + success, response);
        public void firmwareUpgradeRestartExecute(bool success, LanroTorResponse response) => Add("Restart:" + success, response);
        public void firmwareUpgradePackageExecute(bool success, LanroTorResponse response) => Add("Package:" + success, response);
        public void OnInvalidMaterial() => Add("OnInvalidMaterial");
        public void OnNoMaterial() => Add("OnNoMaterial");
        public void OnScissorsError() => Add("OnScissorsError");
        public void OnCabinOpen() => Add("OnCabinOpen");
        public void OnCancelPrint() => Add("OnCancelPrint");
        public void OnPrintDataValidationError() => Add("OnPrintDataValidationError");
        /// <summary>
        /// The lengths and counts are dropped; only the callback name is recorded, as for the other
        /// error callbacks.
        /// </summary>
        public void OnMaterialLengthInsufficient(float materialLengthLeft, float lengthNeeded) => Add("OnMaterialLengthInsufficient");
        public void OnMaterialCountInsufficient(int materialCountLeft, int countNeeded) => Add("OnMaterialCountInsufficient");
        public void OnMaterialTypeError() => Add("OnMaterialTypeError");
        public void OnCommandTimeoutError(string CommandName) => Add("OnCommandTimeoutError");
        public void OnHandShakeError() => Add("OnHandShakeError");
    }

    internal static class Support
    {
        public static SimulatedPrinter Device => SimulatedPrinter.Instance;

        /// <summary>
        /// Checks the condition before sleeping, so a condition that already holds returns true at
        /// once; otherwise it polls every 20 ms and returns false once the deadline (10 s by
        /// default) has passed.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Runs a discovery as a caller does and returns what OnDiscoveredCompleted lists.
        /// </summary>
        public static List<LanrotorAbstractPrinter> Discover(DiscoveryManager.DiscoverMode mode, List<LanrotorAbstractPrinter> discovered = null)
        {
            List<LanrotorAbstractPrinter> found = null;
            var manager = new DiscoveryManager(mode);
            manager.OnDiscovered += (s, e) => discovered?.Add(e.Printer);
            // A copy is kept, so later changes to the event's list leave the returned list as it
            // was.
            manager.OnDiscoveredCompleted += (s, e) => found = new List<LanrotorAbstractPrinter>(e.PrinterList);
            manager.StartDiscovery();
            Assert.True(WaitUntil(() => found != null), "discovery did not complete");
            return found;
        }

        public static LanrotorAbstractPrinter ConnectedUsbPrinter(Recorder recorder)
        {
            // Single throws unless discovery found exactly one printer.
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.USB).Single();
            printer.PrinterCallback = recorder;
            printer.StartConnect();
            // Checked at once without waiting, unlike the BLE connect below.
            Assert.True(printer.IsConnected);
            // Clears the frames sent while connecting, so SessionFrames shows only the job's
            // frames.
            Device.ClearReceivedFrames();
            return printer;
        }

        public static LanrotorAbstractPrinter ConnectedBlePrinter(Recorder recorder)
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.BLE).Single();
            printer.PrinterCallback = recorder;
            printer.StartConnect();
            // BLE connects in the background, so this waits until the printer is connected and its
            // MTU reads 185.
            Assert.True(WaitUntil(() => printer.IsConnected && printer.ConnectionModule.MTU == 185), "BLE connection not set up");
            Device.ClearReceivedFrames();
            return printer;
        }

        public static void DisconnectBle(LanrotorAbstractPrinter printer)
        {
            printer.Disconnect();
            Assert.True(WaitUntil(() => !printer.IsConnected));
        }

        /// <summary>
        /// The session frames the printer received, as type letter and unescaped format text.
        /// </summary>
        public static List<(char Type, string Format)> SessionFrames()
        {
            // Keeps only frames whose first byte is 0x01 and takes the frame type letter from byte
            // 7; a missing format becomes an empty string.
            return Device.ReceivedFrames.Where(f => f[0] == 0x01).Select(f =>
            {
                byte[] format = new ResponseTransactionPackage(f).getFormat() ?? new byte[0];
                var bytes = new List<byte>();
                for (int i = 0; i < format.Length; i++)
                {
                    // 0x1A escapes the next byte, which is decoded by subtracting 0x40, so the
                    // pair 1A 4A becomes 0A; ++i consumes both bytes of the pair.
                    bytes.Add(format[i] == 0x1A ? (byte)(format[++i] - 0x40) : format[i]);
                }
                return ((char)f[7], Encoding.ASCII.GetString(bytes.ToArray()));
            }).ToList();
        }

        /// <summary>
        /// Two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("X2")));
    }
}
