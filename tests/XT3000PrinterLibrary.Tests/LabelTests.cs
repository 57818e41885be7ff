/*
 * Checks how SingleLabel turns a 1-bit bitmap, stored as rows of width/8 bytes, into SG commands
 * whose rows are run-length compressed. It also checks the helpers that pad, merge, cut and
 * measure labels. Each test builds a label from raw bytes, then reads the queued commands back
 * through Sg.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Xunit;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.ParameterData;
using XT3000PrinterLibrary.Lables;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J13: labels split into run-length compressed SG commands.
    /// </summary>
    public class LabelTests
    {
        /// <summary>
        /// Sg casts down to the SG parameter data, so it throws an invalid cast for any command
        /// that is not a parameterized SG command.
        /// </summary>
        private static SGParameterData Sg(AbstractCommand command) => (SGParameterData)((ParameterizedCommand)command).ParameterData;

        [Fact]
        public void SingleLabel_TallerThanOneSG_BecomesSeveralCompressedSGCommands()
        {
            byte[] data = new byte[8 * 500];
            data[0] = 0xFF;
            data[1] = 0xFF;

            // 64 dots make 8 bytes per row, and only the first 16 dots of row 0 are black.
            var label = new SingleLabel(0, 0, 64, 500, data);

            var sgs = label.CommandQueue.ToArray();
            Assert.All(sgs, c => Assert.Equal("SG", c.Name));
            // The 500 rows are cut into SG commands of at most 240 rows: 240 + 240 + 20.
            Assert.Equal(new[] { "0240", "0240", "0020" }, sgs.Select(c => Encoding.ASCII.GetString(Sg(c).H)));
            Assert.All(sgs, c => Assert.Equal(Global.TYPE_COMPRESS, Sg(c).TYPE));
            // Row 0: 16 ones then 48 zeros; row 1 differs (64 zeros); every later row repeats it.
            byte[] expected = new byte[] { 0xAA, 0x55, 0x80 + 16, 48, 0xAA, 0x55, 64 }.Concat(Enumerable.Repeat(new byte[] { 0xAA, 0xAA }, 238).SelectMany(b => b)).ToArray();
            byte[] value = Sg(sgs[0]).Value;
            // The value starts with x, y, width and height as 4-digit ASCII fields, 20 characters
            // in all. Two more bytes follow before the row data, and 5 come after it.
            Assert.Equal("0000,0000,0064,0240,", Encoding.ASCII.GetString(value, 0, 20));
            Assert.Equal(expected, value.Skip(22).Take(expected.Length).ToArray());
            Assert.Equal(value.Length, 22 + expected.Length + 5);
        }

        [Fact]
        public void SingleLabel_RunsLongerThan254Dots_TakeOneBytePer127Dots()
        {
            // Row 0: 384 white dots; row 1: 255 black dots then 129 white.
            byte[] data = new byte[48].Concat(Enumerable.Repeat((byte)0xFF, 31)).Concat(new byte[] { 0xFE }).Concat(new byte[16]).ToArray();

            var label = new SingleLabel(0, 0, 384, 2, data);

            // Runs over 127 dots are cut into pieces of 127. So 384 white dots are 7F 7F 7F 03
            // (3·127 + 3), 255 black are FF FF 81 (127, 127, 1 with 0x80 added), and 129 white are
            // 7F 02.
            byte[] expected = { 0xAA, 0x55, 0x7F, 0x7F, 0x7F, 0x03, 0xAA, 0x55, 0xFF, 0xFF, 0x81, 0x7F, 0x02 };
            Assert.Equal(expected, Sg(label.CommandQueue.Single()).Value.Skip(22).Take(expected.Length).ToArray());
        }

        [Fact]
        public void GuaranteeMinimumLength_PadsAShortLabelTo56RowsOnBothSides()
        {
            var label = new SingleLabel(0, 0, 8, 50, Enumerable.Repeat((byte)0xFF, 50).ToArray());

            label.GuaranteeMinimumLength();

            // 56 − 50 leaves 6 rows, added as 3 empty rows above and 3 below; the command queue is
            // rebuilt, so the single SG now declares height 56.
            Assert.Equal(56, label.Height);
            Assert.Equal(new byte[3].Concat(Enumerable.Repeat((byte)0xFF, 50)).Concat(new byte[3]), label.Data);
            Assert.Equal("0056", Encoding.ASCII.GetString(Sg(label.CommandQueue.Single()).H));
        }

        [Fact]
        public void MergeLabelTo_AndGetLabel_JoinAndCutRows()
        {
            var first = new SingleLabel(0, 0, 8, 2, new byte[] { 1, 2 });
            var second = new SingleLabel(0, 0, 8, 3, new byte[] { 3, 4, 5 });

            // MergeLabelTo appends the caller's rows after those of its argument, so second grows
            // to 5 rows with first's bytes last.
            first.MergeLabelTo(second);
            // The cut takes the rows at indices 1 to 3 of the merged label, which here hold 4, 5
            // and 1.
            var cut = (SingleLabel)DataTransferHelper.GetLabeL(second, 1, 3);

            Assert.Equal(5, second.Height);
            Assert.Equal(new byte[] { 3, 4, 5, 1, 2 }, second.Data);
            Assert.Equal(new byte[] { 4, 5, 1 }, cut.Data);
            Assert.Equal(3, cut.Height);
        }

        [Fact]
        public void GetPrintLengthForConsecutive_AddsMPAndSGLengths()
        {
            var queue = new ConcurrentQueue<AbstractCommand>();
            queue.Enqueue(ParameterizedCommandBuilder.MPCommandBuilder(100));
            queue.Enqueue(new GeneralCommand("XT"));
            queue.Enqueue(ParameterizedCommandBuilder.SGCommandBuilder(0, 0, 8, 80, new byte[80]));

            // The MP command adds its 100 and the 80-row SG adds 10, while the general command
            // adds nothing; a null queue gives -1.
            Assert.Equal(110f, DataTransferHelper.GetPrintLengthForConsecutive(queue));
            Assert.Equal(-1f, DataTransferHelper.GetPrintLengthForConsecutive(null));
        }
    }
}
