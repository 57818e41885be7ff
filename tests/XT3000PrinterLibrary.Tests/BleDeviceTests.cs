/*
 * Drives the library through discovery, connection, printing, global commands and the status tree,
 * mostly over Bluetooth LE and once over USB, the way a caller would. The Support helpers supply a
 * discovered or connected printer, and WaitUntil polls for callbacks that arrive later. Device
 * holds the printer state every test shares, and its ReceivedFrames show what was actually sent.
 * Tests that change a Device flag put it back in a finally block, so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.LowLevel;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Status;
using XT3000PrinterLibrary.Utils;
using static XT3000PrinterLibrary.Tests.Support;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// The jobs over Bluetooth LE, through the library as a caller uses it, over the stand-ins.
    /// </summary>
    public class BleDeviceTests
    {
        [Fact]
        public void BleDiscovery_ListsOnlyPrintersNamedTM_AndStopDiscoveryStopsIt()
        {
            var discovered = new List<LanrotorAbstractPrinter>();
            // Two devices reach the discovered list, but the completed list keeps only the one
            // with the printer's BLE name, which for serial TG24120001 is TMGO_0001.
            List<LanrotorAbstractPrinter> completed = Discover(DiscoveryManager.DiscoverMode.BLE, discovered);

            Assert.Equal(2, discovered.Count);
            Assert.Equal(Device.BleName, completed.Single().Name);
            Assert.Equal(PrinterConnectionTypeEnum.Ble, completed.Single().ConnectionType);

            bool stopped = false;
            List<LanrotorAbstractPrinter> none = null;
            // A second manager is started and stopped at once, to check the stop path apart from
            // the helper.
            var manager = new DiscoveryManager(DiscoveryManager.DiscoverMode.BLE);
            manager.OnDiscoveryStop += (s, m) => stopped = true;
            manager.OnDiscoveredCompleted += (s, e) => none = e.PrinterList;
            manager.StartDiscovery();
            manager.StopDiscovery();
            // stopped is checked without waiting, so OnDiscoveryStop must be raised before
            // StopDiscovery returns.
            Assert.True(stopped);
            // Stopped before any device was found, the discovery still completes, with no printer.
            Assert.True(WaitUntil(() => none != null), "discovery did not complete");
            Assert.Empty(none);
        }

        [Fact]
        public void BleDiscovery_AfterDisposeBleManager_FindsThePrinterAgain()
        {
            // The shared BLE manager is torn down first; discovery must still find exactly one
            // printer afterwards.
            BleManager.DisposeBleManager();

            Assert.Equal(Device.BleName, Discover(DiscoveryManager.DiscoverMode.BLE).Single().Name);
        }

        [Fact]
        public void BleConnect_SetsUpGattWithMtu185_AndDisconnects()
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.BLE).Single();
            var events = new List<string>();
            printer.ConnectionModule.ConnectedCallback += (s, p) => events.Add("connected " + p.Name);
            printer.ConnectionModule.DisconnectedCallback += (s, p) => events.Add("disconnected " + p.Name);
            printer.ConnectionStatusChanged += (s, e) => events.Add("status " + printer.IsConnected);

            printer.StartConnect();
            // Waiting for the MTU to become 185 covers the GATT setup, and IsConnected has to be
            // true by then.
            Assert.True(WaitUntil(() => printer.ConnectionModule.MTU == 185));
            Assert.True(printer.IsConnected);
            DisconnectBle(printer);

            Assert.True(WaitUntil(() => events.Count == 4));
            // For both connecting and disconnecting, the connection module's callback comes before
            // ConnectionStatusChanged, and exactly these four events occur.
            Assert.Equal(new[] { "connected TMGO_0001", "status True", "disconnected TMGO_0001", "status False" }, events);
        }

        [Fact]
        public void BleConnect_ToADeviceThatIsNotThere_GivesConnectFailed()
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.BLE).Single();
            bool failed = false;
            printer.ConnectionModule.ConnectFailed += (s, p) => failed = true;
            // With the device out of range, the connection attempt must end in ConnectFailed; the
            // flag is restored in finally because Device is shared with every other test.
            Device.BleInRange = false;
            try
            {
                printer.StartConnect();
                Assert.True(WaitUntil(() => failed));
            }
            finally
            {
                Device.BleInRange = true;
            }
            Assert.False(printer.IsConnected);
        }

        [Fact]
        public async Task XTPrintRectangle_OverBle_EndsInPrintOver()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedBlePrinter(recorder);

            await printer.XTPrintRectangle();
            DisconnectBle(printer);

            // Three session frames go out, of types I, E and O in that order, and the rectangle
            // drawing command is in the second.
            Assert.Equal("IEO", string.Concat(SessionFrames().Select(f => f.Type)));
            Assert.Contains("^GB240,240,12,B,0", SessionFrames()[1].Format);
            // The recorder sees the start, three progress steps ending at 100 and then a single
            // PrintOver.
            Assert.Equal(new[] { "PrintStart", "Progress:33", "Progress:66", "Progress:100", "PrintOver:True:null" }, recorder.Calls);
        }

        [Fact]
        public void GetMaterialArticleNumber_OverBle_ReturnsThePrintersArticleNumber()
        {
            LanrotorAbstractPrinter printer = ConnectedBlePrinter(new Recorder());

            string article = printer.GetMaterialArticleNumber();
            DisconnectBle(printer);

            Assert.Equal(Device.ArticleNumber, article);
        }

        [Fact]
        public void GlobalCommand_OverBle_ReachesThePrinter_AndARefusedValueReachesTheErrorCallback()
        {
            LanrotorAbstractPrinter printer = ConnectedBlePrinter(new Recorder());
            ICommands commands = printer.GetGlobalCommands();
            object result = null;
            object error = null;

            // The index is sent as given, so the frame is {PA;01|}; a retry count of 1 and a 5 s
            // timeout bound the wait.
            commands.Commands["PA"].Execute().SetParameter("index", "01").SetCallback((s, r) => result = r).SetErrorCallback((s, e) => error = e)
                .SetRetryCount(1).SetTimeout(5000).Start();
            Assert.True(WaitUntil(() => result != null || error != null));
            Assert.Null(error);
            // Device answers a BLE command it has no special reply for with just its two-letter
            // name in braces, and the callback receives that reply.
            Assert.Equal("{PA|}", ((LanroTorResponse)result).ToString());
            Assert.Equal("{PA;01|}", Encoding.ASCII.GetString(Device.ReceivedFrames.Last()));

            // error is still null here, as asserted above, so the wait ends only on this command's
            // failure; a feed length of 5000 ends in OVERFLOW_MAX_FEED_LENGTH.
            commands.Commands["MP"].Execute().SetParameter("length", 5000).SetCallback((s, r) => result = r).SetErrorCallback((s, e) => error = e).Start();
            Assert.True(WaitUntil(() => error != null));
            Assert.Equal(LanrotorException.OVERFLOW_MAX_FEED_LENGTH, ((LanrotorException)error).Message);
            DisconnectBle(printer);
        }

        [Fact]
        public void GlobalCommand_OverUsb_GetsNoReply_IsTriedAgain_AndTheErrorCallbackGetsCommandTimeout()
        {
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(new Recorder());
            object error = null;

            // The time 30 goes out zero-padded to four digits as {ST;0030|}, and with a retry
            // count of 1 the frame is sent twice in all.
            printer.GetGlobalCommands().Commands["ST"].Execute().SetParameter("time", 30).SetRetryCount(1).SetErrorCallback((s, e) => error = e).Start();
            // Device never answers a command frame on the USB link, so each attempt times out; the
            // 20 s wait leaves room for both attempts.
            Assert.True(WaitUntil(() => error != null, 20000));
            printer.Disconnect();

            Assert.Equal(LanrotorException.COMMAND_TIMEOUT, ((LanrotorException)error).Message);
            Assert.Equal(new[] { "{ST;0030|}", "{ST;0030|}" }, Device.ReceivedFrames.Select(f => Encoding.ASCII.GetString(f)));
        }

        /// <summary>
        /// Walks the path key by key; where a step lands on an array it takes the array's first
        /// item before looking the key up, and the last node must be a field or the cast throws.
        /// </summary>
        private static IStatusField Field(IStatusMap root, params string[] path)
        {
            IStatusNode node = root;
            foreach (string key in path)
            {
                node = node is IStatusArray array ? array.Items[0] : node;
                node = ((IStatusMap)node)[key];
            }
            return (IStatusField)node;
        }

        [Fact]
        public void RequestUpdate_FillsTheRequestedLeavesFromThePrinter()
        {
            LanrotorAbstractPrinter printer = ConnectedBlePrinter(new Recorder());
            IStatus status = printer.GetStatus();

            Assert.True(status.RequestUpdate("root"));
            // Only serial_number is waited on; the other asserts count on their leaves being
            // filled by the time it is.
            Assert.True(WaitUntil(() => Field(status.Root, "info", "serial_number").Value != null, 20000));
            DisconnectBle(printer);

            IStatusMap root = status.Root;
            // Consecutive, White and Black follow from Device's default material type 0, paper
            // colour 1 and ribbon colour 0, and the width of 12 from its TapeWidthMm.
            Assert.Equal(MaterialTypeEnum.Consecutive, Field(root, "materials", "paper_type").Value);
            Assert.Equal(MaterialColorEnum.White, Field(root, "materials", "paper_color").Value);
            Assert.Equal(MaterialColorEnum.Black, Field(root, "materials", "ribbon_color").Value);
            Assert.Equal(12f, Field(root, "materials", "paper_width").Value);
            Assert.Equal(Device.ModelName, Field(root, "info", "model_name").Value);
            Assert.Equal(Device.FirmwareVersion.ToString(), Field(root, "status", "firmware_version").Value);
            Assert.Equal(Device.SerialNumber, Field(root, "info", "serial_number").Value);
            // The battery level is not filled by a request; in
            // SetNotify_FillsNotifiableLeavesAndNotificationsFromAdvertisements it comes from
            // advertisements instead.
            Assert.Null(Field(root, "power", "battery_percentage").Value);
        }

        [Fact]
        public void CancelUpdate_OfASubtree_StopsItsLeavesFromBeingRequested()
        {
            LanrotorAbstractPrinter printer = ConnectedBlePrinter(new Recorder());
            LanrotorAbstractStatus status = (LanrotorAbstractStatus)printer.GetStatus();

            Assert.True(status.CancelUpdate("materials"));
            // Every leaf that is not notifiable is requested by hand, so every frame that reaches
            // Device belongs to a leaf outside the cancelled materials subtree.
            foreach (StatusNodeBuilder leaf in status.LeafNodes.Where(l => l.isNotifiable == false))
            {
                status.UpdateLeafNodeByRequest(leaf);
            }
            DisconnectBle(printer);

            // Only WO and PN frames arrive, compared by their first four bytes, so nothing was
            // sent for the materials leaves.
            Assert.Equal(new[] { "{WO;", "{PN|", "{WO;" }, Device.ReceivedFrames.Select(f => Encoding.ASCII.GetString(f, 0, 4)));
            // Cancelling fails both for a notifiable leaf and for a path that does not exist.
            Assert.False(status.CancelUpdate("power.battery_percentage"));
            Assert.False(status.CancelUpdate("no.such.node"));
        }

        [Fact]
        public void SetNotify_FillsNotifiableLeavesAndNotificationsFromAdvertisements()
        {
            // The printer is only discovered, not connected, so the values that SetNotify brings
            // in come without a connection.
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.BLE).Single();
            IStatus status = printer.GetStatus();
            Assert.False(status.SetNotify("no.such.node", true));

            // Opening the cabin must show up as exactly one tray_is_open notification.
            Device.CabinOpen = true;
            try
            {
                Assert.True(status.SetNotify("root", true));
                Assert.True(WaitUntil(() => ((IStatusArray)status.Root["notifications"]).Items.Count == 1));
                IStatusMap root = status.Root;
                // Battery, power source, article number and material left match Device's defaults:
                // 80 percent, no adapter, lithium battery in use, article 4012345 and 1200 mm.
                Assert.Equal((decimal?)Device.BatteryPercent, Field(root, "power", "battery_percentage").Value);
                Assert.Equal(false, Field(root, "power", "power_connected").Value);
                Assert.Equal("LiBattery", Field(root, "power", "battery_type").Value);
                Assert.Equal(Device.ArticleNumber, Field(root, "materials", "order_number").Value);
                Assert.Equal(Device.MaterialLeftMm, Field(root, "materials", "material_left").Value);
                IStatusField trayIsOpen = (IStatusField)((IStatusArray)root["notifications"]).Items.Single();
                Assert.Equal("notifications.tray_is_open", trayIsOpen.Id);
                Assert.Equal(123, trayIsOpen.Properties["message_code"]);
                // model_name is filled only by a request, so notify alone leaves it null.
                Assert.Null(Field(root, "info", "model_name").Value);

                Device.CabinOpen = false;
                // Closing the cabin must empty the notifications again.
                Assert.True(WaitUntil(() => ((IStatusArray)status.Root["notifications"]).Items.Count == 0));
            }
            finally
            {
                // The flag is cleared and the scan stopped even when an assertion failed, since
                // Device is shared with later tests.
                Device.CabinOpen = false;
                ((BleStatus)status).StopScan();
            }
        }
    }
}
