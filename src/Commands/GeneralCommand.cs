/*
 * Builds a command whose data is the ASCII bytes of the command prefix, the given name and the
 * command postfix, computed once in the constructor. A null name throws LanrotorException with
 * INVALID_COMMAND_NAME.
 */
using XT3000PrinterLibrary;
using XT3000PrinterLibrary.Utils;
using System.Text;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    public class GeneralCommand : AbstractCommand
    {
        public GeneralCommand(string name)
        {
            Name = name;
            Data = ConstructData(name);
        }

        private byte[] ConstructData(string name)
        {
            if (name == null)
            {
                throw new LanrotorException(LanrotorException.INVALID_COMMAND_NAME);
            }

            return DataTransferHelper.MergeByteArray(Encoding.ASCII.GetBytes(CommandConstant.COMMAND_PREFIX + name + CommandConstant.COMMAND_POSTFIX));
        }
    }
}
