/*
 * Runs USB discovery, connection and each kind of job through the public printer API against the
 * shared Device, then checks the callback order through Recorder and the frames the device
 * received through SessionFrames. Tests change Device switches such as UsbAttached, Silent,
 * RejectFrames and FirmwareVersion to force failures, and set them back in finally blocks or at
 * the end so later tests start from the usual state. Recorder.OnCall lets a test act from the
 * job's own thread partway through a job. The pause and cancel tests use reflection to learn when
 * a job is waiting for a resume.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Discovery;
using XT3000PrinterLibrary.Firmware;
using XT3000PrinterLibrary.Printers;
using static XT3000PrinterLibrary.Tests.Support;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// The jobs over USB, through the library as a caller uses it, over the stand-ins.
    /// </summary>
    public class UsbDeviceTests
    {
        [Fact]
        public void UsbDiscovery_ReportsThePrinterAndLeavesTheOtherDeviceOut()
        {
            var events = new List<string>();
            List<LanrotorAbstractPrinter> completed = null;
            var manager = new DiscoveryManager(DiscoveryManager.DiscoverMode.USB);
            manager.OnDiscoveryStart += (s, m) => events.Add("start");
            manager.OnDiscovered += (s, e) => events.Add("found " + e.Printer.Name);
            manager.OnDiscoveredCompleted += (s, e) => { events.Add("completed " + e.ConnectionTypeEnum); completed = e.PrinterList; };
            manager.OnDiscoveryStop += (s, m) => events.Add("stop");

            manager.StartDiscovery();

            // Discovery reports on another thread, so the test waits for the stop event before
            // checking the whole sequence.
            Assert.True(WaitUntil(() => events.Contains("stop")));
            Assert.Equal(new[] { "start", "found TMGO_0001", "completed usb", "stop" }, events);
            Assert.Equal(Device.UsbPath, completed.Single().Address);

            // A second run hands over a list of its own and leaves the first one as it was.
            List<LanrotorAbstractPrinter> first = completed;
            LanrotorAbstractPrinter firstPrinter = first.Single();
            manager.StartDiscovery();
            // Waits until the completion handler has replaced completed with the second run's
            // list.
            Assert.True(WaitUntil(() => completed != first));
            // The first list still holds the same printer object after the second run.
            Assert.Same(firstPrinter, first.Single());
        }

        [Fact]
        public void UsbConnect_OpensAndCloses_WithConnectionStatusChanged()
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.USB).Single();
            var events = new List<string>();
            printer.ConnectionModule.ConnectedCallback += (s, p) => events.Add("connected " + p.Name);
            printer.ConnectionModule.DisconnectedCallback += (s, p) => events.Add("disconnected " + p.Name);
            // The handler reads IsConnected when the event fires, so "status True" shows the flag
            // is already set before the event is raised.
            printer.ConnectionStatusChanged += (s, e) => events.Add("status " + printer.IsConnected);

            printer.StartConnect();
            Assert.True(printer.IsConnected);
            printer.Disconnect();

            Assert.False(printer.IsConnected);
            Assert.Equal(new[] { "connected TMGO_0001", "status True", "disconnected TMGO_0001", "status False" }, events);
        }

        [Fact]
        public void UsbConnect_ToAPrinterThatIsNotAttached_GivesConnectFailed()
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.USB).Single();
            bool failed = false;
            // failed becomes true only if the event's printer argument is this printer.
            printer.ConnectionModule.ConnectFailed += (s, p) => failed = p == printer;
            // Restored in finally so that if StartConnect throws, later tests do not find the
            // device detached.
            Device.UsbAttached = false;
            try
            {
                printer.StartConnect();
            }
            finally
            {
                Device.UsbAttached = true;
            }
            Assert.True(failed);
            Assert.False(printer.IsConnected);
        }

        [Fact]
        public async Task XTPrintZPLCommand_SendsSessionFramesAndEndsInPrintOver()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);

            await printer.XTPrintZPLCommand("^XA^FO10,10^FDHello^FS^XZ");

            // Three frames give the three progress steps 33, 66 and 100.
            Assert.Equal(new[] { ('I', ""), ('E', "^XA^FO10,10^FDHello^FS^XZ"), ('O', "") }, SessionFrames());
            Assert.Equal(new[] { "PrintStart", "Progress:33", "Progress:66", "Progress:100", "PrintOver:True:null" }, recorder.Calls);
            // Empty ZPL text is refused with FormatIsNullException.
            await Assert.ThrowsAsync<FormatIsNullException>(() => printer.XTPrintZPLCommand(""));

            // Text longer than one frame: only the last frame ends the label.
            Device.ClearReceivedFrames();
            // The 2112 characters of text are split into a P frame followed by the E frame.
            await printer.XTPrintZPLCommand("^XA^FD" + new string('A', 2100) + "^FS^XZ");
            Assert.Equal("IPEO", string.Concat(SessionFrames().Select(f => f.Type)));

            // A frame the printer refuses is sent once more, and only once.
            Device.ClearReceivedFrames();
            // With two rejections queued, the expected types show the start frame twice and no
            // third try.
            Device.RejectFrames = 2;
            await printer.XTPrintZPLCommand("^XA^XZ");
            printer.Disconnect();
            Assert.Equal("IIEO", string.Concat(SessionFrames().Select(f => f.Type)));
        }

        [Fact]
        public async Task Print_WhenThePrinterDoesNotAnswer_RaisesCommandTimeoutError()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            var errors = new List<PrintingErrorEnum>();
            printer.OnPrintingError += (s, e) => errors.Add(e.Error);
            // A silent device never answers, so the job must end through the command timeout and
            // never report a successful PrintOver.
            Device.Silent = true;
            try
            {
                await printer.XTPrintZPLCommand("^XA^XZ");
            }
            finally
            {
                Device.Silent = false;
                printer.Disconnect();
            }
            Assert.Equal(new[] { PrintingErrorEnum.CommandTimeoutError }, errors);
            Assert.DoesNotContain("PrintOver:True:null", recorder.Calls);
        }

        [Fact]
        public async Task PrintImage_SendsTheBitmapAsGFHexBetweenLabelStartAndEnd()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            // The pixel pattern is 12 wide, so each row needs 2 bytes; 2 rows give the 4 total
            // bytes and 2 bytes per row in the ^GFA fields below.
            using (var bitmap = new Bitmap(12, 2))
            {
                for (int x = 0; x < 12; x++)
                {
                    bitmap.SetPixel(x, 0, x < 4 ? Color.Black : Color.White);
                    bitmap.SetPixel(x, 1, x % 2 == 0 ? Color.Black : Color.White);
                }
                await printer.PrintImage(10, 20, bitmap);
            }

            // Row 0: 1111 0000 0000 + 4 padding bits; row 1: 1010 1010 1010 + padding.
            Assert.Equal(new[] { ('I', ""), ('P', "^XA^PMN^LL720^PW720"), ('P', "^FO10,20^GFA,4,4,2,F000AAA0"), ('E', "^XZ"), ('O', "") }, SessionFrames());
            Assert.Contains("PrintOver:True:null", recorder.Calls);
            // An empty file path is refused with CommandGFFilePathException.
            await Assert.ThrowsAsync<CommandGFFilePathException>(() => printer.PrintImage(0, 0, ""));
            printer.Disconnect();
        }

        [Fact]
        public async Task DownloadUnlimitedTrueType_SendsTheHeaderThenTheFileAsHexChunks()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            // Byte i is (i * 7) truncated to a byte, so the 2500 bytes vary and any misordered
            // chunk would show in the hex compare.
            byte[] font = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, font);
            try
            {
                await printer.DownloadUnlimitedTrueType("ARIAL", ".TTF", path);
                // Holding the file open with FileShare.None makes the library's read fail; the
                // count check shows nothing was sent for that attempt.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    int sent = Device.ReceivedFrames.Count;
                    await Assert.ThrowsAsync<CommandDUCreateException>(() => printer.DownloadUnlimitedTrueType("ARIAL", ".TTF", path));
                    Assert.Equal(sent, Device.ReceivedFrames.Count);
                }
            }
            finally
            {
                File.Delete(path);
                printer.Disconnect();
            }

            var frames = SessionFrames();
            Assert.Equal(('P', "~DUF:ARIAL.TTF,2500,"), frames[1]);
            Assert.Equal("PPEO", string.Concat(frames.Skip(2).Select(f => f.Type)));
            // The 5000 hex characters of the font are spread over the three frames after the
            // header and must join back exactly.
            Assert.Equal(Hex(font), string.Concat(frames.Skip(2).Take(3).Select(f => f.Format)));
            Assert.Contains("PrintOver:True:null", recorder.Calls);
        }

        [Fact]
        public async Task FirmwareSession_ReadsTheVersion_SendsData_ChecksAndRestarts()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5 });
            // The printer refuses the ^UD frame of each job once; it is sent again and answered.
            recorder.OnCall = call => Device.RejectFrames = call == "Progress:33" ? 1 : Device.RejectFrames;
            try
            {
                await printer.GetFirmwareVersion();
                // The version is the device's number in decimal, padded to six digits; for
                // example, 0x0103 is 259, which gives "000259".
                Assert.Equal(Device.FirmwareVersion.ToString().PadLeft(6, '0'), recorder.Responses.Last().GetFirmwareVersionResult());
                await printer.SendFirmwareData(path);
                await printer.CheckFirmwareUpgrade();
                Assert.Equal("Y", recorder.Responses.Last().GetFirmwareCheckResult());
                await printer.RestartFirmware();
                // The locked file makes the ^UD job fail with CommandUDCreateException before any
                // data goes out.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    await Assert.ThrowsAsync<CommandUDCreateException>(() => printer.SendFirmwareData(path));
                }
            }
            finally
            {
                File.Delete(path);
                printer.Disconnect();
            }

            // Drops the PrintOver entries and failed calls, leaving the four firmware callbacks in
            // order.
            Assert.Equal(new[] { "GetVersion:True", "Package:True", "CheckUpgrade:True", "Restart:True" },
                recorder.Calls.Where(c => c.Contains(":True") && !c.StartsWith("PrintOver")));
            // The five file bytes appear as one hex format text in a session frame.
            Assert.Contains(SessionFrames(), f => f.Format == "0102030405");
        }

        [Fact]
        public void FWClient_SwitchesToBootMode_ThenAfterReconnectBurnsAndReturnsToApp()
        {
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(new Recorder());
            // A 48-byte header followed by 5000 payload bytes; the first two bytes are 00 01, and
            // the version expected after the burn, 0x0205, matches bytes 14 and 15.
            byte[] image = new byte[48 + 5000];
            image[1] = 0x01;
            image[14] = 0x02;
            image[15] = 0x05;
            for (int i = 48; i < image.Length; i++)
            {
                // Byte i of the payload is i truncated to a byte, so the payload is not uniform.
                image[i] = (byte)i;
            }
            var events = new List<string>();
            var client = new FWClient(printer.ConnectionModule);
            client.SwitchBootModeSuccessHandler += (s, c) => events.Add("boot");
            client.SwitchAppModeSuccessHandler += (s, c) => events.Add("app");
            client.UpdateProgressHandler += (s, p) => events.Add("progress " + p);
            client.UpdateFailedHandler += (s, c) => events.Add("failed");
            client.ParseBin(image);

            // The second update on the same client must send the same check bytes as the first.
            for (int run = 0; run < 2; run++)
            {
                events.Clear();
                // Reset on each run so the second update starts from the same device version as
                // the first.
                Device.FirmwareVersion = 0x0103;
                client.ConstructUpdateQueue();
                // The first StartUpdate only switches to boot mode; the burn happens after the
                // reconnect and a fresh queue.
                client.StartUpdate();
                Assert.Equal(new[] { "boot" }, events);
                printer.Disconnect();
                printer.StartConnect();
                client.ConstructUpdateQueue();
                client.StartUpdate();

                // The events are not cleared after the reconnect, so the list still starts with
                // the earlier "boot".
                Assert.Equal(new[] { "boot", "progress 33", "progress 66", "progress 100", "app" }, events);
                Assert.Equal(0x0205, Device.FirmwareVersion);
            }
            printer.Disconnect();
            // Puts the version back for later tests.
            Device.FirmwareVersion = 0x0103;
        }

        [Fact]
        public void FWClient_WhenAStepFails_RaisesUpdateFailed()
        {
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(new Recorder());
            var events = new List<string>();
            var client = new FWClient(printer.ConnectionModule);
            client.UpdateFailedHandler += (s, c) => events.Add("failed");
            client.SwitchBootModeSuccessHandler += (s, c) => events.Add("boot");
            // With the device detached, the first step fails and only "failed" is raised, with no
            // "boot".
            Device.UsbAttached = false;
            try
            {
                client.StartUpdate();
            }
            finally
            {
                Device.UsbAttached = true;
            }
            Assert.Equal(new[] { "failed" }, events);

            // An image whose first two bytes are not 00 01 is not burned.
            events.Clear();
            // An all-zero image starts with 00 00 rather than 00 01.
            client.ParseBin(new byte[48 + 100]);
            client.ConstructUpdateQueue();
            client.StartUpdate();
            printer.Disconnect();
            printer.StartConnect();
            client.StartUpdate();
            client.FWSwitchAppMode();
            printer.Disconnect();
            // The switch to boot mode succeeds, the burn is refused, and the device version stays
            // at 0x0103.
            Assert.Equal(new[] { "boot", "failed" }, events);
            Assert.Equal(0x0103, Device.FirmwareVersion);
        }

        [Fact]
        public async Task SuspendedPrint_WaitsUntilResumed_ThenEndsInPrintOver()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            // Set before the job starts, so the job pauses before sending its first frame.
            printer.Suspended = true;
            // After the first frame the caller resumes once more, though nothing waits, and pauses.
            recorder.OnCall = call =>
            {
                if (call == "Progress:33")
                {
                    printer.ContinuePrinting();
                    printer.Suspended = true;
                }
            };

            Task print = printer.XTPrintZPLCommand("^XA^XZ");
            // While paused, the job has reported only PrintStart and sent no frame.
            Assert.True(WaitUntil(() => IsPaused(printer)));
            Assert.Equal(new[] { "PrintStart" }, recorder.Calls);
            Assert.Empty(Device.ReceivedFrames);
            printer.ContinuePrinting();
            Assert.True(WaitUntil(() => recorder.Calls.Contains("Progress:33")));
            // Gives the job time to send more frames if it were still running; the Single check
            // then shows it paused again.
            Thread.Sleep(300);
            Assert.Single(Device.ReceivedFrames);
            printer.ContinuePrinting();
            await print;
            printer.Disconnect();

            // The job leaves Suspended false when it ends.
            Assert.False(printer.Suspended);
            Assert.Equal("PrintOver:True:null", recorder.Calls.Last());
        }

        [Fact]
        public async Task CancelWhilePaused_ThenResuming_EndsInPrintCanceled()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            printer.Suspended = true;

            Task print = printer.XTPrintZPLCommand("^XA^XZ");
            Assert.True(WaitUntil(() => IsPaused(printer)));
            // Cancel is set while paused; the resume that follows lets the job see it and end in
            // PrintCanceled.
            printer.CancelPrinting();
            printer.ContinuePrinting();
            await print;
            printer.Disconnect();

            Assert.Equal("PrintCanceled", recorder.Calls.Last());
            Assert.DoesNotContain("PrintOver:True:null", recorder.Calls);
        }

        /// <summary>
        /// True while a job waits in a pause, the only time it listens for a resume.
        /// </summary>
        private static bool IsPaused(LanrotorAbstractPrinter printer)
        {
            // Reads the private ContinueEvent field, which is non-null while a job waits; if the
            // field is renamed, GetField returns null and this throws NullReferenceException.
            return typeof(LanrotorAbstractPrinter)
                .GetField("ContinueEvent", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(printer) != null;
        }

        /// <summary>
        /// A job of each kind: a label print, a firmware version read and a font download.
        /// </summary>
        private static Task RunJob(LanrotorAbstractPrinter printer, string job)
        {
            if (job == "print")
            {
                return printer.XTPrintZPLCommand("^XA^XZ");
            }
            if (job == "firmware")
            {
                return printer.GetFirmwareVersion();
            }
            // The same temp file name is written on each call.
            string path = Path.Combine(Path.GetTempPath(), "xt-font.ttf");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return printer.DownloadUnlimitedTrueType("ARIAL", ".TTF", path);
        }

        [Theory]
        [InlineData("print")]
        [InlineData("firmware")]
        [InlineData("font")]
        public async Task CancelWhilePaused_EndsTheJobWithoutAResume(string job)
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            printer.Suspended = true;

            Task run = RunJob(printer, job);
            Assert.True(WaitUntil(() => IsPaused(printer)));
            printer.CancelPrinting();
            // The 5 s delay makes a job that never ends fail the test instead of hanging it.
            bool ended = await Task.WhenAny(run, Task.Delay(5000)) == run;
            printer.Disconnect();

            Assert.True(ended, "the paused job did not end on cancel");
            Assert.Equal("PrintCanceled", recorder.Calls.Last());
        }

        [Theory]
        [InlineData("print")]
        [InlineData("firmware")]
        [InlineData("font")]
        public async Task AnErrorDuringAJob_EndsInPrintOverFalseOnly(string job)
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            // Throwing on the first progress call simulates a failing caller callback; Recorder
            // has already recorded the call before OnCall runs.
            recorder.OnCall = call =>
            {
                if (call.StartsWith("Progress:"))
                {
                    throw new InvalidOperationException("the caller's callback failed");
                }
            };

            await RunJob(printer, job);
            printer.Disconnect();

            // The job must end with one failed PrintOver carrying the callback's exception type,
            // and no successful one.
            Assert.Equal("PrintOver:False:InvalidOperationException", recorder.Calls.Last());
            Assert.DoesNotContain("PrintOver:True:null", recorder.Calls);
        }
    }
}
