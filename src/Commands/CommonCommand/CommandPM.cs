/*
 * Builds the mirror-setting command from the prefix and the XT_COMMAND_PM type, followed by "Y"
 * when isMirrored is true or "N" otherwise; the result is stored through setCommandValue.
 */
using System;
using System.Text;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandPM : CommandAbstract
    {
        private const string commandType = CommandConstant.XT_COMMAND_PM;//当前命令类型
        private Boolean isMirrored;

        public CommandPM(Boolean isMirrored)
        {
            this.isMirrored = isMirrored;
            createCommand();
        }

        public override void createCommand()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(isMirrored ? "Y" : "N");
            setCommandValue(sb.ToString());
        }

    }
}
