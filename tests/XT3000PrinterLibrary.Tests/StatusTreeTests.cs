/*
 * Builds a small tree by hand and checks the snapshot Build returns, then checks a printer's
 * status tree before and after PublishChanges.
 */
using System;
using System.Linq;
using UsbPrinterCLRLibrary;
using Xunit;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Status;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// The status snapshot: removed nodes are left out, and Root shows what was last published.
    /// </summary>
    public class StatusTreeTests
    {
        [Fact]
        public void Build_LeavesOutRemovedNodes_AndShowsValuesOnlyWhenAskedTo()
        {
            var root = new StatusMapBuilder("root");
            var shown = new StatusFieldBuilder<int?>("root.shown", false).AddProperty("unit", "mm").SetValue(7);
            shown.SetLastSyncTime(42);
            var hidden = new StatusFieldBuilder<string>("root.hidden", false).SetValue("x");
            hidden.SetRemoved(true);
            // The hidden field sits in the array as well as in the map, and both leave it out once
            // it is marked removed.
            var list = new StatusArrayBuilder("root.list", true).AddNode(hidden).AddNode(shown);
            root.AddNode("shown", shown).AddNode("hidden", hidden).AddNode("list", list);

            // true asks for values; building the same tree again with false below leaves the shown
            // field's Value null even though SetValue(7) was called.
            var snapshot = (IStatusMap)root.Build(true);
            var field = (IStatusField)snapshot["shown"];

            // A removed key is absent from Keys, and looking it up returns null, not an exception.
            Assert.Equal(new[] { "shown", "list" }, snapshot.Keys);
            Assert.Null(snapshot["hidden"]);
            Assert.Equal((7, 42L, "mm"), ((int)field.Value, field.LastSyncTime, (string)field.Properties["unit"]));
            Assert.Equal(new[] { "root.shown" }, ((IStatusArray)snapshot["list"]).Items.Select(i => i.Id));
            Assert.Null(((IStatusField)((IStatusMap)root.Build(false))["shown"]).Value);
        }

        [Fact]
        public void PrinterStatus_ShowsANotificationOnlyOnceItIsPublished()
        {
            var printer = new UsbPrinter("TMGO_0001", DevieTypeEnum.TMGO, "path", new UsbModule(new UsbManagedCPlusPlusDriver(), "path", IntPtr.Zero));
            var status = (LanrotorAbstractStatus)printer.GetStatus();
            Assert.Empty(((IStatusArray)status.Root["notifications"]).Items);

            // Passing false clears the removed mark on the scissor-error notification, but Root
            // keeps the old view until PublishChanges runs.
            status.MarkNotificationIsRemoved("notifications.scissor_error", false);
            Assert.Empty(((IStatusArray)status.Root["notifications"]).Items);
            status.PublishChanges();

            var notification = (IStatusField)((IStatusArray)status.Root["notifications"]).Items.Single();
            // The published notification carries the value true and the message code 125.
            Assert.Equal(("notifications.scissor_error", (object)true, (object)125), (notification.Id, notification.Value, notification.Properties["message_code"]));
            Assert.True(status.SetNotify("root", true));
        }
    }
}
