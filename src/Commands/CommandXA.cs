/*
 * Builds the XA command text, the command prefix followed by the XA type code, as soon as an
 * instance is created.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    /// <summary>
    /// XA标签开头
    /// </summary>
    public class CommandXA : CommandAbstract
    {
        private const string commandType = CommandConstant.XT_COMMAND_XA;
        public CommandXA()
        {
            this.createCommand();
        }
        public override void createCommand()
        {
            // No arguments follow the type code.
            commandValue = string.Format("{0}{1}", this.commandPrefix, commandType);
        }
    }
}
