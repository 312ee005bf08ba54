/*
 * Base for database processes: it passes every setting through to FileProcess and clears
 * UpdateStatus. It adds GetBackupFilePath, which subclasses call after writing a file to find the
 * latest backup lying beside it, chosen by file creation time.
 */
using System;
using System.IO;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public abstract class DBProcess : FileProcess
    {
        public DBProcess(string source, string destination, bool overwrite, string processType,
            string copyMergeOption,
            Dialog.CopyType copyType, bool recursive, bool firstFound, bool isBackup, string otherOptions,
            string defaultSource, string defaultDestination)
            : base(source, destination, overwrite, processType, copyMergeOption, copyType, recursive,
                firstFound, isBackup, otherOptions, defaultSource, defaultDestination)
        {
            this.UpdateStatus = null;
        }

        /// <summary>
        /// Returns the newest-created sibling of targetFile that looks like its backup, or an empty
        /// string when targetFile does not exist or no sibling qualifies. Example: for
        /// default_cat.mdb, default_cat.bak and default_cat_1.mdb both qualify and the one created
        /// later wins, while default_cat.mdb itself and default_cat.txt are skipped.
        /// </summary>
        protected string GetBackupFilePath(string targetFile)
        {
            string backupFilePath = string.Empty;
            if (File.Exists(targetFile))
            {
                string fileNameWithoutExt = Path.GetFileNameWithoutExtension(targetFile).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                string fileExt = Path.GetExtension(targetFile).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                // Starts at DateTime.MinValue, so the first qualifying file replaces it, and a
                // later file with an equal creation time does not.
                DateTime maxDateTime = new DateTime();
                string[] sourceFiles = Directory.GetFiles(Common.GetDirectory(targetFile));
                foreach (string file in sourceFiles)
                {
                    string backupExt = Path.GetExtension(file).ToLower(System.Globalization.CultureInfo.CurrentCulture);
                    // The name test runs on the lower-cased full path, and the target's own file
                    // name is excluded case-insensitively.
                    if (file.ToLower(System.Globalization.CultureInfo.CurrentCulture).Contains(fileNameWithoutExt)
                        && string.Compare(Path.GetFileName(file), Path.GetFileName(targetFile), StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        if (string.Compare(backupExt, ".bak", StringComparison.CurrentCultureIgnoreCase) == 0
                            || string.Compare(backupExt, fileExt, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            DateTime createTime = File.GetCreationTime(file);
                            if (DateTime.Compare(maxDateTime, createTime) < 0)
                            {
                                maxDateTime = createTime;
                                backupFilePath = file;
                            }
                        }
                    }
                }
            }

            return backupFilePath;
        }
    }
}
