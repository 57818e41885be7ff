/*
 * Builds a "DU" command string that announces a file to the printer, and splits the file's bytes
 * into hex-text chunks. The constructor fills defaults for the name and extension, reads the
 * file's size and then calls createCommand, so the command text carries the byte count. The
 * command text ends with a separator after that count. transformFileDataToPackages reopens the
 * same path and returns the content as uppercase hex strings, each holding packageSize/2 file
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using XT3000PrinterLibrary.Commands.Exceptions;
using XT3000PrinterLibrary.Utils.Constants;

namespace XT3000PrinterLibrary.Commands.CommonCommand
{
    public class CommandDU : CommandAbstract
    {
        private const string commandType = "DU";//当前命令类型
        private const string defaultName = "UNKNOWN";//删除名称
        private const string defaultExtension = ".ttf";//后缀

        private string valueD;
        private string valueO;
        private string valueX;
        private long valueS;
        /// <summary>
        /// Kept so transformFileDataToPackages can reopen the file after construction; it is set
        /// only once the size check has passed.
        /// </summary>
        private string filePath = null;

        public CommandDU(string d, string o, string x, string filePath)
        {
            // Unlike the other commands in these files, this one replaces the base prefix with
            // COMMAND_PREFIX_S before building.
            commandPrefix = CommandConstant.COMMAND_PREFIX_S;

            //自动补全参数
            valueD = d;
            valueO = (String.IsNullOrEmpty(o) ? defaultName : o.Replace("^[a-zA-Z0-9]{1,8}$", ""));
            valueO = (String.IsNullOrEmpty(valueO) ? defaultName : valueO);
            // A null or empty x falls back to ".ttf", while d is stored as given.
            valueX = (String.IsNullOrEmpty(x) ? defaultExtension : x);

            if (string.IsNullOrEmpty(filePath))
            {
                throw new CommandDUFilePathException(ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_MESSAGE, ExceptionTypeDefinition.COMMAND_DU_FILE_PATH_IS_NULL_CODE);
            }
            //获取文件大小
            FileInfo file = new FileInfo(filePath);
            // FileInfo.Length throws FileNotFoundException for a missing file, so that case
            // surfaces here as the framework exception. An empty file is rejected so the command
            // never declares a size of 0.
            if (file.Length <= 0)
            {
                throw new CommandDUCreateException(ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_MESSAGE, ExceptionTypeDefinition.RESPONSE_SIZE_INVALID_CODE);
            }
            // The size is taken at construction; if the file changes before
            // transformFileDataToPackages runs, the declared size and the chunked data can differ.
            valueS = file.Length;
            this.filePath = filePath;
            // createCommand appends valueS, so it must run after the size is stored.
            createCommand();
        }

        public override void createCommand()
        {
            //拼接命令
            StringBuilder sb = new StringBuilder();
            sb.Append(commandPrefix);
            sb.Append(commandType);
            // D, O and X are joined with no separator between them; for example, after valueD, a
            // null o and a null x give "UNKNOWN.ttf".
            sb.Append(valueD);
            sb.Append(valueO);
            sb.Append(valueX);
            sb.Append(commandSeparator);
            // The byte count is written in decimal and followed by one more separator.
            sb.Append(valueS);
            sb.Append(commandSeparator);
            /*字节计数开始时的字符*/
            commandValue = sb.ToString();
        }


        /// <summary>
        /// 将数据转换为4K字节形式的数据保存至list中
        /// 
        /// 此方法主要用于下载文件，将文件数据转为4K/8K一块的数据便于传输
        /// </summary>
        /// <param name="packageSize">数据块大小，一般是4096/2-byte或8192/2-byte，即2048-byte或4096/2-byte</param>
        /// <returns>转换后的十六进制字符串列表</returns>
        public List<String> transformFileDataToPackages(int packageSize)
        {
            // Returns an empty list when packageSize is 0 or less; a read error throws, so a
            // partial file is never sent under the full declared size.
            List<String> packageList = new List<String>();
            FileStream fileStream = null;

            if (packageSize <= 0)
                return new List<String>();

            try
            {
                // Each file byte becomes two hex characters, so halving packageSize keeps each
                // string at packageSize characters. For example, 4096 reads 2048 bytes per chunk,
                // and a 5000-byte file yields chunks of 2048, 2048 and 904 bytes. A packageSize of
                // 1 gives chunkSize 0; the first read then returns 0 and the list comes back
                // empty.
                int chunkSize = packageSize / 2;

                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                long fileSize = fileStream.Length;

                int readCount = 0;
                int offset = 0;

                while (fileSize > 0)
                {
                    byte[] bytes = null;
                    // The position is set from offset on each pass, and offset advances by the
                    // count actually read.
                    fileStream.Position = offset;

                    // The last chunk is sized to the bytes that remain, so the file's tail is not
                    // read into a full-sized buffer.
                    if (fileSize < chunkSize)
                    {
                        bytes = new byte[fileSize];
                        readCount = fileStream.Read(bytes, 0, Convert.ToInt32(fileSize));
                    }
                    else
                    {
                        bytes = new byte[chunkSize];
                        readCount = fileStream.Read(bytes, 0, chunkSize);
                    }


                    // A zero-byte read stops the loop even if fileSize is still above zero.
                    if (readCount == 0)
                    {
                        break;
                    }

                    offset = offset + readCount;
                    fileSize = fileSize - readCount;

                    if (bytes == null || bytes.Length == 0)
                    {
                        continue;
                    }


                    StringBuilder str = new StringBuilder();

                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // Each byte becomes two uppercase hex digits; for example, 0x0A becomes
                        // "0A".
                        str.Append(string.Format("{0:X2}", bytes[i]));
                    }

                    packageList.Add(str.ToString());
                }
            }
            catch (IOException)
            {
                // FileNotFoundException derives from IOException, so a file removed since
                // construction also ends up as this exception.
                throw new CommandDUCreateException(ExceptionTypeDefinition.COMMAND_DU_CREATE_ERROR_MESSAGE, ExceptionTypeDefinition.COMMAND_DU_CREATE_ERROR_CODE);
            }
            finally
            {
                if (fileStream != null)
                {
                    // Closing in finally releases the file handle on both success and failure.
                    fileStream.Close();
                }
            }

            return packageList;
        }

    }
}
