/*
 * Advertisement scanner for a BLE printer that registers itself with its BleManager and keeps the
 * set of status leaves to notify about. BleStatus creates it, calls StartScan or StopScan, and
 * sets Scanning afterwards; these methods read Scanning but never change it.
 * CheckErrorNotification maps decoded error flags onto notification entries in the shared status.
 */
using System.Collections.Concurrent;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Printers.BleAd;
using XT3000PrinterLibrary.Printers.BleAd.model;
using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Printers.LowLevel
{
    public class BleScanner : AdScanner
    {
        /// <summary>
        /// Each scanner obtains its manager through InitBleManager when it is constructed.
        /// </summary>
        private BleManager bleManager = BleManager.InitBleManager();

        public BleStatus Status { get; private set; }
        public ConcurrentDictionary<string, StatusNodeBuilder> NotifyNodes { get; private set; }

        public string Name { get; set; }

        public volatile string Address = "-1";

        public BleScanner(BleStatus status, string name)
        {
            this.Scanning = false;

            this.Name = name;

            this.Status = status;
            this.NotifyNodes = new ConcurrentDictionary<string, StatusNodeBuilder>();
        }

        public override void StartScan()
        {
            // Acts only while Scanning is false, so a repeated call after BleStatus has set
            // Scanning does nothing.
            if (!Scanning)
            {
                bleManager.LEScanner = this;
                bleManager.StartMonitor();
            }
        }

        public override void StopScan()
        {
            if (Scanning)
            {
                bleManager.StopMonitor();
            }
        }

        /// <summary>
        /// A clear flag marks its notification removed, and a set flag marks it present. An invalid
        /// or missing error status changes nothing.
        /// </summary>
        public void CheckErrorNotification(AdCustomData adCustomData)
        {
            ErrorStatus errorStatus = adCustomData.ErrorStatus;
            if (errorStatus != null && errorStatus.StatusValid)
            {
                Status.MarkNotificationIsRemoved(LanrotorAbstractStatus.IdNotifications + "." + LanrotorAbstractStatus.IdErrorTrayIsOpen, !errorStatus.CabinOpen);
                Status.MarkNotificationIsRemoved(LanrotorAbstractStatus.IdNotifications + "." + LanrotorAbstractStatus.IdErrorMaterialInvalid, !errorStatus.InvalidMaterial);
                Status.MarkNotificationIsRemoved(LanrotorAbstractStatus.IdNotifications + "." + LanrotorAbstractStatus.IdErrorScissor, !errorStatus.ScissorsError);
            }
        }
    }
}
