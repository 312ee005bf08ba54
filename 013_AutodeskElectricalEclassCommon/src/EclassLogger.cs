/*
 * Writes timestamped, pipe-separated log lines to one file, appending to what is already there.
 * The constructor makes sure the directory and the file exist, then keeps a StreamWriter open for
 * the object's whole life. Each logging method checks its flag in LoggingLevel, formats the line
 * with GetMessageString, writes it and flushes. Every write sits in an empty catch, so a logging
 * failure never reaches the caller. Dispose flushes and closes the writer, and nothing can be
 * logged after that.
 */
using System;
using System.IO;
using Autodesk.Electrical.Eclass.Common;


namespace Autodesk.Electrical.Eclass.Common
{
    internal sealed class EclassLogger : IDisposable
    {
        private TextWriter _writer;
        private bool _disposed;

        /// <summary>
        /// A flags value; clearing a flag (for example, leaving only Errors) makes the matching
        /// methods do nothing.
        /// </summary>
        public LoggingLevel LoggingLevel { get; set; } = LoggingLevel.Errors | LoggingLevel.Warnings | LoggingLevel.Info;
        public EclassLogger(string logFilePath)
        {
            LogFilePath = logFilePath;

           
            string directoryPath = Path.GetDirectoryName(logFilePath) ?? string.Empty;
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            
            if (!File.Exists(logFilePath))
            {
                // Close releases the handle that File.Create opened, so the StreamWriter below can
                // open the same file.
                File.Create(logFilePath).Close();
            }

            // With append set to true, earlier log content is kept across sessions.
            _writer = new StreamWriter(logFilePath, true);
        }

        public string LogFilePath { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Error(string message)
        {
            // Any exception, including one from writing after Dispose, is swallowed so that
            // logging never breaks the calling code.
            try
            {
                if (LoggingLevel.HasFlag(LoggingLevel.Errors))
                {
                    _writer.WriteLine(GetMessageString(message, LoggingLevel.Errors));
                    _writer.Flush();
                }
            }
            catch { }
        }

        public void Error(string message, Exception exception)
        {
            try
            {
                if (LoggingLevel.HasFlag(LoggingLevel.Errors))
                {
                    // An empty Message falls back to the inner exception's message, or to the
                    // fixed text if there is no inner exception.
                    string exceptionMessage = string.IsNullOrEmpty(exception.Message)
                        ? exception.InnerException?.Message ?? "Empty exception message"
                        : exception.Message;

                    // For example, message "Load failed" and exception text "Denied" give the body
                    // "Load failed|Exception: Denied".
                    _writer.WriteLine(GetMessageString(message + "|Exception: " + exceptionMessage, LoggingLevel.Errors));
                    _writer.Flush();
                }
            }
            catch { }

        }
        public void Error(Exception exception)
        {
            try
            {
                if (LoggingLevel.HasFlag(LoggingLevel.Errors))
                {
                    string exceptionMessage = string.IsNullOrEmpty(exception.Message)
                       ? exception.InnerException?.Message ?? "Empty exception message"
                       : exception.Message;

                    _writer.WriteLine(GetMessageString(exceptionMessage, LoggingLevel.Errors));
                    _writer.Flush();
                }
            }
            catch { }
        }

        public void Warning(string message)
        {
            try
            {
                if (LoggingLevel.HasFlag(LoggingLevel.Warnings))
                {
                    _writer.WriteLine(GetMessageString(message, LoggingLevel.Warnings));
                    _writer.Flush();
                }
            }
            catch { }
        }

        public void Info(string message)
        {
            try
            {
                if (LoggingLevel.HasFlag(LoggingLevel.Info))
                {
                    _writer.WriteLine(GetMessageString(message, LoggingLevel.Info));
                }
                // Unlike in the other methods, this flush runs even when Info is filtered out.
                _writer.Flush();
            }
            catch { }
        }

        private static string GetMessageString(string message, LoggingLevel level)
        {
            // Callers always pass a single flag; a combined value would map to the empty label.
            string levelString = level switch
            {
                LoggingLevel.Errors => "ERROR",
                LoggingLevel.Warnings => "WARNING",
                LoggingLevel.Info => "INFO",
                _ => string.Empty
            };
            // Warning("Low disk") writes the current-culture timestamp, then "|WARNING|Low disk|",
            // which ends with a trailing pipe.
            return $"{DateTime.Now}|{levelString}|{message}|";
        }

        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Pending text is flushed before the writer is closed, so the last entries
                    // reach the file.
                    _writer.Flush();
                    _writer.Close();
                    _writer.Dispose();
                }
                // The flag makes a repeated Dispose a no-op instead of touching a closed writer.
                _disposed = true;
            }
        }


    }
}
