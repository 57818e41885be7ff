using System.Collections.Generic;
using System.Drawing;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    /// <summary>
    /// Builds a "~DG" text command carrying image data loaded from a file.
    /// </summary>
    public class CommandDG : CommandAbstract
    {
        /// <summary>
        /// 命令类型
        /// </summary>
        private const string commandType = "DG";

        /// <summary>
        /// 未填写图片名称时给出的默认名称
        /// </summary>
        private const string defaultName = "UNKNOWN";

        /// <summary>
        /// 未填写拓展名时给出的默认扩展名
        /// </summary>
        private const string defaultExtension = ".GRF";

        /// <summary>
        /// 压缩类型
        /// </summary>
        private string valueD;

        /// <summary>
        /// 图片名称
        /// </summary>
        private string valueO;

        /// <summary>
        /// 图片拓展名 可选
        /// </summary>
        private string valueX;

        /// <summary>
        /// 图片的长度
        /// </summary>
        private int valueT;

        /// <summary>
        /// 图片的宽度
        /// </summary>
        private int valueW;

        /// <summary>
        /// 图片数据
        /// </summary>
        private string data;

        /// <summary>
        /// 图片
        /// </summary>
        private Bitmap bitmap;

        /// <summary>
        /// 图片文件路径
        /// </summary>
        private string filePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="d">压缩类型</param>
        /// <param name="o">图片名称</param>
        /// <param name="x">拓展名,可选</param>
        /// <param name="filePath">图片文件路径</param>
        public CommandDG(string d, string o, string x, string filePath)
        {
            this.commandPrefix = CommandConstant.COMMAND_PREFIX_S;
            this.valueD = d;
            // A null or empty name falls back to UNKNOWN, and so does a name that is empty after
            // the replacement.
            this.valueO = string.IsNullOrEmpty(o) ? defaultName : o.Replace("^[a-zA-Z0-9]{1,8}$", "");
            this.valueO = string.IsNullOrEmpty(this.valueO) ? defaultName : this.valueO;
            this.valueX = string.IsNullOrEmpty(x) ? defaultExtension : x;
            // An empty path is rejected before the Bitmap is opened.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new CommandDGFilePathException(ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_MESSAGE,
                        ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_CODE);
            }
            this.filePath = filePath;
            // new Bitmap throws if the file is missing or cannot be read as an image.
            var bm = new Bitmap(filePath);
            if (bm == null)
            {
                throw new CommandDGCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE,
                        ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            else
            {
                this.bitmap = bm;
            }
            calculateValueTAndValueW();
            // The bitmap opened here is needed only for its data, so the file is released now.
            bm.Dispose();
            createCommand();
        }

        /// <summary>
        /// Command layout is prefix, type, D, name, extension, then separator-delimited T, W and
        /// the data. getCommandHeader must keep the same order, without the data.
        /// </summary>
        public override void createCommand()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(valueD);
            sb.Append(valueO);
            sb.Append(valueX);
            sb.Append(commandSeparator);

            sb.Append(valueT);
            sb.Append(commandSeparator);
            sb.Append(valueW);
            sb.Append(commandSeparator);
            sb.Append(data);
            commandValue = sb.ToString();
        }

        /// <summary>
        /// 获取命令的头
        /// </summary>
        /// <returns></returns>
        public string getCommandHeader()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            sb.Append(valueD);
            sb.Append(valueO);
            sb.Append(valueX);
            sb.Append(commandSeparator);

            sb.Append(valueT);
            sb.Append(commandSeparator);
            sb.Append(valueW);
            sb.Append(commandSeparator);
            return sb.ToString();
        }

        /// <summary>
        /// Splits the image hex into packages of at most onePackageSize characters; none when the
        /// size is 0 or less.
        /// </summary>
        public List<string> transformBitmapToPackages(int onePackageSize)
        {
            List<string> packages = new List<string>();
            if (onePackageSize <= 0)
            {
                return packages;
            }
            for (int start = 0; start < data.Length; start += onePackageSize)
            {
                packages.Add(data.Substring(start, System.Math.Min(onePackageSize, data.Length - start)));
            }
            return packages;
        }

        /// <summary>
        /// T, W and the data as CommandGF computes its B, D and hex for the same image.
        /// </summary>
        public void calculateValueTAndValueW()
        {
            CommandGF commandGF = new CommandGF(bitmap, "A");
            valueT = commandGF.TotalBytes;
            valueW = commandGF.BytesPerRow;
            data = commandGF.Data;
        }
    }
}
