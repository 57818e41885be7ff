/*
 * Static helpers over System.IO that the logger uses to test, create, read, write, size and delete
 * files. ReadFile and WriteFile convert between text and bytes with the system default encoding
 * and swallow every exception. CreateFile, DeleteFile and GetFileSizeBytes let exceptions reach
 * the caller, and ConfigParser catches the one from CreateFile to fall back to its default path.
 */
using System;
using System.IO;
using System.Text;

namespace XT3000PrinterLibrary.LoggerUtils
{
    class FileUtils
    {

        /// <summary>
        /// 读取文件是否存在
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// 读取文件中的内容
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public static string ReadFile(string filePath)
        {
            // Stays null when the file cannot be opened or read, so callers get null rather than
            // an empty string; an empty file gives an empty string.
            string content = null;
            try
            {
                // 将 txt 文件读成流
                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // 文件长度
                Int32 fileLength = (Int32)fileStream.Length;
                // 创建一个字符数组，长度为文件长度
                Byte[] fileByteArray = new Byte[fileLength];
                // 读取文件，并将内容转成字符数组
                fileStream.Read(fileByteArray, 0, fileLength);
                // 转换为字符串  
                content = Encoding.Default.GetString(fileByteArray);
                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception ex)
            {
            }

            return content;
        }

        /// <summary>
        /// 覆盖该文件的内容
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="content">文件内容</param>
        /// <param name="fileMode">文件模式</param>
        public static void WriteFile(string filePath, string content, FileMode fileMode)
        {
            try
            {
                // FileShare.ReadWrite lets other handles read and write the file while it is open.
                // FileMode.Append creates a missing file and writes at its end, so empty content
                // with Append only ensures the file exists.
                FileStream fileStream = new FileStream(filePath, fileMode, FileAccess.Write, FileShare.ReadWrite);
                //把字符串转成字符数组
                Byte[] contentByteArray = Encoding.Default.GetBytes(content);
                fileStream.Write(contentByteArray, 0, contentByteArray.Length);
                fileStream.Close();
                fileStream.Dispose();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void DeleteFile(string filePath)
        {
            // A missing file is skipped, but a file that is in use still makes File.Delete throw
            // to the caller.
            if (FileExists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 获取文件大小（字节）
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns></returns>
        public static int GetFileSizeBytes(string filePath)
        {
            // FileInfo.Length throws FileNotFoundException for a missing file.
            FileInfo fileInfo = new FileInfo(filePath);
            return (int)fileInfo.Length;
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="filePath"></param>
        public static void CreateFile(string filePath)
        {
            // File.Create truncates an existing file to zero length. Closing the returned stream
            // at once releases the handle so later writes can open the file.
            File.Create(filePath).Close();
        }
    }
}
