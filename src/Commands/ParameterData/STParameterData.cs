/*
 * Wraps a wait time as the ST parameter; Value is the same array, four ASCII bytes from
 * STCommandBuilder.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class STParameterData : AbstractParameterData
    {
        public byte[] TimeBytes { get; set; }
        public STParameterData(byte[] timeBytes)
        {
            TimeBytes = timeBytes;
            Name = CommandConstant.COMMAND_ST;
            Value = TimeBytes;
        }
    }
}
