/*
 * Builds the LL command text from one y value. The value is first passed through
 * CommandUtil.CheckValueRange with the bounds 1 and 32000, and the string is then assembled in the
 * constructor.
 */
using XT3000PrinterLibrary.Utils;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    public class CommandLL : CommandAbstract
    {
        private const string commandType = CommandConstant.XT_COMMAND_LL;
        private int yMIN = 1;
        private int yMAX = 32000;
        private int yValue;
        public CommandLL(int y)
        {
            this.yValue = CommandUtil.CheckValueRange(y, yMIN, yMAX);
            this.createCommand();
        }
        public override void createCommand()
        {
            System.Text.StringBuilder stringvalue = new System.Text.StringBuilder();
            stringvalue.Append(commandPrefix);
            stringvalue.Append(commandType);
            // The value is appended in decimal directly after the type code, with no separator.
            // For example, y 300 gives the prefix, then the LL type code, then 300.
            stringvalue.Append(yValue);

            this.setCommandValue(stringvalue.ToString());
        }
    }
}
