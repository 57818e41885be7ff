/*
 * Wraps a PT index code as the parameter; Value is the same array, from one of four accepted index
 * strings.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class PTParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }
        public PTParameterData(byte[] indexCode)
        {
            IndexCode = indexCode;
            Name = CommandConstant.COMMAND_PT;
            Value = IndexCode;
        }
    }
}
