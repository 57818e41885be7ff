/*
 * Wraps a scaled length as the SZ parameter; Value is the same array, four ASCII bytes from
 * SZCommandBuilder.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class SZParameterData : AbstractParameterData
    {
        public byte[] LengthBytes { get; set; }
        public SZParameterData(byte[] lengthBytes)
        {
            LengthBytes = lengthBytes;
            Name = CommandConstant.COMMAND_SZ;
            Value = LengthBytes;
        }
    }
}
