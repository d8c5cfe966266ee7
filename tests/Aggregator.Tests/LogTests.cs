/*
 * Checks that configuring one named rolling-file logger from a log4net XML file sends its messages
 * to the file that configuration names. The test writes a config with a plain file appender and a
 * bare %m layout, then builds the logger by reflection under a fresh name. It configures the
 * logger, logs one message and compares the whole file content.
 */
using System;
using System.IO;
using PosAggregator;
using Xunit;

namespace Aggregator.Tests
{
    /// <summary>
    /// The program's rolling log file (Log4NetRollingFile, one log4net repository per logger name).
    /// </summary>
    public class LogTests
    {
        [Fact]
        public void Configure_AppliesTheFileToThisLogger()
        {
            // A fresh name per run gives a logger that no earlier test has configured. The same
            // name also names the temporary config and log files, so parallel runs do not share
            // them.
            string name = Pg.NewServerName();
            string config = Path.Combine(Path.GetTempPath(), name + ".xml"), file = Path.Combine(Path.GetTempPath(), name + ".txt");
            File.WriteAllText(config, "<log4net><appender name='f' type='log4net.Appender.FileAppender'><file value='" + file
                + "' /><lockingModel type='log4net.Appender.FileAppender+MinimalLock' /><layout type='log4net.Layout.PatternLayout' value='%m' /></appender>"
                + "<root><appender-ref ref='f' /></root></log4net>");
            try
            {
                // The type is looked up by name with throwOnError set to true, so a type that
                // cannot be found fails the test here instead of giving null.
                Type type = typeof(PosAggregatorClient).Assembly.GetType("DRAREREX.Framework.Utility.Logging.Log4NetRollingFile", true);
                object log = Activator.CreateInstance(type, name);
                type.GetMethod("Configure").Invoke(log, new object[] { config });
                type.GetMethod("Info", new[] { typeof(object) }).Invoke(log, new object[] { "configured" });

                // MinimalLock holds the file only while each message is written, so the file can
                // be read here while the logger still exists.
                Assert.Equal("configured" + Environment.NewLine, File.ReadAllText(file));
            }
            finally
            {
                File.Delete(config);
                File.Delete(file);
            }
        }
    }
}
