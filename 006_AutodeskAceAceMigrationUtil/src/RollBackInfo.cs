namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Contain the paths of the customization and install folders to be rolled back.
/// </summary>
public class RollBackInfo
{
    /// <summary>
    /// Customized folder read from wd.env.
    /// </summary>
    public string envCustomizedPath;

    /// <summary>
    /// Path to default install folder.
    /// </summary>
    public string defaultPath;

    /// <summary>
    /// Initializes a new instance of the <see cref="RollBackInfo"/> class.
    /// </summary>
    /// <param name="envPath">Customized folder read from wd.env.</param>
    /// <param name="installPath">Path to default install folder.</param>
    public RollBackInfo(string envPath, string installPath)
    {
        // Only the two paths are stored. This object does not check them or act on them.
        envCustomizedPath = envPath;
        defaultPath = installPath;
    }
}
