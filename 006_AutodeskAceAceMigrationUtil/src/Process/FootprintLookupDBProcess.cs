namespace Autodesk.Ace.AceMigrationUtil.Process
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Autodesk.Ace.AceMigrationUtil.Dialog;
    using Autodesk.Ace.AceMigrationUtil.Properties;
    using Autodesk.Ace.AceMigrationUtil.Report;

    public class FootprintLookupDBProcess : DBProcess
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="source">source path</param>
        /// <param name="destination">destination path</param>
        /// <param name="overwrite">overwrite destination file or not</param>
        /// <param name="processType">current process type</param>
        /// <param name="copyMergeOption">Merge file or copy directly.</param> 
        /// <param name="copyType">Validate dest file or not</param>
        /// <param name="recursive">repeated check all subfolders or top folder</param>
        /// <param name="firstFound">just do for the first selected item or do all selected one </param>
        /// <param name="isBackup">backup the file in destination folder when overwrite file</param>
        /// <param name="otherOptions">other process options</param>
        /// <param name="defaultSource">Default source file path</param>
        /// <param name="defaultDestination">Default destination file path</param>
        public FootprintLookupDBProcess(string source,
                              string destination,
                              bool overwrite,
                              string processType,
                              string copyMergeOption,
                              CopyType copyType,
                              bool recursive,
                              bool firstFound,
                              bool isBackup,
                              string otherOptions,
                              string defaultSource,
                              string defaultDestination) :
                              base(source, destination,
                                overwrite, processType, copyMergeOption, copyType,
                                recursive, firstFound,isBackup, otherOptions, defaultSource, defaultDestination)
        {
        }

        /// <summary>
        /// <see cref="FileProcess.ValidateContent"/>
        /// </summary>
        public override bool ValidateContent(string file, bool isSource)
        {
            // Checks a footprint database by running the external "ValidateDB -F" command.
            try
            {
                if (String.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                //check it's readOnly or not
                if (!isSource && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // A read-only destination is reported as valid because Merge will skip it
                    // anyway.
                    return true;
                }

                //validate footprint
                Cursor cur = Cursor.Current;
                // A wait cursor is shown during the blocking external call. If the call throws,
                // the old cursor is not restored.
                Cursor.Current = Cursors.WaitCursor;
                // Arguments are joined with double spaces, and the path is not quoted, so a path
                // containing spaces is passed as several tokens.
                bool isValid = DBWrapperProcess.ExecDBMerge("ValidateDB  -F  " + file + "  " + isSource.ToString());
                Cursor.Current = cur;

                return isValid;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Merge the current file and source file content
        /// </summary>
        public override bool Merge()
        {
            //validate the attribute of destination file, skip ReadOnly file
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            //source file and destination are readOnly or not, and backup og overwrite in the process 
            bool isMerged = DBWrapperProcess.ExecDBMerge("MergeDatabase  -F  " + Resources.IDS_FOOTPRINT_MERGE_STATUS_TITLE + "  " + Source + "  " + Destination + "  " + Overwrite.ToString());
            // The backup location is read back after the merge, because the external tool is the
            // one that created it.
            BackupPath = GetBackupFilePath(Destination);

            return isMerged;
        }
    }
}
