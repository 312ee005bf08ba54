using System.Collections;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Migration entry info.
/// </summary>
public class EntryInfo
{
    /// <summary>
    /// Whether entry is selected.
    /// </summary>
    public bool selected;
    /// <summary>
    /// Whether is recursive.
    /// </summary>
    public bool recursive;
    /// <summary>
    /// The process type.
    /// </summary>
    public string processType;
    /// <summary>
    /// The extensions.
    /// </summary>
    public string extensions;
    /// <summary>
    /// The defalut copy or merge option.
    /// </summary>
    public string defaultCopyMergeOption = "IDS_OPTION_COPY";
    /// <summary>
    /// The defalut is overwrite.
    /// </summary>
    public bool defaultOverwrite = true;
    /// <summary>
    /// The processes.
    /// </summary>
    public ArrayList processes;
    /// <summary>
    /// Elements Name.
    /// </summary>
    public string name;
    /// <summary>
    /// Whether path defined in wd env file.
    /// </summary>
    public bool defineInWdEnv;
    /// <summary>
    /// Whether to backup
    /// </summary>
    public bool backup;
    /// <summary>
    /// The default source file location.
    /// </summary>
    public string defaultSource;
    /// <summary>
    /// The default destination location.
    /// </summary>
    public string defaultDest;
    /// <summary>
    /// Whether the file foud.
    /// </summary>
    public bool firstFound;
    /// <summary>
    /// Whether create destination location.
    /// </summary>
    public bool createDestFolder;
    /// <summary>
    /// Source registry key.
    /// </summary>
    public string sourceRegistryKey;
    /// <summary>
    /// Destination registry key.
    /// </summary>
    public string destinationRegistryKey;
    /// <summary>
    /// Whether visible in UI.
    /// </summary>
    public bool visible = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntryInfo"/> class.
    /// </summary>
    public EntryInfo()
    {
    }
}
