/*
 * Builds the XT_COMMAND_PW command from one integer, appended in decimal after the prefix and the
 * type.
 */
using System.Text;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandPW : CommandAbstract
    {
        private const string commandType = CommandConstant.XT_COMMAND_PW;//当前命令类型
        private int xValue;//入参值
        private int xMIN = 2;//值限制-最小值=2

        public CommandPW(int x)
        {
            // Values below 2 are raised to 2, and there is no upper limit; for example, 0 gives 2
            // and 800 stays 800.
            xValue = x > xMIN ? x : xMIN;
            createCommand();
        }

        public override void createCommand()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(xValue);
            setCommandValue(sb.ToString());
        }
    }
}
