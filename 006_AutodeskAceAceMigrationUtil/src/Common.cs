using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;

#pragma warning disable CA1416

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Common class, contains common function and defined constants
/// </summary>
public sealed class Common
{
    /// <summary>
    /// Display external file number. 
    /// </summary>
    public const int DISPLAY_EXTERNAL_FILE_LEN = 45;
    /// <summary>
    /// Display path length.
    /// </summary>
    public const int DISPLAY_PATH_LEN = 60;

    /// <summary>
    /// Private constructor.
    /// </summary>
    private Common()
    {
    }

    /// <summary>
    /// Export ACE help file name.
    /// </summary>
    /// <value>
    /// The export ACE help file name.
    /// </value>
    public static string ACEHELPFILENAME
    {
        get
        {
            return AceCommonWrapper.Common.ACE_HELPFILENAME;
        }
    }

    /// <summary>
    /// Get package name by input name.
    /// </summary>
    /// <param name="name">The input need search name.</param>
    /// <returns>package name string.</returns>
    public static string GetElementName(string name)
    {
        return Autodesk.Ace.AceMigrationUtil.Properties.Resources.ResourceManager.GetString(name);
    }

    /// <summary>
    /// Check the validity of specified path or folder.
    /// </summary>
    /// <param name="files">the input migration elements.</param>
    /// <param name="validExts">the valid extension.</param>
    /// <param name="pathOnly">Whether pathOnly.</param>
    /// <returns>true or false.</returns>
    public static bool ValidateFiles(string files, string validExts, bool pathOnly)
    {
        try
        {
            if (string.IsNullOrEmpty(files))
            {
                return false;
            }

            if (validExts == null)
            {
                validExts = string.Empty;
            }

            string fileName = string.Empty;
            string tempDir = string.Empty;

            // Entries are separated by ';'. An entry with no folder part reuses the folder of the
            // last entry that had one, so "c:\a\x.dat;y.dat" checks "c:\a\y.dat". A bare name
            // before any folder is combined with an empty folder.
            foreach (string singleFile in files.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                fileName = singleFile;

                if (!string.IsNullOrEmpty(Path.GetDirectoryName(fileName)))
                {
                    tempDir = Path.GetDirectoryName(fileName);
                }
                else
                {
                    fileName = Path.Combine(tempDir, fileName);
                }

                if (pathOnly)
                {
                    // In path-only mode any entry with an extension fails, because every entry
                    // must name a folder.
                    if (!string.IsNullOrEmpty(Path.GetExtension(fileName)))
                    {
                        return false;
                    }
                }
                else
                {
                    // Lowercasing the extension only makes the check case-insensitive, provided validExts is
                    // itself lower case; the path keeps its case for file systems that are not.
                    string extType = Path.GetExtension(fileName).TrimStart('.').ToLower(CultureInfo.CurrentCulture);

                    // A '*' anywhere in validExts accepts every extension, even none. Otherwise
                    // the check is a substring match, so "dw" passes against a list holding "dwg".
                    if (!validExts.Contains("*"))
                    {
                        if (string.IsNullOrEmpty(extType) || (!validExts.Contains(extType)))
                        {
                            return false;
                        }
                    }
                }

                // Stops at the first entry that does not exist, so one bad entry fails the whole
                // list.
                if (!FileExisted(fileName))
                {
                    return false;
                }
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Check the specified file whether exists.
    /// </summary>
    /// <param name="file">the specified file.</param>
    /// <returns>True if the specified file exists.</returns>
    public static bool FileExisted(string file)
    {
        try
        {
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            // A path with no extension is treated as a folder. A file without an extension will
            // therefore test as missing.
            if (string.IsNullOrEmpty(Path.GetExtension(file)))
            {
                if (Directory.Exists(file))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                string fileFolder = GetDirectory(file);

                if (!Directory.Exists(fileFolder))
                {
                    return false;
                }
                else
                {
                    // "*.ext" is accepted once its folder exists, even if no file matches.
                    if (Path.GetFileNameWithoutExtension(file).Equals("*"))
                    {
                        return true;
                    }

                    // Split on ";" to filter out multi files in one entry.
                    string[] files = Path.GetFileName(file).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    if (files.Length != 0)
                    {
                        foreach (string filterFile in files)
                        {
                            // The name may hold wildcards, which are matched in the folder only,
                            // not in subfolders.
                            if (Directory.GetFiles(fileFolder, Path.GetFileName(filterFile)).Length == 0)
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                }
            }
        }
        catch
        {
            return false;
        }

        // Reached only when the name part splits into nothing.
        return false;
    }

    /// <summary>
    /// Read all info in the file.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <returns>Return file info.</returns>
    public static Collection<string> ReadFileInfo(string file)
    {
        Collection<string> fileInfo = [];
        using StreamReader sr = new(file, Encoding.Default, true);

        // Every line is kept, including blank and comment lines. Filtering is left to the caller.
        while (!sr.EndOfStream)
        {
            fileInfo.Add(sr.ReadLine());
        }

        return fileInfo;
    }

    /// <summary>
    /// Create the specified path.
    /// </summary>
    /// <param name="path"> the path which need be created.</param>
    public static void CreatePath(string path)
    {
        if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    /// <summary>
    /// Squish the path, if length is greater than display length.
    /// </summary>
    /// <param name="path">The path to be squished.</param>
    /// <param name="displayLen">The display length.</param>
    /// <param name="start">The start index of the path.</param>
    /// <param name="end">The end index of the path.</param>
    /// <returns>The squished path.</returns>
    public static string SquishPath(string path, int displayLen, int start, int end)
    {
        // Returns the start and end characters joined by "...\...". The result is start + end + 7
        // characters long, not displayLen. Example: start 20 and end 30 give 57 characters. start
        // and end must not exceed the path length, or the range throws.
        if (path.Length <= displayLen)
        {
            return path;
        }
        else
        {
            string end_path = path[^end..];
            string start_path = path[..start];
            return string.Format(CultureInfo.CurrentCulture, "{0}...\\...{1}", start_path, end_path);
        }
    }

    /// <summary>
    /// Check installation option is valid.
    /// </summary>
    /// <param name="option">The input install option.</param>
    /// <param name="copyType">Type of the copy.</param>
    /// <returns>
    /// True or false.
    /// </returns>
    public static bool ValidOption(string option, Dialog.CopyType copyType)
    {
        if (string.IsNullOrEmpty(option))
        {
            return false;
        }

        // Every token must be copy, merge or overwrite, compared case-insensitively, and at least
        // one must be copy or merge. Overwrite alone is rejected.
        string[] options = option.Split([';'], StringSplitOptions.RemoveEmptyEntries);
        bool copyMergeExists = false;
        foreach (string strOption in options)
        {
            if (strOption.Equals(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_COPY, StringComparison.CurrentCultureIgnoreCase) ||
                strOption.Equals(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_MERGE, StringComparison.CurrentCultureIgnoreCase))
            {
                copyMergeExists = true;
            }

            if (!strOption.Equals(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_OVERWRITE, StringComparison.CurrentCultureIgnoreCase) &&
                !strOption.Equals(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_COPY, StringComparison.CurrentCultureIgnoreCase) &&
                !strOption.Equals(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_MERGE, StringComparison.CurrentCultureIgnoreCase))
            {
                return false;
            }
        }

        if (!copyMergeExists)
        {
            return false;
        }

        // File copies allow no merge option. Other copy types may have copy or merge but not both.
        // These checks are substring tests on the whole option string.
        if (copyType == Dialog.CopyType.FileCopy)
        {
            if (option.ToLower(CultureInfo.CurrentCulture).Contains(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_MERGE.ToLower(CultureInfo.CurrentCulture)))
            {
                return false;
            }
        }
        else
        {
            if (option.ToLower(CultureInfo.CurrentCulture).Contains(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_COPY.ToLower(CultureInfo.CurrentCulture)) &&
                option.ToLower(CultureInfo.CurrentCulture).Contains(Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_MERGE.ToLower(CultureInfo.CurrentCulture)))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Gets the directory.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>Directory</returns>
    public static string GetDirectory(string filePath)
    {
        try
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }

            // For a ';' list only the first entry decides the folder.
            string[] splittedPaths = filePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (splittedPaths.Length > 1)
            {
                filePath = splittedPaths[0];
            }

            string filePathDir = string.Empty;

            // A path with an extension is taken as a file and yields its parent folder. Otherwise
            // the path itself is the folder. The result always ends with '\', unless an exception
            // turns it into an empty string.
            if (!string.IsNullOrEmpty(Path.GetExtension(filePath)))
            {
                filePathDir = Path.GetDirectoryName(filePath);
            }
            else
            {
                filePathDir = filePath;
            }

            if (!filePathDir.EndsWith(@"\", StringComparison.Ordinal))
            {
                filePathDir += @"\";
            }

            return filePathDir;
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Determines whether [has illegal character] [the specified path].
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>
    /// True or false.
    /// </returns>
    public static bool HasIllegalCharacter(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        Char[] invalidPathChars = Path.GetInvalidPathChars();

        if (path.IndexOfAny(invalidPathChars) < 0)
        {
            return false;
        }

        return true;
    }
}
