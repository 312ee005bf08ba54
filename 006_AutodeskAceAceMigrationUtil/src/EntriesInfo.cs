using System.Collections.Generic;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Migration entries info.
/// </summary>
public class EntriesInfo
{
    /// <summary>
    /// Whether entries are selected.
    /// </summary>
    public bool selected;
    /// <summary>
    /// The copy type.
    /// </summary>
    public Dialog.CopyType copyType;
    /// <summary>
    /// The entries data.
    /// </summary>
    public Dictionary<string, EntryInfo> entryData;
    /// <summary>
    /// Elements Name.
    /// </summary>
    public string name;

    /// <summary>
    /// Initializes a new instance of the <see cref="EntriesInfo"/> class.
    /// </summary>
    public EntriesInfo()
    {
    }
}
