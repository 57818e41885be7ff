/*
 * Wraps a PS index as the parameter; the builder passes one raw byte, and Value is that same
 * one-byte array.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class PSParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }
        public PSParameterData(byte[] indexCode)
        {
            IndexCode = indexCode;
            Name = CommandConstant.COMMAND_PS;
            Value = IndexCode;
        }
    }
}
