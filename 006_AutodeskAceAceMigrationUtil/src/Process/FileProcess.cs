using System;
using System.IO;
using System.Text;
using Autodesk.Ace.AceMigrationUtil.Dialog;
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.Ace.AceMigrationUtil.Report;
using System.Threading;

namespace Autodesk.Ace.AceMigrationUtil.Process
{
    /// <summary>
    /// Base process class that contains main operation including compare, merge, copy.
    /// </summary>
    public class FileProcess
    {
        /// <summary>
        /// Progress callback type. CopyFilesToFolder invokes it with the file count first and the
        /// 1-based completed index second, the reverse of the parameter names here.
        /// </summary>
        public delegate void UpdateProgressBar(int completeProcessNumber, int processCount, string source, string dest);

        protected string m_source;
        protected string m_destination;
        protected string m_defaultSource;
        protected string m_defaultDestination;
        protected string m_processType;
        
        /// <summary>
        /// Copy or merge option
        /// </summary>
        protected string m_copyMergeOption;
        protected bool m_overwrite;
        protected CopyType m_copyType;
        protected string m_openOption;
        protected bool m_isComplete;
        protected bool m_recursive;
        protected bool m_firstFound;
        protected string m_status;
        protected string m_backupPath;
        protected bool m_isBackup;
        protected string m_errMsg;
        protected bool m_isValid;
        protected bool m_visible;
        
        /// <summary>
        /// Customized Extensions
        /// </summary>
        protected string m_customizedExtension;
        
        /// <summary>
        /// Output encode support
        /// </summary>
        protected Encoding m_outputEncoding;
        /// <summary>
        /// Optional progress callback, raised once per entry in the source array, including entries
        /// that were skipped because the file did not exist.
        /// </summary>
        public FileProcess.UpdateProgressBar UpdateStatus;
        /// <summary>
        /// When set, every file copy waits on this event and then sets it again, so another thread
        /// can pause copying by resetting it. Leaving it null copies without pausing.
        /// </summary>
        public AutoResetEvent waitEvent;

        public bool Overwrite
        {
            get { return m_overwrite; }
            set
            {
                m_overwrite = value;
            }
        }
        public string Source { get => m_source; set=> m_source = value; }
        public string Destination { get => m_destination; set => m_destination = value; }
        public string DefaultSource => m_defaultSource;
        public string DefaultDestination => m_defaultDestination;
        public string CopyMergeOption { get => m_copyMergeOption; set =>m_copyMergeOption = value; }
        public string ProcessType => m_processType;

        public CopyType DialogCopyType => m_copyType;
        public bool IsComplete { get => m_isComplete; set => m_isComplete = value; }
        public bool FirstFound => m_firstFound;
        public bool Recursive => m_recursive;
        public string Status { get => m_status; set=>m_status = value; }
        public string BackupPath
        {
            get { return m_backupPath; }
            set
            {
                m_backupPath = value;
            }
        }
        public bool IsBackup
        {
            get { return m_isBackup; }
            set
            {
                m_isBackup = value;
            }
        }
        public string ErrMsg
        {
            get { return m_errMsg; }
            set { m_errMsg = value; }
        }
        public bool IsValid
        {
            get { return m_isValid; }
            set { m_isValid = value; }
        }
        public string CustomizedExtension
        {
            get { return m_customizedExtension; }
            set
            {
                m_customizedExtension = value;
            }
        }
        public bool Visible
        {
            get { return m_visible; }
            set { m_visible = value; }
        }

        /// <summary>
        /// encoding format
        /// </summary>
        public Encoding OutputEncoding
        {
            get { return m_outputEncoding; }
            set { m_outputEncoding = value; }
        }

        /// <summary>
        /// Constructor with default output encoding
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
        public FileProcess(string source,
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
                            string defaultDestination) :this(source,
                            destination, 
                            overwrite,
                            processType,
                            copyMergeOption, 
                            copyType,
                            recursive,
                            firstFound,
                            isBackup, 
                            otherOptions,
                            defaultSource, 
                            defaultDestination,
                            Encoding.Default)
        {
        }

  
        /// <summary>
        /// Constructor with given output encoding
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
        /// <param name="outputEncoding">Backup the file encoding with this format</param>
        protected FileProcess(string source,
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
                              string defaultDestination,
                              Encoding outputEncoding)
        {
            m_source = source;
            m_destination = destination;
            m_processType = processType;
            m_overwrite = overwrite;

            // The option is upper-cased here, so StartProcess and ValidateDestination compare
            // against the upper-case resource key. A null option throws at this point.
            m_copyMergeOption = copyMergeOption.ToUpper();
            m_copyType = copyType;

            m_recursive = recursive;
            m_firstFound = firstFound;
            m_status = String.Empty;
            m_backupPath = String.Empty;
            m_isBackup = isBackup;

            // Starts out with a "not executed" message. StartProcess clears it, and a failing step
            // overwrites it.
            m_errMsg = Resources.IDS_NO_EXECUTE;
            m_isValid = true;
            m_defaultSource = defaultSource;
            m_defaultDestination = defaultDestination;

            m_outputEncoding = outputEncoding;
            m_visible = true;
        }

