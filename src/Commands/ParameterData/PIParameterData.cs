/*
 * Internal PI parameter holding address bytes; Value is the same array, ASCII-encoded by
 * PICommandBuilder.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.ParameterData
{
    class PIParameterData : AbstractParameterData
    {
        public byte[] Address { get; set; }
        public PIParameterData(byte[] address)
        {
            Address = address;
            Name = CommandConstant.COMMAND_PI;
            Value = Address;
        }
    }
}
