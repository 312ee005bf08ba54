namespace Autodesk.Ace.AceMigrationUtil.Process
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Autodesk.Ace.AceMigrationUtil.Dialog;
    using Autodesk.Ace.AceMigrationUtil.Properties;
    using Autodesk.Ace.AceMigrationUtil.Report;

    public class PlcDBProcess : DBProcess
    {
        private CategorySettings m_catSettings;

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
        public PlcDBProcess(string source,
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
                             overwrite, processType,copyMergeOption, copyType,
                             recursive,firstFound, isBackup, otherOptions, defaultSource, defaultDestination)

        {
            // Forced to category merge whatever copy type was passed, so PLC merges always use the
            // category settings.
            m_copyType = CopyType.CategoryMerge;
            m_catSettings = CategorySettings.DefaultCategory;
            // The shared category settings are initialized each time a PLC process is created.
            CategorySettings.Initialize();
        }

        //category input/output map item list
        public CategorySettings CatSettings
        {
            get { return m_catSettings; }
            set { m_catSettings = value; }
        }
        
        /// <summary>
        /// <see cref="FileProcess.ValidateContent"/>
        /// </summary>
        public override bool ValidateContent(string file, bool isSource)
        {
            try
            {
                if (String.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    return false;
                }

                //check it's readOnly or not
                if (!isSource && (File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return true;
                }

                //validate plc
                Cursor cur = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                // The same validation as for footprints, but with the "-P" flag for a PLC
                // database.
                bool isValid = DBWrapperProcess.ExecDBMerge("ValidateDB  -P  " + file + "  " + isSource.ToString());
                Cursor.Current = cur;

                return isValid;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

        public override bool Merge()
        {
            //validate the attribute of destination file, skip ReadOnly file
            if ((File.GetAttributes(Destination) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return true;
            }

            //source file and destination are readOnly or not, and backup og overrite in the process 
            bool mergeCat = DBWrapperProcess.ExecDBMerge("MergeDatabase  -P  " + Resources.IDS_PLC_MERGE_STATUS_TITLE + "  " + Source + "  " + Destination + "  " + Overwrite.ToString()
                                     + "  false  false  false  " + m_catSettings.inputStr + "  " + m_catSettings.outputStr + "  "
                                     + m_catSettings.comboStr + "  " + m_catSettings.overwrite.ToString());
            BackupPath = GetBackupFilePath(Destination);
            return mergeCat;
        }
    }
}
