// Replacement of the maker's helper library (GeneralSources.Logging): log4net set up from the
// LoggerConfig.xml in the program's log folder.
using System;
using System.IO;
using log4net;
using log4net.Config;

namespace GeneralSources.Logging
{
    public static class Logger
    {
        public static ILog GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }
    }

    public static class LoggerConfig
    {
        public const string FileName = "LoggerConfig.xml";
        static string configured;

        /// <summary>log4net with its plain console setup, where no log folder is named.</summary>
        public static void configLogger()
        {
            if (configured != null) return;
            configured = "";
            BasicConfigurator.Configure();
        }

        /// <summary>log4net from LoggerConfig.xml in the log folder; the folder is created, and the file
        /// written there first where it is missing.</summary>
        public static void configLogger(string logDir)
        {
            if (logDir == configured) return;
            configured = logDir;
            // full first: Mono (MONO_IOMAP) maps the backslashes of a relative path such as XDOP\Log in
            // file access but not in CreateDirectory
            Directory.CreateDirectory(Path.GetFullPath(logDir));
            string file = Path.Combine(logDir, FileName);
            if (!File.Exists(file)) WriteLoggerConfigFile(logDir, Path.GetDirectoryName(Path.GetDirectoryName(logDir)));
            XmlConfigurator.Configure(new FileInfo(file));
        }

        /// <summary>Writes logDir\LoggerConfig.xml: a rolling log file in dataFolder\XDOP\Log.</summary>
        public static void WriteLoggerConfigFile(string logDir, string dataFolder)
        {
            Directory.CreateDirectory(logDir);
            string logFile = Path.Combine(Path.Combine(Path.Combine(dataFolder, "XDOP"), "Log"), "log.txt");
            File.WriteAllText(Path.Combine(logDir, FileName),
                "<log4net>\n" +
                "  <appender name=\"File\" type=\"log4net.Appender.RollingFileAppender\">\n" +
                "    <file value=\"" + System.Security.SecurityElement.Escape(logFile) + "\" />\n" +
                "    <appendToFile value=\"true\" />\n" +
                "    <maximumFileSize value=\"1MB\" />\n" +
                "    <maxSizeRollBackups value=\"5\" />\n" +
                "    <layout type=\"log4net.Layout.PatternLayout\">\n" +
                "      <conversionPattern value=\"%date [%thread] %-5level %logger - %message%newline\" />\n" +
                "    </layout>\n" +
                "  </appender>\n" +
                "  <root>\n    <level value=\"INFO\" />\n    <appender-ref ref=\"File\" />\n  </root>\n" +
                "</log4net>\n");
        }
    }
}
