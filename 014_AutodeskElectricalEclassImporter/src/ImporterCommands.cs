using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autodesk.Electrical.Eclass.Common.Constants;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Utils;

namespace Autodesk.Electrical.Eclass.Importer
{
    /// <summary>
    /// The import that the importer window runs once its validation stage has finished, apart from
    /// EclassImporter.StartImport itself: the report path of the package folder, the arguments of
    /// each validated file, and the summary of the results.
    /// </summary>
    public static class ImporterCommands
    {
        /// <summary>The import report of the package folder, in its import reports folder.</summary>
        public static string GetImportReportPath(string packageFolder)
        {
            return ReportWriter.GetReportFilePathForFolder(packageFolder, FileConstants.PathToImportReports);
        }

        /// <summary>The import's arguments for each file the stage validated that has a Correct component.</summary>
        public static List<EclassImportArgs> GetImportArgs(IEnumerable<EclassFileInfo> files, CancellationToken token, Action progressReport, ReportWriter reportWriter)
        {
            return files
                .Where(f => f.Components.Any(c => c.Status == ValidationStatus.Correct))
                .Select(f => new EclassImportArgs { File = f, CancellationToken = token, ProgressReport = progressReport, ReportWriter = reportWriter })
                .ToList();
        }

        public static string GetImportSummary(IEnumerable<ImportResult> results, string reportPath)
        {
            var list = results.ToList();
            return $"{list.Count(r => r.IsSucceed)} of {list.Count} files imported: {list.Sum(r => r.ComponentsCount)} components, " +
                $"{list.Sum(r => r.FootprintsCount)} footprints, {list.Sum(r => r.PartsCount)} part files.{Environment.NewLine}Report: {reportPath}";
        }
    }
}
