/*
 * Migrates the default catalog database by building command strings for
 * DBWrapperProcess.ExecDBMerge, which does the actual validation and merging. The constructor
 * turns option tokens in otherOptions into DatabaseOptions flags, which Merge passes on. Copy does
 * not copy the source directly. It copies the installed template catalog under the source's file
 * name and then merges the source into that copy. Read-only destinations are left untouched and
 * reported as success.
 */
using System;
using Autodesk.Ace.AceMigrationUtil.Properties;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    public class DefaultCatalogDBProcess : DBProcess
    {
        private DatabaseOptions m_dbOptions = new DatabaseOptions();

        private const string CATALOG_FILE_NAME = "default_cat.mdb";

        private string m_TemplateFilePath = "";


        public DefaultCatalogDBProcess(string source, string destination, bool overwrite, string processType,
                                       string copyMergeOption,
                                       Dialog.CopyType copyType, bool recursive, bool firstFound, bool isBackup,
                                       string otherOptions,
                                       string defaultSource, string defaultDestination)
            : base(
                source, destination, overwrite, processType, copyMergeOption, copyType, recursive, firstFound, isBackup,
                otherOptions, defaultSource, defaultDestination)
        {
            this.SetDBOptions(otherOptions);
        }

        public DatabaseOptions DbOptions
        {
            get { return m_dbOptions; }
            set { m_dbOptions = value; }
        }

        public string TemplateFilePath
        {
            get
            {
                // The path is computed once per instance; later reads return the cached value even
                // if the current language changes.
                if (string.IsNullOrEmpty(m_TemplateFilePath))
                {
                    string currentLanguage = AceMgdUtils.General.GetCurrentLanguage();
                    string aceExeFullPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                    int iIndex = aceExeFullPath.LastIndexOf('\\');
                    // Example: C:\App\app.exe gives exedir C:\App\, so the template is
                    // C:\App\Acade\<language>\DB\default_cat.mdb.
                    string exedir = aceExeFullPath.Substring(0, iIndex + 1);
                    // Under Mono the process is the runtime, whose path holds no '\', so exedir is
                    // empty and the path is relative to the current folder; made full, so that its
                    // '\' separators are mapped.
                    m_TemplateFilePath = Path.GetFullPath(exedir + @"Acade\" + currentLanguage + @"\DB\" + CATALOG_FILE_NAME);
                }

                return m_TemplateFilePath;
            }
        }

        /// <summary>
        /// Each token found as a substring switches its flag on. No token switches a flag off, so a
        /// missing token leaves that DatabaseOptions field as it was.
        /// </summary>
        private void SetDBOptions(string dbOptions)
        {
            if (dbOptions.Contains("IDS_OPTION_USER"))
            {
                m_dbOptions.maintainUserFields = true;
            }

            if (dbOptions.Contains("IDS_OPTION_TEXTVAL"))
            {
                m_dbOptions.maintainTextValue = true;
            }

            if (dbOptions.Contains("IDS_OPTION_WEBLINK"))
            {
                m_dbOptions.maintainWebLink = true;
            }
        }

        /// <summary>
        /// Returns false for an empty or missing path. A read-only destination returns true without
        /// a call to the database layer, which matches Merge skipping such files.
        /// </summary>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                if (!isSource && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return true;
                }

                Cursor previous = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // Arguments are separated by two spaces, and isSource is passed as True or False.
                bool bResult = DBWrapperProcess.ExecDBMerge("ValidateDB  -C  " + file + "  " + isSource.ToString());
                Cursor.Current = previous;

                return bResult;
            }
            catch (Exception ex)
            {
                this.ErrMsg = ex.Message;
                return false;
            }
        }

        public override bool Merge()
        {
            // A read-only destination is not merged and counts as success, and BackupPath is then
            // not updated.
            if ((File.GetAttributes(this.Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            // Argument order is the status title, source, destination and overwrite flag, then the
            // three DatabaseOptions flags set by the constructor.
            bool bRet = DBWrapperProcess.ExecDBMerge("MergeDatabase  -C  " + Resources.IDS_CATLOG_MERGE_STATUS_TITLE +
                                                     "  " +
                                                     this.Source + "  " + this.Destination + "  " +
                                                     this.Overwrite.ToString() + "  " + m_dbOptions.maintainUserFields +
                                                     "  " + m_dbOptions.maintainTextValue + "  " +
                                                     m_dbOptions.maintainWebLink);

            // Runs after the merge whatever its result, so the lookup sees the files that exist
            // after the merge.
            this.BackupPath = GetBackupFilePath(this.Destination);

            return bRet;
        }

        public override bool Copy()
        {
            bool bCopy = false;
            try
            {
                // If the destination folder or the source file is missing, ErrMsg is set to
                // IDS_INVALID_PROCESS and nothing is copied.
                string destDir = Common.GetDirectory(m_destination);
                if (!Directory.Exists(destDir) || !File.Exists(this.Source))
                {
                    this.ErrMsg = Resources.IDS_INVALID_PROCESS;
                    return bCopy;
                }

                string destFile = Path.Combine(destDir, Path.GetFileName(this.Source));
                // Copies the template rather than the source, following the overwrite and backup
                // settings. A failed copy returns before any merge.
                bCopy = CopyFilesToFolder(new[] { TemplateFilePath }, new[] { destFile }, destDir, this.m_overwrite, this.m_isBackup);
                if (!bCopy)
                {
                    return bCopy;
                }
                // Copy ignores m_dbOptions and uses fixed flags: keep user fields, drop text
                // values and web links, plus a fourth flag that Merge does not send.
                bool bShouldMaintainUser = true;
                bool bShouldMaintainTextValue = false;
                bool bShouldMaintainWebLink = false;
                bool bForceIndependentModuleCopy = false;
                // This merge's result becomes Copy's result, so a successful template copy
                // followed by a failed merge still returns false.
                bCopy = DBWrapperProcess.ExecDBMerge("MergeDatabase  -C  " + Resources.IDS_CATLOG_MERGE_STATUS_TITLE +
                "  " + this.Source + "  " + destFile + "  " + this.Overwrite.ToString() + "  " + bShouldMaintainUser + "  " + bShouldMaintainTextValue + "  " + bShouldMaintainWebLink + "  " + bForceIndependentModuleCopy);
            }
            catch (Exception ex)
            {
                this.ErrMsg = ex.Message;
                return false;
            }

            return bCopy;
        }
    }
}
