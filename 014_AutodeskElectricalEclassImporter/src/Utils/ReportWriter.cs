/*
 * Writes a plain-text import report, one line at a time, to a file it creates when constructed.
 * Its static helpers build timestamped report paths inside a report subfolder of the import folder
 * and create that subfolder. Write failures are logged, not thrown. Disposal flushes and closes
 * the file once.
 */
namespace Autodesk.Electrical.Eclass.Importer.Utils
{
    using System;
    using System.IO;

    using Autodesk.Electrical.Eclass.Common;

    public sealed class ReportWriter : IDisposable
    {
        // To detect redundant calls
        private bool _disposedValue;

        private TextWriter _writer;

        public ReportWriter(string reportFilePath)
        {
            this.FilePath = reportFilePath;
            // File.CreateText overwrites any existing file at this path, and the writer stays open
            // until Dispose.
            _writer = File.CreateText(this.FilePath);
        }

        // Public properties
        public string FilePath { get; }

        // Public methods

        public static string GetReportFilePathForFolder(string importPath, string reportPath)
        {
            var reportDir = Path.Combine(importPath, reportPath);
            Directory.CreateDirectory(reportDir);
            var importDir = new DirectoryInfo(importPath);
            // The name is the import folder's name plus a local timestamp with one-second
            // resolution, so two reports created in the same second get the same path.
            return Path.Combine(
                reportDir,
                $"{importDir.Name}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.txt");
        }

        public static string GetReportFilePathForFile(string globalImportPath, string importFilePath, string reportPath)
        {
            var reportDir = Path.Combine(globalImportPath, reportPath);
            Directory.CreateDirectory(reportDir);
            return Path.Combine(
                reportDir,
                $"{Path.GetFileNameWithoutExtension(importFilePath)}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.txt");
        }

        public void WriteText(string text)
        {
            try
            {
                // After Dispose the writer is null, so this call then does nothing.
                _writer?.WriteLine(text);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error during writing to report file.");
            }
        }

        /// <summary>
        /// Forwards to the explicit interface implementation so both entry points share one
        /// disposal path.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this).Dispose();
        }

        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Private methods
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _writer?.Flush();
                    _writer?.Dispose();
                }

                _writer = null;
                _disposedValue = true;
            }
        }
    }
}
