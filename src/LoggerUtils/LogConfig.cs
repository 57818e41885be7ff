/*
 * Holds the process-wide logging switches, read once when the class is first used from a config
 * file under the common application data folder. If the file exists, output is enabled and its
 * parsed log level opens that level and the ones above it; if the file is missing, every switch
 * stays off.
 */
using System;

namespace XT3000PrinterLibrary.LoggerUtils
{
    class LogConfig
    {
        public bool InfoOpen { get; private set; } = false;
        public bool WarnOpen { get; private set; } = false;
        public bool ErrorOpen { get; private set; } = false;
        public bool OutputLogFlag { get; private set; } = false;
        public ConfigObject ConfigObject { get; private set; } = null;
        private static string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static LogConfig Config = new LogConfig(dataFolder + "/ZALLEDEX/Log.config");
        private LogConfig(string configFilePath)
        {
            if (FileUtils.FileExists(configFilePath))
            {
                OutputLogFlag = true;
                ConfigObject = new ConfigParser(configFilePath).Parse();
                // Info opens all three levels, Warn opens Warn and Error, Error opens only Error;
                // any other level, or a null parse result, leaves all three closed while
                // OutputLogFlag is still true.
                if (ConfigObject != null)
                {
                    if (ConfigObject.LogLevel == LogLevelEnum.Info)
                    {
                        InfoOpen = true;
                        WarnOpen = true;
                        ErrorOpen = true;
                    }
                    else if (ConfigObject.LogLevel == LogLevelEnum.Warn)
                    {
                        InfoOpen = false;
                        WarnOpen = true;
                        ErrorOpen = true;
                    }
                    else if (ConfigObject.LogLevel == LogLevelEnum.Error)
                    {
                        InfoOpen = false;
                        WarnOpen = false;
                        ErrorOpen = true;
                    }
                }
            }
            else
            {
                OutputLogFlag = false;
            }
        }
        public static LogConfig GetLogConfig()
        {
            return Config;
        }
    }
}
