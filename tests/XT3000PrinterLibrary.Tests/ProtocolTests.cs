/*
 * Checks the byte-level protocol. This covers the parser for each reply type, the session frames
 * and their sequence and CRC, parsing of response frames, advertisement scan records, the serial
 * in firmware data, and the advertised status blocks. Reply joins strings, taken as ASCII, and
 * byte arrays into one reply. That way raw binary fields can sit between the text delimiters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;
using XT3000PrinterLibrary.Commands;
using XT3000PrinterLibrary.Commands.CommonCommand;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Firmware;
using XT3000PrinterLibrary.Printers;
using XT3000PrinterLibrary.Printers.BleAd;
using XT3000PrinterLibrary.Printers.Responses;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J16: reply parsers, session frames and their CRC, and advertisement records.
    /// </summary>
    public class ProtocolTests
    {
        private static LanroTorResponse Reply(params object[] parts)
        {
            return new LanroTorResponse(parts.SelectMany(p => p is string s ? Encoding.ASCII.GetBytes(s) : (byte[])p).ToArray());
        }

        [Fact]
        public void ReplyParsers_ReadTheirFields()
        {
            // Flags 0x06 set cabin open and no material; the length bytes 0x25 0x80 (9600) read as
            // 1200, one eighth of that, and 0x00 0x50 gives the column left of 80.
            DSResponse ds = Reply("{DS;", new byte[] { 0x0D }, ",", new byte[] { 0x06 }, ",", new byte[] { 5, 0x00, 0x25, 0x80 }, ",", new byte[] { 0, 0x50 }, ",", new byte[] { 0, 0 }, "|}").DSResponseParse();
            Assert.Equal((16, true, true, false, 5, 1200, 80, 16f), (ds.Type, ds.Status.CabinOpen, ds.Status.NoMaterial, ds.Status.ScissorsError, (int)ds.SGSerial, ds.Length, ds.ColumnLeft, ds.Width));

            // The fields are the label total, the paper colour code 03, the ribbon colour code 07
            // and the label type 2.
            DTResponse dt = Reply("{DT;0100,03,07,2|}").DTResponseParse();
            Assert.Equal((100, MaterialColorEnum.Red, MaterialColorEnum.Silvery, MaterialTypeEnum.PreCut), (dt.TotalLabel, dt.PaperColor, dt.RibbColor, dt.LabelType));

            // The version is the two raw bytes read high then low, 1·256 + 3 = 259 and 2·256 + 0 =
            // 512, for model names of 6 or 5 characters. A reply without the version fields leaves
            // ModelName null.
            WOResponse wo16 = Reply("{WO;TMGO01,", new byte[] { 1 }, ",", new byte[] { 3 }, "|}").WOResponseParse();
            WOResponse wo15 = Reply("{WO;TMGO1,", new byte[] { 2 }, ",", new byte[] { 0 }, "|}").WOResponseParse();
            Assert.Equal(("TMGO01", "259", "TMGO1", "512"), (wo16.ModelName, wo16.Version, wo15.ModelName, wo15.Version));
            Assert.Null(Reply("{WO;TMGO1|}").WOResponseParse().ModelName);

            // The serial joins the first three fields without their commas and leaves out the
            // last.
            Assert.Equal("TG24120001", Reply("{PN;TG24,1200,01,0|}").PNResponseParse().SerialNO);
            Assert.Equal("4012345", Reply("{GA;4012345|}").GAResponseParse().ArticleNumber);
            // The cache value is multiplied by 1000, except 0, which gives -1; an unknown language
            // code gives Invalid.
            Assert.Equal(5000, Reply("{DH;5|}").DHResponseParse().Cache);
            Assert.Equal(-1, Reply("{DH;0|}").DHResponseParse().Cache);
            Assert.Equal(LanguageEnum.Greek, Reply("{GL;05|}").GLResponseParse().Language);
            Assert.Equal(LanguageEnum.Invalid, Reply("{GL;99|}").GLResponseParse().Language);
        }

        [Fact]
        public void ReplyParser_OnAReplyTooShort_Throws()
        {
            // A DS reply with no fields between its delimiters is too short and throws.
            Assert.Throws<LanrotorException>(() => Reply("{DS;|}").DSResponseParse());
        }

        [Fact]
        public void SessionFrames_CarryTheCrcOfTheFixedSessionCommands()
        {
            byte[] dst = Encoding.ASCII.GetBytes("001");
            byte[] src = Encoding.ASCII.GetBytes("921");

            // The start and end frames for destination "001" and source "921" must equal, byte for
            // byte, the fixed STARTSESSION and ENDSESSION commands, CRC included.
            Assert.Equal(new GeneralXTCommand("STARTSESSION").Data, new SessionStartTransactionPackage(dst, src).getBytes());
            Assert.Equal(new GeneralXTCommand("ENDSESSION").Data, new SessionOverTransactionPackage(dst, src, (byte)'2').getBytes());
        }

        [Fact]
        public void Session_SplitsLongTextIntoEscapedFramesWithWrappingSequence()
        {
            var session = new Session();
            session.getStartTransactionPackage();
            // The text has 2501 characters. The leading 0x01 is escaped as 0x1A then 0x41 (0x01 +
            // 0x40), making 2502 bytes. These fill one frame of the 2032-byte maximum and leave
            // 470 for a second.
            string text = "\u0001" + new string('A', 2500);

            List<SessionPrintTransactionPackage> frames = session.createPackageList(text);

            Assert.Equal(new[] { 2032, 470 }, frames.Select(f => f.getFormat().Length));
            Assert.Equal(new byte[] { 0x1A, 0x41, (byte)'A' }, frames[0].getFormat().Take(3));
            // Print frames are numbered from '1' after the start package, and the last frame of a
            // list is typed 'E' where the others are 'P'.
            Assert.Equal("12", string.Concat(frames.Select(f => (char)f.getSeq())));
            Assert.Equal("PE", string.Concat(frames.Select(f => (char)f.getType())));
            Assert.Equal(frames[1].computeCRC(), frames[1].getCrc());
            // Sequence characters carry on from '3' and wrap from '9' back to '0'.
            string seqs = string.Concat(Enumerable.Range(0, 9).Select(i => (char)session.createOnePackage("^XA", TransactionPackage.SESSION_PRINT_TYPE).getSeq()));
            Assert.Equal("345678901", seqs);
            // One character past the 2032-byte limit throws.
            Assert.Throws<FormatSizeTooLargeException>(() => session.createOnePackage(new string('A', 2033), TransactionPackage.SESSION_PRINT_TYPE));
        }

        [Fact]
        public void ResponseTransactionPackage_SplitsAFrameIntoItsFields()
        {
            // A frame is 0x01, destination, source, type, sequence, 0x02, the optional format,
            // 0x03, a 4-byte CRC and 0x04. That is 16 bytes with no format, so 15 bytes are too
            // few.
            byte[] ack = Encoding.ASCII.GetBytes("\u0001921001A3\u0002\u00031a2b\u0004");
            var package = new ResponseTransactionPackage(ack);
            var withFormat = new ResponseTransactionPackage(Encoding.ASCII.GetBytes("\u0001921001S3\u0002^UDR\u00031a2b\u0004"));

            Assert.Equal(("921", "001", 'A', '3', "1a2b"), (Encoding.ASCII.GetString(package.getDst()), Encoding.ASCII.GetString(package.getSrc()), (char)package.getType(), (char)package.getSeq(), Encoding.ASCII.GetString(package.getCrc())));
            // With nothing between 0x02 and 0x03, getFormat returns null, not an empty array.
            Assert.Null(package.getFormat());
            Assert.Equal("^UDR", Encoding.ASCII.GetString(withFormat.getFormat()));
            Assert.Equal(0x04, withFormat.getEot());
            Assert.Throws<ResponseSizeInvalidException>(() => new ResponseTransactionPackage(new byte[15]));
        }

        [Fact]
        public void AdRecord_ParseScanRecord_ReadsRecordsUntilAZeroLength()
        {
            // Each record is a length byte, counting the type byte plus data, then the type: 0x01
            // flags, 0x09 name, 0xFF custom data. A zero length ends parsing, so the trailing 7, 7
            // are ignored.
            byte[] record = { 2, 0x01, 0x06, 5, 0x09, (byte)'T', (byte)'M', (byte)'G', (byte)'O', 4, 0xFF, 1, 2, 3, 0, 7, 7 };

            List<AdRecord> records = AdRecord.ParseScanRecord(record);

            Assert.Equal(3, records.Count);
            Assert.True(records[0].IsFlagsRecord());
            Assert.Equal("TMGO", records[1].GetName());
            Assert.Equal(new byte[] { 1, 2, 3 }, records[2].GetCustomData());
            // A length byte at the very end, with no bytes after it, adds no record.
            Assert.Equal(2, AdRecord.ParseScanRecord(new byte[] { 2, 0x01, 0x06, 5, 0x09, (byte)'T', (byte)'M', (byte)'G', (byte)'O', 4 }).Count);
        }

        [Fact]
        public void FWUtils_GetSerial_TakesTheTwelveBytesAfterTheModelTag()
        {
            // Both tags, "GT3000" and the shorter "GT100", are followed directly by the 12-byte
            // serial.
            var app = new FWDataPackage(0x00, Encoding.ASCII.GetBytes("GT3000TG2412000100,259"));
            var older = new FWDataPackage(0x00, Encoding.ASCII.GetBytes("GT100TG2412000100,259"));

            Assert.Equal("TG2412000100", Encoding.ASCII.GetString(FWUtils.GetSerial(app)));
            Assert.Equal("TG2412000100", Encoding.ASCII.GetString(FWUtils.GetSerial(older)));
        }

        [Fact]
        public void AdCustomData_SetStatus_ReadsEachBlock_AndMarksShortOnesInvalid()
        {
            var data = new AdCustomData();
            // Byte 0x03 holds the error flags and 0x45 the power flags, followed by capacity 80.
            // In 0xF4 0x01 0x23 0x45 the digits after the F nibble give the article number. In
            // 0xC4 0xB0 the low bits 0x04B0 give 1200, and the bits above them set
            // IsDieCuttingLabel.
            data.SetStatus(new byte[] { 0x03, 0x45, 80, 0xF4, 0x01, 0x23, 0x45, 0xC4, 0xB0 });

            Assert.Equal((true, true, false), (data.ErrorStatus.ScissorsError, data.ErrorStatus.CabinOpen, data.ErrorStatus.InvalidMaterial));
            Assert.Equal((true, false, true, false, (byte)80), (data.PowerStatus.AdapterInUse, data.PowerStatus.LiBatteryInUse, data.PowerStatus.DryBatteryInUse, data.PowerStatus.IsConnectable, data.PowerStatus.BatteryCapacity));
            Assert.Equal("4012345", data.ArtNoStatus.ArtNo);
            Assert.Equal((true, 1200), (data.MaterialLeftStatus.IsDieCuttingLabel, data.MaterialLeftStatus.Length));

            // A single byte fills only the error block, and the blocks it cannot reach are marked
            // invalid.
            data.SetStatus(new byte[] { 0x02 });
            Assert.Equal((true, false, false, false), (data.ErrorStatus.StatusValid, data.PowerStatus.StatusValid, data.ArtNoStatus.StatusValid, data.MaterialLeftStatus.StatusValid));
        }
    }
}
