/*
 * Connection module for a BLE printer that forwards connect, disconnect and command calls to a
 * BleManager. It carries the discovery result, the printer it serves and the advertisement scanner
 * that BleStatus creates. It is also the lock object BleStatus uses when it replaces or updates
 * that scanner.
 */
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.Printers;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class BleModule : LanrotorAbstractConnectionModule
    {
        public BleDiscoveryResult DiscoveryResult { get; set; }
        public BlePrinter Printer { get; set; }

        /// <summary>
        /// Read by IsConnected but never written by this class; being volatile, a write from
        /// another thread is seen by readers at once.
        /// </summary>
        public volatile bool ConnectedSate = false;

        private BleManager bleManager;

        public override bool IsConnected
        {
            get { return ConnectedSate; }
        }

        public override bool IsConnectionStateChanging => throw new System.NotImplementedException();

        public override bool IsBusy => throw new System.NotImplementedException();

        /// <summary>
        /// BleStatus.SetNotify replaces this whenever no scan is running.
        /// </summary>
        public BleScanner AdScanner { get; set; }

        public BleModule(BleDiscoveryResult bleDiscoveryResult, BleManager bleManager)
        {
            DiscoveryResult = bleDiscoveryResult;
            this.bleManager = bleManager;
        }

        public override void StartConnect()
        {
            bleManager.StartConnect(this);
        }

        public override void DisConnect()
        {
            bleManager.DisConnect();
        }

        /// <summary>
        /// The null-conditional call returns null when no manager is set; BleManager decides how
        /// the reply is read.
        /// </summary>
        public override LanroTorResponse SendCommand(AbstractCommand command)
        {
            return bleManager?.SendCommand(command);
        }

        public override LanroTorResponse SendParameterCommand(AbstractCommand command)
        {
            return bleManager?.SendParameterCommand(command);
        }

        /// <summary>
        /// Returns the printer's second reply, the S package that follows the acknowledgement.
        /// </summary>
        public override LanroTorResponse SendUpgradeFirmwareCommand(AbstractCommand command)
        {
            return bleManager?.SendUpgradeFirmwareCommand(command);
        }

        /// <summary>
        /// Writes without waiting for a reply; always null.
        /// </summary>
        public override LanroTorResponse SendNoReadCommand(AbstractCommand command)
        {
            return bleManager?.SendNoReadCommand(command);
        }

        /// <summary>
        /// Sends nothing on this path and always returns null.
        /// </summary>
        public override LanroTorResponse SendFWPackage(AbstractCommand command)
        {
            return null;
        }
    }
}
