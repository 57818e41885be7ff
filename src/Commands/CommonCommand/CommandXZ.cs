/*
 * Builds the XT_COMMAND_XZ command, which takes no parameters: its text is just the prefix
 * followed by the type.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandXZ : CommandAbstract
    {
        private const string commandType = CommandConstant.XT_COMMAND_XZ;//当前命令类型

        public CommandXZ()
        {
            createCommand();
        }

        public override void createCommand()
        {
            setCommandValue(commandPrefix + commandType);
        }
    }
}
