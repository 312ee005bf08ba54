using System;
using Autodesk.Ace.AceMigrationUtil.Dialog;
using Autodesk.Ace.AceMigrationUtil.Process;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Holds the arguments of a process, in the order the process constructors take them, and
/// creates the process class that a settings entry names.
/// </summary>
public class ProcessFactory
{
    readonly string m_source;
    readonly string m_destination;
    readonly bool m_overwrite;
    readonly string m_processType;
    readonly string m_copyMergeOption;
    readonly CopyType m_copyType;
    readonly bool m_recursive;
    readonly bool m_firstFound;
    readonly bool m_isBackup;
    readonly string m_otherOptions;
    readonly string m_defaultSource;
    readonly string m_defaultDestination;

    public ProcessFactory(string source, string destination, bool overwrite, string processType, string copyMergeOption,
        CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
        string defaultSource, string defaultDestination)
    {
        m_source = source;
        m_destination = destination;
        m_overwrite = overwrite;
        m_processType = processType;
        m_copyMergeOption = copyMergeOption;
        m_copyType = copyType;
        m_recursive = recursive;
        m_firstFound = firstFound;
        m_isBackup = isBackup;
        m_otherOptions = otherOptions ?? string.Empty;
        m_defaultSource = defaultSource;
        m_defaultDestination = defaultDestination;
    }

    /// <summary>The process of the named class; null for a name that is no process.</summary>
    public FileProcess CreateProcessByType(string processType)
    {
        Type type = typeof(FileProcess).Assembly.GetType(typeof(FileProcess).Namespace + "." + processType);
        if (type == null || type.IsAbstract || !typeof(FileProcess).IsAssignableFrom(type))
            return null;
        return (FileProcess)Activator.CreateInstance(type, m_source, m_destination, m_overwrite, m_processType, m_copyMergeOption,
            m_copyType, m_recursive, m_firstFound, m_isBackup, m_otherOptions, m_defaultSource, m_defaultDestination);
    }
}
