/*
 * Checks UsbPrinter's fault checks against parsed DS status replies and its rule for printers
 * whose labels are cut by hand. Printers are built over a UsbModule with a zero handle, and the
 * tests use only the name given and the replies passed in. Status puts a flags byte into a
 * complete DS reply and parses it with the same parser used for replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UsbPrinterCLRLibrary;
using Xunit;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J10: the printer's fault checks and the manual-cut rule.
    /// </summary>
    public class PrinterChecksTests
    {
        private static UsbPrinter NewPrinter(string name)
        {
            return new UsbPrinter(name, DevieTypeEnum.TMGO, "path", new UsbModule(new UsbManagedCPlusPlusDriver(), "path", IntPtr.Zero));
        }

        private static DSResponse Status(byte flags)
        {
            // The reply has the same five comma-separated fields as the DS reply in ProtocolTests,
            // and only the flags byte varies.
            byte[] reply = Encoding.ASCII.GetBytes("{DS;").Concat(new byte[] { 2, (byte)',', flags, (byte)',', 0, 0, 0x25, 0x80, (byte)',', 0, 0, (byte)',', 3, 0xC0 })
                .Concat(Encoding.ASCII.GetBytes("|}")).ToArray();
            return new LanroTorResponse(reply).DSResponseParse();
        }

        /// <summary>
        /// With two flags set, only one fault is reported. 0x08 wins over 0x02, 0x02 over 0x10, and
        /// 0x04 over 0x01. Each case expects exactly one callback and one OnPrintingError event
        /// before the LanrotorException.
        /// </summary>
        [Theory]
        [InlineData(0x08 | 0x02, "OnCancelPrint", PrintingErrorEnum.PrintCanceled)]
        [InlineData(0x02 | 0x10, "OnCabinOpen", PrintingErrorEnum.CabinOpen)]
        [InlineData(0x10, "OnInvalidMaterial", PrintingErrorEnum.InvalidMaterial)]
        [InlineData(0x04 | 0x01, "OnNoMaterial", PrintingErrorEnum.NoMaterial)]
        [InlineData(0x01, "OnScissorsError", PrintingErrorEnum.ScissorsError)]
        public void CheckStatus_ReportsTheFirstFaultAndThrows(byte flags, string callback, PrintingErrorEnum error)
        {
            UsbPrinter printer = NewPrinter("TMGO_0001");
            var recorder = new Recorder();
            var errors = new List<PrintingErrorEnum>();
            printer.ExceptionCallback = recorder;
            printer.OnPrintingError += (s, e) => errors.Add(e.Error);

            Assert.Throws<LanrotorException>(() => printer.CheckStatus(Status(flags)));

            Assert.Equal(new[] { callback }, recorder.Calls);
            Assert.Equal(new[] { error }, errors);
        }

        [Fact]
        public void CheckStatus_WithOnlyLowBattery_Passes()
        {
            UsbPrinter printer = NewPrinter("TMGO_0001");
            var recorder = new Recorder();
            printer.ExceptionCallback = recorder;

            // Flag 0x20 alone raises no fault: CheckStatus returns normally and makes no callback.
            printer.CheckStatus(Status(0x20));

            Assert.Empty(recorder.Calls);
        }

        /// <summary>
        /// The manual-cut prefix matches with or without the spaces shown but is case-sensitive,
        /// and the plain TMGO name is not manual.
        /// </summary>
        [Theory]
        [InlineData("TMGOS_0001", true)]
        [InlineData("TM GO S 0001", true)]
        [InlineData("TMGO_0001", false)]
        [InlineData("tmgos_0001", false)]
        public void IsCutByManual_GoesByNamePrefix(string name, bool manual)
        {
            Assert.Equal(manual, NewPrinter(name).IsCutByManual());
        }
    }
}
