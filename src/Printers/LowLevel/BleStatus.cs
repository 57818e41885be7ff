/*
 * Status tree for a BLE printer whose notification requests are served by an advertisement scanner
 * held on the BleModule. SetNotify returns false, and StopScan does nothing, when the printer's
 * connection module is not a BleModule.
 */
using System;
using System.Collections.Concurrent;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class BleStatus : LanrotorAbstractStatus
    {
        public BleStatus(LanrotorAbstractPrinter printer) : base(printer)
        {
        }

        /// <summary>
        /// Returns false when the id names no node, the module is not a BleModule, or updating or
        /// starting the scanner throws; exceptions are logged, not rethrown.
        /// </summary>
        public override bool SetNotify(string id, bool notify)
        {
            //先获取状态标记
            StatusNodeBuilder node = FindNodeById(id);
            if (node != null)
            {
                BleModule bleModule = Printer.ConnectionModule as BleModule;
                if (bleModule != null)
                {
                    // Locking the module serialises concurrent SetNotify calls, so two callers
                    // cannot each create and start a scanner.
                    lock (bleModule)
                    {
                        //未开启扫描
                        if (bleModule.AdScanner == null || !bleModule.AdScanner.Scanning)
                        {
                            try
                            {
                                // A new scanner starts with an empty notify set, so entries held
                                // by an earlier, stopped scanner are not carried over. A null
                                // Printer throws here and is logged.
                                bleModule.AdScanner = new BleScanner(this, bleModule.Printer.Name);
                                bleModule.AdScanner.UpdateNotifiableNodes(id, node, notify, bleModule.AdScanner.Status, bleModule.AdScanner.NotifyNodes);
                                bleModule.AdScanner.StartScan();
                                // Set after StartScan because StartScan only acts while Scanning
                                // is false.
                                bleModule.AdScanner.Scanning = true;
                                return true;
                            }
                            catch (Exception e)
                            {
                                Logger.Error("" + e);
                                return false;
                            }
                        }
                        //已开启扫描
                        else
                        {
                            try
                            {
                                bleModule.AdScanner.UpdateNotifiableNodes(id, node, notify, bleModule.AdScanner.Status, bleModule.AdScanner.NotifyNodes);
                                return true;
                            }
                            catch (Exception e)
                            {
                                Logger.Error("" + e);
                                return false;
                            }
                        }
                    }
                }
                else { return false; }
            }
            return false;
        }

        public void StopScan()
        {
            BleModule bleModule = Printer.ConnectionModule as BleModule;
            if (bleModule != null && bleModule.AdScanner != null && bleModule.AdScanner.Scanning)
            {
                try
                {
                    bleModule.AdScanner.StopScan();
                    // Cleared after StopScan because BleScanner.StopScan only acts while Scanning
                    // is true; this method does not take the module lock.
                    bleModule.AdScanner.Scanning = false;
                }
                catch (Exception e)
                {
                    Logger.Error("" + e);
                }
            }
        }
    }
}
