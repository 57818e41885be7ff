/*
 * Builds an "FO" command from an X and a Y value, each passed through CommandUtil.CheckValueRange
 * with limits 0 to 32000 in the constructor. The text is the prefix, "FO", X, a separator and Y;
 * for example, X 100 and Y 50 give "FO100", the separator, then "50".
 */
using System.Text;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandFO : CommandAbstract
    {
        private const string commandType = "FO";//当前命令类型
        private int xMAX = 32000;//坐标值限制-X轴最大值
        private int xMIN = 0;//坐标值限制-X轴最小值
        private int yMAX = 32000;//坐标值限制-Y轴最大值
        private int yMIN = 0;//坐标值限制-Y轴最小值

        private int xValue;//入参值X
        private int yValue;//入参值Y



        public CommandFO(int xPoints, int yPoints)
        {
            // The range checks run before createCommand, which reads the stored values.
            xValue = CommandUtil.CheckValueRange(xPoints, xMIN, xMAX);
            yValue = CommandUtil.CheckValueRange(yPoints, yMIN, yMAX);
            createCommand();
        }

        /// <summary>
        /// 生成当前命令
        /// </summary>
        public override void createCommand()
        {
            //拼接命令
            StringBuilder sb = new StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(xValue);
            sb.Append(commandSeparator);
            sb.Append(yValue);
            commandValue = sb.ToString();
        }

    }
}
