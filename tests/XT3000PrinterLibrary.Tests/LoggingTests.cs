/*
 * Checks that ConfigParser reads the output path, maximum file size and level from an XML log
 * config and creates the output file. Also checks that the static Log class hands its V, VM and VT
 * calls to the logger given to SetLogger. Each test instance works in its own folder under the
 * temp directory. The constructor creates that folder and Dispose removes it with its contents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using XT3000PrinterLibrary.LoggerUtils;
using XT3000PrinterLibrary.Utils;

namespace XT3000PrinterLibrary.Tests
{
    /// <summary>
    /// J17: the log configuration file and the pluggable Log.V logger.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "xt-log-" + Guid.NewGuid().ToString("N"));

        public LoggingTests() => Directory.CreateDirectory(folder);

        public void Dispose()
        {
            Directory.Delete(folder, true);
            // Log keeps the logger statically, so it is reset here; otherwise later tests would
            // keep writing into this test's list.
            Log.SetLogger(null);
        }

        /// <summary>
        /// Sizes are in megabytes. 250 is held to a 100 MB ceiling, 2.7 comes out as 2 MB, 0.5 is
        /// raised to 1 MB, and text that is not a number gives 10 MB. "WARN" and "error" match
        /// whatever their case, while "debug" and an empty level both give Info.
        /// </summary>
        [Theory]
        [InlineData("250", "WARN", 100 * 1024 * 1024, "Warn")]
        [InlineData("2.7", "error", 2 * 1024 * 1024, "Error")]
        [InlineData("0.5", "debug", 1024 * 1024, "Info")]
        [InlineData("many", "", 10 * 1024 * 1024, "Info")]
        public void ConfigParser_ReadsLevelClampsSizeAndCreatesTheOutputFile(string size, string level, int expectedSize, string expectedLevel)
        {
            string output = Path.Combine(folder, "printer.log");
            string config = Path.Combine(folder, "Log.config");
            File.WriteAllText(config, "<config><log-output-path>" + output + "</log-output-path><log-file-max-size>" + size
                + "</log-file-max-size><log-level>" + level + "</log-level></config>");

            ConfigObject parsed = new ConfigParser(config).Parse();

            Assert.Equal(expectedSize, parsed.FileMaxSize);
            Assert.Equal(expectedLevel, parsed.LogLevel.ToString());
            Assert.Equal(output, parsed.OutputFilePath);
            // Parse itself creates the output file, since nothing in the test writes to it.
            Assert.True(File.Exists(output));
        }

        [Fact]
        public void ConfigParser_WhenTheConfiguredFileCannotBeCreated_CreatesTheFallbackFile()
        {
            string config = Path.Combine(folder, "Log.config");
            // The "missing" folder is never created, so the configured file cannot be made and
            // Parse falls back to a fixed log file under the common application data folder.
            File.WriteAllText(config, "<config><log-output-path>" + Path.Combine(folder, "missing", "printer.log") + "</log-output-path></config>");
            string fallback = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ZALLEDEX\\ZALLEDEX-PC.log";
            // That file belongs to the machine, not the test folder, so it is deleted afterwards
            // only if this test created it.
            bool existed = File.Exists(fallback);

            ConfigObject parsed = new ConfigParser(config).Parse();

            Assert.Equal(fallback, parsed.OutputFilePath);
            Assert.True(File.Exists(fallback));
            if (!existed)
            {
                File.Delete(fallback);
            }
        }

        /// <summary>
        /// Lines records each call as "tag|message" so the test can compare exact strings.
        /// </summary>
        private class Lines : ILogger
        {
            public readonly List<string> Written = new List<string>();

            public void V(string tag, string message) => Written.Add(tag + "|" + message);
        }

        [Fact]
        public void SetLogger_ReceivesTheLogVLines()
        {
            var lines = new Lines();
            Log.SetLogger(lines);

            Log.V("tag", "one");
            // Calls with no tag use Global.LOG_FOLDER_NAME. VM adds the caller's class and method
            // name, and VT wraps a varying part in "t(" and ")", so only its start and end are
            // checked.
            Log.V("two");
            Log.VM("three");
            Log.VT("four");

            Assert.Equal("tag|one", lines.Written[0]);
            Assert.Equal(Global.LOG_FOLDER_NAME + "|two", lines.Written[1]);
            Assert.Equal(Global.LOG_FOLDER_NAME + "|LoggingTests.SetLogger_ReceivesTheLogVLines: three", lines.Written[2]);
            Assert.StartsWith(Global.LOG_FOLDER_NAME + "|t(", lines.Written[3]);
            Assert.EndsWith("): four", lines.Written[3]);
        }
    }
}
