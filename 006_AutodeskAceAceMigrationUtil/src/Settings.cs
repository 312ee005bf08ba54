using System.Collections.Generic;
using System.Xml.Serialization;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Root of a .migr settings file: the releases it migrates from, each with its groups of entries.
/// </summary>
public class Settings
{
    [XmlElement("Version")]
    public List<Version> Versions = new();
}

/// <summary>
/// The settings for migrating from one release, named as that release is installed.
/// </summary>
public class Version
{
    [XmlAttribute]
    public string VersionName;
    [XmlAttribute]
    public bool Selected;
    [XmlElement("Entries")]
    public List<Entries> AllEntries = new();
}

/// <summary>
/// A group of entries; CopyType is the name of a Dialog.CopyType member.
/// </summary>
public class Entries
{
    [XmlAttribute]
    public string EntriesName;
    [XmlAttribute]
    public string CopyType;
    [XmlAttribute]
    public bool Selected;
    [XmlElement("Entry")]
    public List<Entry> AllEntry = new();
}

/// <summary>
/// One kind of support file or database; ProcessType names the process class that migrates it.
/// </summary>
public class Entry
{
    [XmlAttribute]
    public string EntryName;
    [XmlAttribute]
    public string ProcessType;
    [XmlAttribute]
    public string ExtSupported;
    [XmlAttribute]
    public bool Recursive;
    [XmlAttribute]
    public bool FirstFound;
    [XmlAttribute]
    public bool IsBackup;
    [XmlAttribute]
    public bool Selected;
    [XmlAttribute]
    public bool DefineInWdEnv;
    [XmlElement("File")]
    public List<FileInformation> Files = new();
}

/// <summary>
/// Where a file comes from and goes to, and how it is copied or merged.
/// </summary>
public class FileInformation
{
    public FileLocation Source = new();
    public FileLocation Destination = new();
    [XmlAttribute]
    public bool CreateDestFolder;
    [XmlAttribute]
    public bool CustomizedPath;
    [XmlAttribute]
    public bool Overwrite;
    [XmlAttribute]
    public string CopyMergeOption;
    [XmlAttribute]
    public string OtherOptions;
    [XmlAttribute]
    public string CustomizedExtension;
}

/// <summary>
/// A folder (which may hold %...% aliases, or be read from a value under the release's registry
/// key) and a file name or pattern in it.
/// </summary>
public class FileLocation
{
    [XmlAttribute]
    public string Path;
    [XmlAttribute]
    public string Filename;
    [XmlAttribute]
    public string RegistryKey;
    [XmlAttribute]
    public string DefaultPath;
}

