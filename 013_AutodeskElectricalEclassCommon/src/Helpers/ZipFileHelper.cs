/*
 * Extracts every entry of a zip archive under a destination folder, creating subfolders as it goes
 * and overwriting existing files only when asked. An entry whose resolved path leaves that folder
 * stops the extraction with an IOException.
 */
using System.IO;
using System.IO.Compression;

namespace Autodesk.Electrical.Eclass.Common.Helpers
{
    /// <summary>
    /// ZipFile.ExtractToDirectory with the choice to overwrite existing files, which the .NET
    /// Framework's ZipFile lacks.
    /// </summary>
    public static class ZipFileHelper
    {
        public static void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, bool overwriteFiles)
        {
            string folder = Path.GetFullPath(destinationDirectoryName);
            using (ZipArchive archive = ZipFile.OpenRead(sourceArchiveFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // GetFullPath folds any ".." in the entry name, so an entry such as "../x.dwg"
                    // fails the prefix check below.
                    string target = Path.GetFullPath(Path.Combine(folder, entry.FullName));
                    if (!target.StartsWith(folder, System.StringComparison.OrdinalIgnoreCase))
                        throw new IOException("The archive entry " + entry.FullName + " is outside the folder.");
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // An entry with an empty Name is a folder entry, so only its directory is
                    // created.
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(target, overwriteFiles);
                }
            }
        }
    }
}
