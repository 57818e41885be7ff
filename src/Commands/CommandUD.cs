/*
 * Builds UD command text for the types R, I, S and D. For D it also turns the file at a given path
 * into hex-text packages. The file constructor checks the path and the length, storing the byte
 * length in udLen so the D command carries the file size. transformFileDataToPackages then reads
 * the same file in slices and writes each byte as two hex characters. Any other type gives an
 * empty command string.
 */
using System.Collections.Generic;
using System.Text;
using XT3000PrinterLibrary.Commands.Exceptions;
using System.IO;

namespace XT3000PrinterLibrary.Commands
{
    /// <summary>
    /// ^UDRNX NX是升级后的固件版本号
    /// ^UDIR 文件名 Result
    /// ^UDD dataLen 文件CR码
    /// ^UDSR
    /// </summary>
    public class CommandUD : CommandAbstract
    {
        private const string commandType = "UD";
        private string udType = "";
        private long udLen;
        private string filePath;

        public CommandUD(string type)
        {
            this.udType = type;
            this.createCommand();
        }

        public CommandUD(string type, long len)
        {
            this.udType = type;
            this.udLen = len;
            this.createCommand();
        }

        /// <summary>
        /// Requires a non-empty path to a non-empty file; a missing file makes FileInfo.Length
        /// throw FileNotFoundException. The length is a byte count.
        /// </summary>
        public CommandUD(string type, string filePath)
        {
            this.udType = type;
            this.filePath = filePath;
            if (string.IsNullOrEmpty(filePath))
            {
                throw new CommandUDCreateException(ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_MESSAGE, ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_CODE);
            }
            FileInfo finfo = new FileInfo(filePath);
            if (finfo.Length <= 0)
            {
                throw new CommandUDCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            this.udLen = finfo.Length;
            this.filePath = filePath;
            this.createCommand();
        }

        public override void createCommand()
        {
            StringBuilder sb = new StringBuilder();
            switch (udType)
            {
                case "R":
                case "I":
                case "S":
                    sb.Append(this.commandPrefix + commandType + udType);
                    break;
                case "D":
                    // Only D carries a length, with a trailing comma: a 2048-byte file gives the
                    // prefix followed by UDD,2048,.
                    sb.Append(this.commandPrefix + commandType + udType + "," + udLen.ToString() + ",");
                    break;
            }
            // Assigned directly rather than through setCommandValue.
            this.commandValue = sb.ToString();
        }

        /// <summary>
        /// Splits the file into hex strings of at most packageSize characters, reading packageSize
        /// / 2 bytes per package. A 5-byte file with packageSize 4 yields packages of 2, 2 and 1
        /// bytes, that is 4, 4 and 2 characters. A packageSize of 1 gives a read length of 0, so
        /// the first read returns 0 and the list comes back empty.
        /// </summary>
        public List<string> transformFileDataToPackages(int packageSize)
        {
            List<string> packages = new List<string>();
            FileStream fs = null;
            // Zero or negative sizes return an empty list without opening the file.
            if (packageSize <= 0)
            {
                return new List<string>();
            }
            try
            {
                // Only the file-path constructor sets filePath. With the other constructors it is
                // null, and the FileStream constructor throws ArgumentNullException, which the
                // IOException catch below does not handle.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // Uses the stream's current length rather than udLen, so the packages reflect the
                // file as it is at call time.
                long totalLen = fs.Length;
                //ASCII格式的数据，所以这里直接除以2
                int readLen = packageSize / 2;
                int totalReadLen = 0;
                int readSum = 0;
                while (totalLen > 0)
                {
                    byte[] bytes = null;
                    //控制游标
                    fs.Position = readSum;
                    //控制文件指针的读取长度
                    if (totalLen < readLen)
                    {
                        bytes = new byte[totalLen];
                        //真正读到的数据长度
                        totalReadLen = fs.Read(bytes, 0, System.Convert.ToInt32(totalLen));
                    }
                    else
                    {
                        bytes = new byte[readLen];
                        totalReadLen = fs.Read(bytes, 0, readLen);
                    }
                    //控制游标的位置
                    if (totalReadLen == 0) { break; }
                    // readSum moves the start of the next read, and totalLen counts the bytes
                    // still left. A read that returns 0 has already stopped the loop.
                    readSum = readSum + totalReadLen;
                    totalLen = totalLen - totalReadLen;
                    if (bytes != null && bytes.Length > 0)
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        for (int j = 0; j < bytes.Length; j++)
                        {
                            // X2 writes two uppercase hex digits per byte, so byte 10 becomes 0A.
                            stringBuilder.Append(string.Format("{0:X2}", bytes[j]));
                        }
                        packages.Add(stringBuilder.ToString());
                    }
                }
            }
            catch (IOException)
            {
                // A file that cannot be read to its end is not sent in part.
                throw new CommandUDCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            finally    //不管任何情况下都关闭打开的文件
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            //返回包
            return packages;
        }
    }
}