        /// <summary>
        /// Validate the other option string
        /// </summary>
        /// <param name="options">further option string</param>
        /// <param name="copyType">copy type</param>
        /// <returns>Valdiate success or false</returns>
        public virtual bool ValidateOption(string options, CopyType copyType)
        {
            // Whether the option string is accepted for the copy type is decided entirely by
            // Common.ValidOption.
            return Common.ValidOption(options, copyType);
        }

        /// <summary>
        /// Validate the source path, it is single file or multi-files
        /// </summary>
        /// <param name="source">source files path</param>
        /// <param name="validExts">valid extension of file</param>
        /// <returns>Valdiate success or false</returns>
        public virtual bool ValidateSource(string source, string validExts)
        {
            return Common.ValidateFiles(source, validExts, false);
        }

        /// <summary>
        /// Validate the dest can be SourcePath or a folder in validateExts
        /// </summary>
        /// <param name="destination">source files path</param>
        /// <param name="validExts">valid extension of file</param>
        /// <returns>Valdiate success or false</returns>
        public virtual bool ValidateDestination(string destination, string validExts)
        {
            try
            {
                // An empty destination is accepted, leaving the decision to later steps.
                if (string.IsNullOrEmpty(destination))
                {
                    return true;
                }

                //normally, dest path can't be separated by ';' because it's the file path.
                if (destination.Split(';').Length > 1)
                {
                    // A destination must name a single path. A list separated by semicolons is
                    // rejected.
                    return false;
                }

                //if it's copy directly, the dest path should be the folder.
                if (m_copyMergeOption.Contains("IDS_OPTION_COPY"))
                {
                    // In copy mode a destination with any extension is treated as a file and
                    // refused, so a folder name containing a dot is also refused.
                    if (!string.IsNullOrEmpty(Path.GetExtension(destination)))
                    {
                        return false;
                    }

                    // Contains is used here, while StartProcess tests for an exact match on the
                    // option.
                    return !string.IsNullOrEmpty(destination) && Directory.Exists(destination);
                }

                //if dest is existed file, validate its extension
                return Common.ValidateFiles(destination, validExts, false);
            }
            catch
            {
                // Any exception from the path calls, such as invalid characters, counts as a
                // failed validation and is not rethrown.
                return false;
            }
        }

        /// <summary>
        /// Validate the content between the current file and source file
        /// </summary>
        public virtual bool ValidateContent(string file, bool isSource)
        {
            return true;
        }

        /// <summary>
        /// Compare the current file and source file content
        /// </summary>
        public virtual bool Compare()
        {
            return true;
        }

        /// <summary>
        /// Merge the current file and source file content
        /// </summary>
        public virtual bool Merge()
        {
            return true;
        }

