namespace AceMonitor
{
    //-----------------------------
    // Invoked if the monitored file is changed
    //
    public enum MonitorChangeType
    {
        /// <summary>
        /// Renamed is never passed to fileChanged by this monitor; renames go through
        /// fileRenamedDelegate.
        /// </summary>
        Changed,
        Created,
        Deleted,
        Renamed,
        ReadOnly_on,
        ReadOnly_off
    }

    /// <summary>
    /// file is the lower-cased full path as given to addFile.
    /// </summary>
    public delegate void fileChangedDelegate(string file, MonitorChangeType changeType);

    //---------------------------------------
    // If the monitored file is a result of a rename, invoke this
    // when we see it again. The file system will send two rename commands
    // per file renamed, one for the old, one for the new
    //
    public delegate void fileRenamedDelegate(string file, string oldFile);

    public interface IAceSimpleFileMonitor
    {
        void setFileChangedCallback(fileChangedDelegate fileChangedCallback);
        void setFileRenamedCallback(fileRenamedDelegate fileRenamedCallback);

        // Return true for success. Files cannot be added twice
        // We must watch the folder because FlashFXP appends some variable number of seconds on a file that is incomplete
        // and then watches the folder for when it changes and appends those seconds.
        // We need to watch for renames and the temporary name when monitoring incomplete files.
        //
        bool addFile(string fileNameAndPath);

        // To not monitor a file
        bool removeFile(string fileNameAndPath);

        // Remove all monitored files
        bool removeAllFiles();

        // Start watching for changes
        void startMonitoring();

        // Stop Watching for changes
        void stopMonitoring();

        // fire the callbacks to test
        void testFire();

    }
}
