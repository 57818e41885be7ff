/*
 * Checks that each label-language command class turns its arguments into the exact command text,
 * and that the download commands split their payload into hex packages. Most tests write fixture
 * content into one temporary file and pass its path to the command. That content is either the
 * small PNG drawn by SaveImage or raw bytes. The ^GF and ~DG cases use the same image, so both
 * expect the same hex body.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.CommonCommand;
using XT3000PrinterLibrary.Commands.Exceptions;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J15: the label-language command texts and the package lists of DU, DG and UD.
    /// </summary>
    public class LabelCommandTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// temporary file, and Dispose removes it afterwards.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public void Dispose() => File.Delete(file);

        [Fact]
        public void SimpleCommands_BuildTheirText_WithValuesKeptInRange()
        {
            Assert.Equal("^XA", new CommandXA().getCommandValue());
            Assert.Equal("^XZ", new CommandXZ().getCommandValue());
            Assert.Equal("^LL720", new CommandLL(720).getCommandValue());
            // A length of 0 is raised to the minimum of 1.
            Assert.Equal("^LL1", new CommandLL(0).getCommandValue());
            Assert.Equal("^PMY", new CommandPM(true).getCommandValue());
            Assert.Equal("^PMN", new CommandPM(false).getCommandValue());
            Assert.Equal("^PW720", new CommandPW(720).getCommandValue());
            // A width of 1 is raised to 2, and each origin value below is held within 0 to 32000.
            Assert.Equal("^PW2", new CommandPW(1).getCommandValue());
            Assert.Equal("^FO0,32000", new CommandFO(-5, 40000).getCommandValue());
        }

        /// <summary>
        /// A row 10 dots wide needs 2 bytes, so 2 rows make 4 bytes of data; black dots come out as
        /// set bits in the expected hex.
        /// </summary>
        private string SaveImage()
        {
            using (var bitmap = new Bitmap(10, 2))
            {
                for (int x = 0; x < 10; x++)
                {
                    bitmap.SetPixel(x, 0, x == 0 || x == 9 ? Color.Black : Color.White);
                    bitmap.SetPixel(x, 1, Color.Black);
                }
                bitmap.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void CommandGF_FromAFile_WritesTheImageAsHex()
        {
            // Row 0: 1000000001 + 6 padding bits = 80 40; row 1: 1111111111 = FF C0.
            Assert.Equal("^GFA,4,4,2,8040FFC0", new CommandGF(SaveImage(), "A").getCommandValue());
        }

        [Fact]
        public void CommandDG_BuildsItsHeaderAndDataAndSplitsThemIntoPackages()
        {
            var command = new CommandDG("R:", "LOGO", ".GRF", SaveImage());

            // "4,2" is the total byte count and the bytes per row; getCommandHeader is the same
            // text without the hex body, so the body can be sent on its own in packages.
            Assert.Equal("~DGR:LOGO.GRF,4,2,8040FFC0", command.getCommandValue());
            Assert.Equal("~DGR:LOGO.GRF,4,2,", command.getCommandHeader());
            // The hex text is cut at any character count, even in the middle of a byte, and the
            // last piece may be shorter; a size of 0 gives no packages, and an empty path fails in
            // the constructor.
            Assert.Equal(new[] { "804", "0FF", "C0" }, command.transformBitmapToPackages(3));
            Assert.Empty(command.transformBitmapToPackages(0));
            Assert.Throws<CommandDGFilePathException>(() => new CommandDG("R:", "LOGO", ".GRF", ""));
        }

        [Fact]
        public void CommandDU_DeclaresTheFileSizeAndSendsTheFileAsHexPackages()
        {
            File.WriteAllBytes(file, new byte[] { 0x00, 0x1F, 0xA0, 0xFF, 0x10 });

            var command = new CommandDU("R:", "FONT", "", file);

            // An empty extension becomes ".ttf" and 5 is the file's byte count; the command text
            // holds only the header, and the bytes go out through the packages.
            Assert.Equal("~DUR:FONT.ttf,5,", command.getCommandValue());
            Assert.Equal(new[] { "001F", "A0FF", "10" }, command.transformFileDataToPackages(4));
            Assert.Empty(command.transformFileDataToPackages(0));
            Assert.Throws<CommandDUFilePathException>(() => new CommandDU("R:", "FONT", "", null));
        }

        [Fact]
        public void CommandUD_BuildsEachUpgradeStepAndSendsTheFileAsHexPackages()
        {
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            var data = new CommandUD("D", file);

            Assert.Equal("^UDD,3,", data.getCommandValue());
            // A size of 5 gives 4 characters per package, so these packages keep whole bytes,
            // unlike the ~DG packages split after 3 characters.
            Assert.Equal(new[] { "0102", "03" }, data.transformFileDataToPackages(5));
            // Without a file, "R" gives a bare ^UDR and an unknown step such as "X" gives empty
            // text; a "D" step on an empty file fails in the constructor.
            Assert.Equal("^UDR", new CommandUD("R").getCommandValue());
            Assert.Equal("", new CommandUD("X").getCommandValue());
            File.WriteAllBytes(file, new byte[0]);
            Assert.Throws<CommandUDCreateException>(() => new CommandUD("D", file));
        }
    }
}
