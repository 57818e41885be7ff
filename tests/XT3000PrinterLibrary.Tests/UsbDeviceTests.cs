using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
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

            Assert.True(WaitUntil(() => events.Contains("stop")));
            Assert.Equal(new[] { "start", "found TMGO_0001", "completed usb", "stop" }, events);
            Assert.Equal(Device.UsbPath, completed.Single().Address);
        }

        [Fact]
        public void UsbConnect_OpensAndCloses_WithConnectionStatusChanged()
        {
            LanrotorAbstractPrinter printer = Discover(DiscoveryManager.DiscoverMode.USB).Single();
            var events = new List<string>();
            printer.ConnectionModule.ConnectedCallback += (s, p) => events.Add("connected " + p.Name);
            printer.ConnectionModule.DisconnectedCallback += (s, p) => events.Add("disconnected " + p.Name);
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
            printer.ConnectionModule.ConnectFailed += (s, p) => failed = p == printer;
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

            Assert.Equal(new[] { ('I', ""), ('E', "^XA^FO10,10^FDHello^FS^XZ"), ('O', "") }, SessionFrames());
            Assert.Equal(new[] { "PrintStart", "Progress:33", "Progress:66", "Progress:100", "PrintOver:True:null" }, recorder.Calls);
            await Assert.ThrowsAsync<FormatIsNullException>(() => printer.XTPrintZPLCommand(""));
            printer.Disconnect();
        }

        [Fact]
        public async Task Print_WhenThePrinterDoesNotAnswer_RaisesCommandTimeoutError()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            var errors = new List<PrintingErrorEnum>();
            printer.OnPrintingError += (s, e) => errors.Add(e.Error);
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
            await Assert.ThrowsAsync<CommandGFFilePathException>(() => printer.PrintImage(0, 0, ""));
            printer.Disconnect();
        }

        [Fact]
        public async Task DownloadUnlimitedTrueType_SendsTheHeaderThenTheFileAsHexChunks()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            byte[] font = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7)).ToArray();
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, font);
            try
            {
                await printer.DownloadUnlimitedTrueType("ARIAL", ".TTF", path);
            }
            finally
            {
                File.Delete(path);
                printer.Disconnect();
            }

            var frames = SessionFrames();
            Assert.Equal(('P', "~DUF:ARIAL.TTF,2500,"), frames[1]);
            Assert.Equal("PPEO", string.Concat(frames.Skip(2).Select(f => f.Type)));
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
            try
            {
                await printer.GetFirmwareVersion();
                Assert.Equal(Device.FirmwareVersion.ToString().PadLeft(6, '0'), recorder.Responses.Last().GetFirmwareVersionResult());
                await printer.SendFirmwareData(path);
                await printer.CheckFirmwareUpgrade();
                Assert.Equal("Y", recorder.Responses.Last().GetFirmwareCheckResult());
                await printer.RestartFirmware();
            }
            finally
            {
                File.Delete(path);
                printer.Disconnect();
            }

            Assert.Equal(new[] { "GetVersion:True", "Package:True", "CheckUpgrade:True", "Restart:True" },
                recorder.Calls.Where(c => c.Contains(":True") && !c.StartsWith("PrintOver")));
            Assert.Contains(SessionFrames(), f => f.Format == "0102030405");
        }

        [Fact]
        public void FWClient_SwitchesToBootMode_ThenAfterReconnectBurnsAndReturnsToApp()
        {
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(new Recorder());
            byte[] image = new byte[48 + 5000];
            image[1] = 0x01;
            image[14] = 0x02;
            image[15] = 0x05;
            for (int i = 48; i < image.Length; i++)
            {
                image[i] = (byte)i;
            }
            var events = new List<string>();
            var client = new FWClient(printer.ConnectionModule);
            client.SwitchBootModeSuccessHandler += (s, c) => events.Add("boot");
            client.SwitchAppModeSuccessHandler += (s, c) => events.Add("app");
            client.UpdateProgressHandler += (s, p) => events.Add("progress " + p);
            client.UpdateFailedHandler += (s, c) => events.Add("failed");
            client.ParseBin(image);
            client.ConstructUpdateQueue();

            client.StartUpdate();
            Assert.Equal(new[] { "boot" }, events);
            printer.Disconnect();
            printer.StartConnect();
            client.ConstructUpdateQueue();
            client.StartUpdate();
            printer.Disconnect();

            Assert.Equal(new[] { "boot", "progress 33", "progress 66", "progress 100", "app" }, events);
            Assert.Equal(0x0205, Device.FirmwareVersion);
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
            Device.UsbAttached = false;
            try
            {
                client.StartUpdate();
            }
            finally
            {
                Device.UsbAttached = true;
                printer.Disconnect();
            }
            Assert.Equal(new[] { "failed" }, events);
        }

        [Fact]
        public async Task SuspendedPrint_WaitsUntilResumed_ThenEndsInPrintOver()
        {
            var recorder = new Recorder();
            LanrotorAbstractPrinter printer = ConnectedUsbPrinter(recorder);
            printer.Suspended = true;

            Task print = printer.XTPrintZPLCommand("^XA^XZ");
            Thread.Sleep(500);
            Assert.Equal(new[] { "PrintStart" }, recorder.Calls);
            Assert.Empty(Device.ReceivedFrames);
            printer.ContinuePrinting();
            await print;
            printer.Disconnect();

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
            Thread.Sleep(300);
            printer.CancelPrinting();
            printer.ContinuePrinting();
            await print;
            printer.Disconnect();

            Assert.Equal("PrintCanceled", recorder.Calls.Last());
            Assert.DoesNotContain("PrintOver:True:null", recorder.Calls);
        }
    }
}
