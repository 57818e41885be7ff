/*
 * Drives the library end to end from a console. Discovery runs on its own and reports back through
 * events, while Main blocks on a ManualResetEventSlim that the completion handler sets right after
 * it stores the first printer in the captured local. Main then attaches its console handlers,
 * connects, waits for one ZPL job and disconnects. It returns 1 when no printer was found or the
 * connection did not come up, and 0 otherwise.
 */
using System;
using System.Threading;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.Printers;

namespace Example
{
    /// <summary>
    /// Finds a printer over USB, connects, prints a short ZPL label and disconnects, printing each
    /// event and callback on the way.
    /// </summary>
    internal class Program
    {
        private class PrintCallback : IPrinterCallback
        {
            public void PrintStart() => Console.WriteLine("PrintStart");
            public void PrintProgressUpdate(int progress) => Console.WriteLine("PrintProgressUpdate " + progress);
            public void PrintOver(bool success, Exception exception) => Console.WriteLine("PrintOver " + success + " " + exception?.Message);
            public void PrintCanceled() => Console.WriteLine("PrintCanceled");
            public void firmwareUpgradeGetVersion(bool success, LanroTorResponse response) => Console.WriteLine("firmwareUpgradeGetVersion " + success);
            public void firmwareUpgradeCheckUpgrade(bool success, LanroTorResponse response) => Console.WriteLine("firmwareUpgradeCheckUpgrade " + success);
            public void firmwareUpgradeRestartExecute(bool success, LanroTorResponse response) => Console.WriteLine("firmwareUpgradeRestartExecute " + success);
            public void firmwareUpgradePackageExecute(bool success, LanroTorResponse response) => Console.WriteLine("firmwareUpgradePackageExecute " + success);
        }

        private static int Main()
        {
            // Written by the completion handler and read by Main after the wait; it stays null
            // when the list is empty or when completion does not arrive within the wait.
            LanrotorAbstractPrinter printer = null;
            var completed = new ManualResetEventSlim();
            var discovery = new DiscoveryManager(DiscoveryManager.DiscoverMode.USB);
            discovery.OnDiscoveryStart += (s, m) => Console.WriteLine("OnDiscoveryStart " + m.GetType().Name);
            discovery.OnDiscovered += (s, e) => Console.WriteLine("OnDiscovered " + e.Printer);
            discovery.OnDiscoveryStop += (s, m) => Console.WriteLine("OnDiscoveryStop " + m.GetType().Name);
            discovery.OnDiscoveredCompleted += (s, e) =>
            {
                Console.WriteLine("OnDiscoveredCompleted " + e.PrinterList.Count + " printer(s) over " + e.ConnectionTypeEnum);
                printer = e.PrinterList.Count > 0 ? e.PrinterList[0] : null;
                completed.Set();
            };
            discovery.StartDiscovery();
            // The boolean that Wait returns is ignored; the null check below covers both a
            // ten-second timeout and an empty printer list.
            completed.Wait(TimeSpan.FromSeconds(10));
            if (printer == null)
            {
                Console.WriteLine("No printer found.");
                return 1;
            }

            // The callback and handlers are attached before StartConnect so that events raised
            // while connecting are not missed.
            printer.PrinterCallback = new PrintCallback();
            printer.OnPrintingError += (s, e) => Console.WriteLine("OnPrintingError " + e.Error);
            printer.ConnectionStatusChanged += (s, e) => Console.WriteLine("ConnectionStatusChanged, connected: " + printer.IsConnected);
            printer.ConnectionModule.ConnectedCallback += (s, p) => Console.WriteLine("ConnectedCallback " + p.Name);
            printer.ConnectionModule.ConnectFailed += (s, p) => Console.WriteLine("ConnectFailed " + p.Name);
            printer.ConnectionModule.DisconnectedCallback += (s, p) => Console.WriteLine("DisconnectedCallback " + p.Name);
            printer.StartConnect();
            if (!printer.IsConnected)
            {
                return 1;
            }

            // Wait blocks until the print task ends, so Disconnect does not run while the label is
            // still being sent; a faulted task rethrows here as an AggregateException.
            printer.XTPrintZPLCommand("^XA^FO50,50^A0N,40,40^FDHello label^FS^XZ").Wait();
            printer.Disconnect();
            return 0;
        }
    }
}