        /// <summary>
        /// Copies the source file(s) into the destination folder and records where backups went in
        /// m_backupPath. It returns false only if a folder is missing or an exception escapes.
        /// Per-file failures inside CopyFilesToFolder are recorded in ErrMsg and make it return false.
        /// </summary>
        public virtual bool Copy()
        {
            try
            {
                //source/destination should be exit
                string desFolder = Common.GetDirectory(m_destination);
                string srcFolder = Common.GetDirectory(m_source);
                // Both paths are reduced to their folders first, so a source given as a file
                // pattern or a list of names still resolves to an existing directory.
                if (!Directory.Exists(desFolder) || !Directory.Exists(srcFolder))
                {
                    ErrMsg = Resources.IDS_INVALID_PROCESS;
                    return false;
                }

                //just copy files to real destination folder
                //if it's not valid extensions include /R and exclude *.*, will not do for it and return success.
                if (m_recursive)
                {
                    //copy all extension files
                    //copy folder from source to force *.* pattern
                    string searchPattern = Path.GetFileName(m_source);

                    // In recursive mode the backups are scattered across subfolders, so only a
                    // wildcard pattern rooted at the destination is recorded, not the individual
                    // backup names.
                    if (m_overwrite && m_isBackup)
                    {
                        //if recursive copy and overwrite, m_backupPath is restored the .\*.*.bak pattern, and fileOperation function merge subfolder path.
                        m_backupPath = Path.Combine(desFolder, "*.bak");
                    }

                    // The file-name part of the source, for example "*.*", becomes the search
                    // pattern applied in every subfolder.
                    CopyFolder(srcFolder, desFolder, searchPattern, m_overwrite);
                }
                else
                {
                    //multiple files select or pattern replace
                    string[] srcFiles = null;
                    // Any "*." in the source switches to pattern mode. Otherwise the source is
                    // treated as a semicolon-separated list of files.
                    if (m_source.Contains("*.")) //*.*
                    {
                        //source file should be deal with pattern
                        string searchPattern = Path.GetFileName(m_source);
                        srcFiles = Directory.GetFiles(srcFolder, searchPattern);

                        if (m_overwrite && m_isBackup)
                        {
                            ///B only backup files in ctb or plt folder like *.ctb.bak1; *.plt.bak1
                            //m_backupPath is restored the folderpath\*.ctb.bak pattern, and fileOperation function merge every file path compar with source file
                            m_backupPath = Path.Combine(desFolder, "*.bak");
                        }

                        // The same array is passed as both sources and target names, so each file
                        // keeps its own name in the destination folder.
                        CopyFilesToFolder(srcFiles, srcFiles, desFolder, m_overwrite, false);
                    }
                    else
                    {
                        //add path for them
                        srcFiles = m_source.Split(';');
                        for (int i = 0; i < srcFiles.Length; i++)
                        {
                            // A bare name with no folder is resolved against the source folder.
                            // For example, "a.lin" with folder C:\old becomes C:\old\a.lin.
                            if (string.IsNullOrEmpty(Path.GetDirectoryName(srcFiles[i])))
                            {
                                srcFiles[i] = Path.Combine(srcFolder, srcFiles[i]);
                            }
                        }

                        // Cleared so that CopyFilesToFolder can build a fresh list. The list
                        // becomes the destination folder followed by "name.bak;" entries.
                        m_backupPath = string.Empty;
                        // The last argument is true, so each created backup name is appended to
                        // m_backupPath.
                        CopyFilesToFolder(srcFiles, srcFiles, desFolder, m_overwrite, true);
                        // The trailing separator left after the last appended backup name is
                        // removed.
                        if (m_backupPath.EndsWith(";", StringComparison.Ordinal))
                        {
                            m_backupPath = m_backupPath.Remove(m_backupPath.LastIndexOf(";", StringComparison.Ordinal));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the file next to itself as "name.bak". If that already exists, it uses the first
        /// free "name.bak1", "name.bak2" and so on. It returns the backup path, or empty when
        /// backups are off. If the file is missing it also returns empty. On failure ErrMsg is set and
        /// the exception is passed on, so the caller does not overwrite a file it could not back up.
        /// </summary>
        public virtual string BackupFile(string file)
        {
            if (!IsBackup)
            {
                return string.Empty;
            }

            string backupPath = String.Empty;
            try
            {
                if (File.Exists(file))
                {
                    // backup 
                    //backup file folder path
                    string desFolder = Common.GetDirectory(file);
                    string desFileName = Path.GetFileName(file);

                    //set backup file name path
                    backupPath = Path.Combine(desFolder, desFileName + ".bak");

                    //it's has been backup yet, add the number in the end: 1,2...
                    if (File.Exists(backupPath))
                    {
                        // The number grows until a free name is found, so existing backups are
                        // never overwritten.
                        for (int i = 1; i < int.MaxValue; i++)
                        {
                            //increase the number in the end
                            backupPath = Path.Combine(desFolder, desFileName + ".bak" + i);
                            if (!File.Exists(backupPath))
                            {
                                break;
                            }
                        }
                    }

                    //copy file to backup path
                    File.Copy(file, backupPath);
                }
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                throw;
            }

            return backupPath;
        }

        //copy srcFileArray and merge their path with dstFolder, it's not overwrite automatically.
        protected bool CopyFilesToFolder(string[] srcFileArray, string[] newFileNames, string dstFolder, bool isOverwrite, bool isRecordBackupFile )
        {
            // Becomes true once at least one file is actually written. Skipped or read-only
            // targets leave it false.
            bool isOperated = false;
            try
            {
                for (int index = 0; index < srcFileArray.Length; index++)
                {
                    // The event is waited on and then set again immediately, so it acts as a gate
                    // that is open unless another thread resets it.
                    if (waitEvent!=null)
                    {
                        waitEvent.WaitOne();
                        waitEvent.Set();
                    }
                    if (File.Exists(srcFileArray[index]))
                    {
                        // The target name comes from newFileNames[index], so the two arrays must
                        // have the same length and order.
                        string dstFile = Path.Combine(dstFolder, Path.GetFileName(newFileNames[index]));
                        if (File.Exists(dstFile))
                        {
                            // The Overwrite property is read here, and the isOverwrite parameter
                            // is not used. Read-only targets are skipped silently, with no backup
                            // and no copy.
                            if (Overwrite && (File.GetAttributes(dstFile) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                            {
                                // The backup is taken before the overwrite, so the previous
                                // content survives under a .bak name.
                                string backupFile = BackupFile(dstFile);
                                if (isRecordBackupFile && !string.IsNullOrEmpty(backupFile))
                                {
                                    // The first recorded backup is prefixed with the folder path.
                                    // Appending the file name directly gives "folder" +
                                    // "name.bak". That only forms a valid path if dstFolder ends
                                    // with a separator.
                                    if (string.IsNullOrEmpty(m_backupPath))
                                    {
                                        //normally, after backup, the m_backupPath has vale including full path gen by backup function.
                                        //If it's copy single one, m_backupPath is still empty, add dstfolder here for null case.
                                        m_backupPath = dstFolder;
                                    }

                                    //backup path record contains path of files which are copied to the dest folder.
                                    m_backupPath = m_backupPath + Path.GetFileName(backupFile) + ';';
                                }

                                File.Copy(srcFileArray[index], dstFile, true);
                                isOperated = true;
                            }
                        }
                        else
                        {
                            //The destination exist my be file or folder, it's no need to backup here due to it doesn't exist.
                            File.Copy(srcFileArray[index], dstFile);
                            isOperated = true;
                        }
                    }

                    if (UpdateStatus != null)
                    {
                        UpdateStatus(srcFileArray.Length, index + 1, srcFileArray[index], dstFolder);
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception ends the whole loop. Files after the failing one are not copied,
                // and the message is kept before the exception is passed on.
                ErrMsg = ex.Message;
                throw;
            }

            return isOperated;
        }

        //copy the directlly with non-valid extension: backup srcFolder first, 
        //copy srcFolder to the destination folder with searchPattern option (*.*), 
        //mergy dstFolder with m_backupPath attribute for merging destination file back of backupfile.
        private void CopyFolder(string srcFolder, string dstFolder, string searchPattern, bool isOverwrite)
        {
            try
            {
                //copy files
                string[] srcFileArray = Directory.GetFiles(srcFolder, searchPattern);

                //files existed, if it's null maybe the files have been moved to the dest folder.
                string[] subFolders = Directory.GetDirectories(srcFolder);                
                if (srcFileArray != null && srcFileArray.Length > 0)
                {
                    CopyFilesToFolder(srcFileArray, srcFileArray, dstFolder, isOverwrite,false);
                }

                if (subFolders != null && subFolders.Length > 0)
                {
                    //copy destination subfolder
                    foreach (string srcSubFolder in subFolders)
                    {
                        // Rebuilt from the subfolder name so the source and destination trees stay
                        // parallel.
                        string nextSrcFolder = Path.Combine(srcFolder, Path.GetFileName(srcSubFolder));
                        string nextDstFolder = Path.Combine(dstFolder, Path.GetFileName(srcSubFolder));
                        if (!Directory.Exists(nextDstFolder))
                        {
                            // Missing destination subfolders are created, so the full source tree
                            // is mirrored.
                            Directory.CreateDirectory(nextDstFolder);
                        }

                        // No depth limit applies. Each level recurses until no subfolders remain.
                        CopyFolder(nextSrcFolder, nextDstFolder, searchPattern, isOverwrite);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in one folder stops that folder's remaining work and overwrites
                // ErrMsg. The exception is passed on to the caller.
                ErrMsg = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// Entry point. It runs Copy only for an exact "IDS_OPTION_COPY" option and Merge for
        /// anything else, and it returns false with ErrMsg set on any failure.
        /// </summary>
        public bool StartProcess()
        {
            try
            {
                // Cleared first so the message left afterwards belongs to this run only.
                ErrMsg = string.Empty;
                if (!m_isValid)
                {
                    ErrMsg = Resources.IDS_INVALID_PROCESS;
                    return false;
                }

                if (m_copyMergeOption.Equals("IDS_OPTION_COPY"))
                {
                    return Copy();
                }

                return Merge();

            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return false;
            }
        }

    }
}
