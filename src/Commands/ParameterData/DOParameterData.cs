/*
 * Holds the DO payload bytes; data and Value refer to the same array, which DOCommandBuilder fills
 * with two ASCII bytes.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    public class DOParameterData : AbstractParameterData
    {
        public byte[] data { get; set; }
        public DOParameterData(byte[] data)
        {
            this.data = data;
            Name = CommandConstant.COMMAND_DO;
            Value = data;
        }
    }
}
