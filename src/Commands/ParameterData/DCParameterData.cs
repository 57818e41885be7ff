/*
 * Builds the DC parameter, whose Value is LengthBytes, an ASCII comma, then TimeBytes;
 * DCCommandBuilder fills both with four-byte ASCII decimal fields.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class DCParameterData : AbstractParameterData
    {
        public byte[] LengthBytes { get; set; }
        public byte[] TimeBytes { get; set; }
        public DCParameterData(byte[] lengthBytes, byte[] timeBytes)
        {
            LengthBytes = lengthBytes;
            TimeBytes = timeBytes;
            Name = CommandConstant.COMMAND_DC;
            Value = Utils.DataTransferHelper.MergeByteArray(LengthBytes, System.Text.Encoding.ASCII.GetBytes(","), TimeBytes);
        }
    }
}
