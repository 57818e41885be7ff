/*
 * Static logging facade that writes timestamped lines to the file named in the log config. Each
 * level has a tag overload and a shorthand that uses the fixed TAG; both wrap Output in a try
 * block whose empty catch keeps logging errors from reaching callers.
 */
using System;
namespace XT3000PrinterLibrary.LoggerUtils
{
    public class Logger
    {
        /// <summary>
        /// Taken once from the LogConfig singleton, so edits to the config file are not picked up
        /// while the process runs.
        /// </summary>
        private static LogConfig config = LogConfig.GetLogConfig();
        private const string TAG = "ZALLEDEX";
        public static void Info(string tag, string message)
        {
            try
            {
                if (config != null)
                {
                    Output(config.InfoOpen, "[INFO] " + tag, message);
                }
            }
            catch (Exception)
            {
            }

        }
        public static void Info(string message)
        {
            Info(TAG, message);
        }

        public static void Warn(string tag, string message)
        {
            try
            {
                if (config != null)
                {
                    Output(config.WarnOpen, "[WARN] " + tag, message);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Warn(string message)
        {
            Warn(TAG, message);
        }

        public static void Error(string tag, string message)
        {
            try
            {
                if (config != null)
                {
                    Output(config.ErrorOpen, "[ERROR] " + tag, message);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Error(string message)
        {
            Error(TAG, message);
        }

        /// <summary>
        /// Writes only when the file output flag, a parsed config and this level's switch are all
        /// set. Each line is timestamp, level and tag, message and CRLF; once the file reaches
        /// FileMaxSize bytes it is deleted and restarted with just this line.
        /// </summary>
        private static void Output(bool logOpen, string tag, string message)
        {
            string timeFormat = "MM/dd/yyyy HH:mm:ss:fff";
            string content = DateTime.Now.ToString(timeFormat) + " " + tag + ": " + message + "\r\n";
            if (config != null && config.ConfigObject != null && config.OutputLogFlag && logOpen)
            {
                if (FileUtils.GetFileSizeBytes(config.ConfigObject.OutputFilePath) >= config.ConfigObject.FileMaxSize)
                {
                    FileUtils.DeleteFile(config.ConfigObject.OutputFilePath);
                    FileUtils.WriteFile(config.ConfigObject.OutputFilePath, content, System.IO.FileMode.Create);
                }
                else
                {
                    FileUtils.WriteFile(config.ConfigObject.OutputFilePath, content, System.IO.FileMode.Append);
                }
            }
        }
    }
}
