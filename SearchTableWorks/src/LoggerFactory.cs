/*
 * Supplies the shared logger factory. The static constructor makes sure a log folder exists under
 * the user's personal documents folder and fixes the log file path.
 */
using System;
using System.IO;

using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;

namespace SearchTableWorks
{
    public class LoggerFactory
    {
        public static string LogFilePath;
        private static ILoggerFactory _instance;

        static LoggerFactory()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Example Vendor\Logs");
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            LogFilePath = Path.Combine(dir, "SearchTableWorks.log");
        }

        public static ILoggerFactory Instance
        {
            get
            {
                // Creates a text logger factory for LogFilePath on first access, unless
                // SetLoggerFactory has already supplied one. Setting null makes the next access
                // recreate the default.
                return _instance ?? (_instance = new SimpleTextLoggerFactory(LogFilePath));
            }
        }
        public static void SetLoggerFactory(ILoggerFactory loggerFactory)
        {
            _instance = loggerFactory;
        }
    }
}
