/*
 * Reads logger settings from an XML file and turns them into a ConfigObject holding the log file
 * path, its maximum size in bytes and a log level. Parse loads the document without an external
 * resolver and takes the text of the first log-output-path, log-file-max-size and log-level
 * elements. It falls back to defaults for anything missing or unparsable. It also makes sure the
 * log file exists on disk, creating it through FileUtils before returning, so callers can append
 * to it straight away.
 */
using System;
using System.Xml;

namespace XT3000PrinterLibrary.LoggerUtils
{
    /// <summary>
    /// Result of ConfigParser.Parse; FileMaxSize is in bytes, not megabytes.
    /// </summary>
    class ConfigObject
    {
        public string OutputFilePath { get; set; }
        public int FileMaxSize { get; set; }
        public LogLevelEnum LogLevel { get; set; }
    }

    class ConfigParser
    {
        /// <summary>
        /// maxLogSize, minLogSize and defaultLogSize count kilobytes. Multiplying by minLogSize
        /// (1024) turns them into bytes, and minLogSize squared is one megabyte, 1048576.
        /// </summary>
        private const int maxLogSize = 100 * 1024;
        private const int minLogSize = 1024;
        private const int defaultLogSize = 10 * 1024;
        private const string defaultLogLevel = "info";

        private string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        /// <summary>
        /// Raw strings from the XML are kept in fields. A Parse whose load fails therefore keeps
        /// any values an earlier Parse stored; on the first call they stay null.
        /// </summary>
        private string outputFilepath;
        private string fileMaxSize;
        private string logLevel;
        private string configFilePath;

        public ConfigParser(string configFilePath)
        {
            this.configFilePath = configFilePath;
        }

        public ConfigObject Parse()
        {
            ConfigObject configParamInstance = new ConfigObject();
            XmlDocument doc = new XmlDocument();
            // With no resolver set, DTDs and external entities referenced by the file are not
            // fetched.
            doc.XmlResolver = null;

            // Only the first element of each name is read. An absent element gives null without
            // throwing, while a missing or malformed file throws and is swallowed, leaving the
            // fields as they were.
            try
            {
                doc.Load(configFilePath);
                XmlNode outputFilepathNode = doc.GetElementsByTagName("log-output-path")[0];
                XmlNode fileMaxSizeNode = doc.GetElementsByTagName("log-file-max-size")[0];
                XmlNode logLevelNode = doc.GetElementsByTagName("log-level")[0];
                outputFilepath = outputFilepathNode != null ? outputFilepathNode.InnerText : null;
                fileMaxSize = fileMaxSizeNode != null ? fileMaxSizeNode.InnerText : null;
                logLevel = logLevelNode != null ? logLevelNode.InnerText : null;
            }
            catch (Exception e)
            {
            }
            long length = 0;

            try
            {
                // The cast applies before the multiply, so "2.7" becomes 2 MB = 2097152. The value
                // is clamped to between 1 MB and 100 MB, multiplied as a long so that a large value
                // does not wrap. A missing value throws and gives the 10 MB default.
                length = (int)double.Parse(fileMaxSize) * (long)minLogSize * minLogSize;
                if (length > (maxLogSize * minLogSize))
                {
                    length = maxLogSize * minLogSize;
                }
                else if (length < (minLogSize * minLogSize))
                {
                    length = minLogSize * minLogSize;
                }
            }
            catch (Exception e)
            {
                length = defaultLogSize * minLogSize;
            }
            // A null or empty path selects the default log file under the common application data
            // folder.
            if (outputFilepath == null || outputFilepath == "")
            {
                outputFilepath = dataFolder + "\\ZALLEDEX\\ZALLEDEX-PC.log";
            }
            // CreateFile does not create folders, so a path whose directory is absent throws and
            // sends control to the fallback below.
            if (!FileUtils.FileExists(outputFilepath))
            {
                try
                {
                    FileUtils.CreateFile(outputFilepath);
                }
                catch (Exception e)
                {
                    // If the configured file cannot be created, the default path is used and
                    // created when missing; a failure there is swallowed by WriteFile.
                    outputFilepath = dataFolder + "\\ZALLEDEX\\ZALLEDEX-PC.log";
                    FileUtils.WriteFile(outputFilepath, "", System.IO.FileMode.Append);
                }
            }
            if (logLevel == null || logLevel == "")
            {
                logLevel = defaultLogLevel;
            }
            // Matching ignores case, so "WARN" gives Warn, and any other value, such as "debug",
            // gives Info.
            switch (logLevel.ToLower())
            {
                case defaultLogLevel:
                    configParamInstance.LogLevel = LogLevelEnum.Info;
                    break;
                case "warn":
                    configParamInstance.LogLevel = LogLevelEnum.Warn;
                    break;
                case "error":
                    configParamInstance.LogLevel = LogLevelEnum.Error;
                    break;
                default:
                    configParamInstance.LogLevel = LogLevelEnum.Info;
                    break;
            }
            // The clamped length is at most 104857600 bytes, so the narrowing cast to int cannot
            // overflow.
            configParamInstance.FileMaxSize = (int)length;
            configParamInstance.OutputFilePath = outputFilepath;
            return configParamInstance;
        }
    }
}
