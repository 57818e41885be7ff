/*
 * Base class for text commands that each produce one command string. Each subclass assembles the
 * prefix, its own type code and its arguments in createCommand, and stores the result in
 * commandValue; callers read it back with getCommandValue. dpiPoint starts at a constant, unless
 * the int constructor supplies a value.
 */
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands
{
    public abstract class CommandAbstract
    {
        public CommandAbstract()
        {
            this.dpiPoint = CommandConstant.XT_DPI300_POINT;
        }

        public CommandAbstract(int dpi)
        {
            this.dpiPoint = dpi;
        }

        /// <summary>
        /// 指令开始命令前缀为^
        /// </summary>
        public string commandPrefix = CommandConstant.XT_COMMAND_PREFIX;

        public string commandSeparator = CommandConstant.XT_COMMAND_SEPARATOR;

        /// <summary>
        /// 默认生效的Dpi属性为12，不管12还是24打印机都是相同的，此属性基本不用处理
        /// 此属性会应用于获取cm尺寸，如果你是在cm单位尺寸下使用时可以通过设置此属性获取更准确的尺寸。
        /// </summary>
        public int dpiPoint = CommandConstant.XT_DPI300_POINT;

        /// <summary>
        /// Holds the last built command text. Subclasses assign it directly or go through
        /// setCommandValue.
        /// </summary>
        protected string commandValue;

        public string getCommandValue()
        {
            return commandValue;
        }

        public void setCommandValue(string value)
        {
            // Passing the value through a single-placeholder string.Format stores a null argument
            // as an empty string rather than null.
            this.commandValue = string.Format("{0}", value);
        }

        /// <summary>
        /// 生成指令
        /// </summary>
        public abstract void createCommand();
    }
}
