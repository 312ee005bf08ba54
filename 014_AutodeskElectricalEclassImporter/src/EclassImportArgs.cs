using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Utils;

namespace Autodesk.Electrical.Eclass.Importer;

/// <summary>
/// ECLASS DWG import arguments
/// Holds the target file, the cancellation token, the progress report and the report writer used by an import.
/// </summary>
public sealed class EclassImportArgs
{
    #region get/set wrapper to simplify the code.
    /// <summary>
    /// Each setting is backed by a nullable field so "never supplied" can be told apart from a
    /// value; null means unset and makes the getter throw.
    /// </summary>
    Components.EclassFileInfo? _file;
    /// <summary>
    /// Get/Set the target DWG ECLASS file information.
    /// </summary>
    /// <exception cref="ArgumentNullException">Exception if try to get the value when not provided.</exception>
    public EclassFileInfo File
    {
        get { return _file ?? throw new ArgumentNullException(nameof(File)); }
        // Assigning null resets the setting to unset, and the next read throws again.
        set { _file = value; }
    }

    /// <summary>
    /// CancellationToken is a struct, so it is wrapped in a nullable; otherwise an unset token
    /// would read as default and never signal cancellation.
    /// </summary>
    System.Threading.CancellationToken? _cancellationToken;
    /// <summary>
    /// Get / Set the CancellationToken for task cancellation.
    /// </summary>
    /// <exception cref="ArgumentNullException">Exception if try to get the value when not provided.</exception>
    public System.Threading.CancellationToken CancellationToken
    {
        // Reading the token before it is set throws rather than returning CancellationToken.None,
        // so an import cannot run uncancellable by accident.
        get { return _cancellationToken ?? throw new ArgumentNullException(nameof(CancellationToken)); }
        set { _cancellationToken = value; }
    }

    Action? _progressReport;
    /// <summary>
    /// Get / Set the progress message report.
    /// </summary>
    /// <exception cref="ArgumentNullException">Exception if try to get the value when not provided.</exception>
    public Action ProgressReport
    {
        get { return _progressReport ?? throw new ArgumentNullException(nameof(ProgressReport)); }
        set { _progressReport = value; }
    }

    ReportWriter? _reportWriter;
    /// <summary>
    /// Get / Set the ReportWriter
    /// </summary>
    /// <exception cref="ArgumentNullException">Exception if try to get the value when not provided.</exception>
    public ReportWriter ReportWriter
    {
        get { return _reportWriter ?? throw new ArgumentNullException(nameof(ReportWriter)); }
        set { _reportWriter = value; }
    }
    #endregion
}
