/*
 * Wraps a PA index code as the parameter; Value is the same array, built from one of two accepted
 * index strings.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class PAParameterData : AbstractParameterData
    {
        public byte[] IndexCode { get; set; }

        public PAParameterData(byte[] indexCode)
        {
            IndexCode = indexCode;
            Name = CommandConstant.COMMAND_PA;
            Value = IndexCode;
        }
    }
}
