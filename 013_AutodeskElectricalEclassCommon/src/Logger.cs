using System;

namespace Autodesk.Electrical.Eclass.Common
{
    /// <summary>
    /// The importer's log: one file, opened by InitializeLogger and closed by TeminateLogger.
    /// Lines written while no log is open are dropped.
    /// </summary>
    public static class Logger
    {
        private static EclassLogger _logger;

        /// <summary>
        /// The log file: a bare file name until the host application puts it in its folder.
        /// </summary>
        public static string LogFile { get; set; } = "EclassImporter.log";

        public static void InitializeLogger()
        {
            TeminateLogger();
            _logger = new EclassLogger(LogFile);
        }

        public static void TeminateLogger()
        {
            _logger?.Dispose();
            _logger = null;
        }

        public static void Info(string message) => _logger?.Info(message);

        public static void Warning(string message) => _logger?.Warning(message);

        public static void Error(string message) => _logger?.Error(message);

        public static void Error(Exception exception) => _logger?.Error(exception);

        public static void Error(Exception exception, string message) => _logger?.Error(message, exception);
    }
}
