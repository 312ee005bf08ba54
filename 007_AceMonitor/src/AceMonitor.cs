using System;
using System.IO;
using System.Collections;

namespace AceMonitor
{


    // internal helper classes to make file monitoring easier

    internal class PathExtensionWatcher
    {
        /// <summary>
        /// Directory and extension are lower-cased, taken from the lower-cased file name, and are
        /// the key shared by all files in that folder with that extension.
        /// </summary>
        public string path;
        public string ext;
        /// <summary>
        /// Count of watched files sharing this watcher; removeFile disposes the watcher only when
        /// the last one goes.
        /// </summary>
        public int numUsing;
        public FileSystemWatcher watcher;
    }

    /// <summary>
    /// One entry per watched file; the path is stored lower-cased so lookups ignore case.
    /// </summary>
    internal class FileNameReadOnlyPair
    {
        public string fileNameAndPath;
        /// <summary>
        /// Read-only state last seen, so a Changed event can be told apart from a read-only toggle.
        /// </summary>
        public bool ReadOnlyAttrib;
    }


    // This monitor is intended to watch files for a specific app based on the application.
    // It's not a general-purpose file monitor. 

    // Files are monitored for changes, creation, deletion and read-only attribute changes. Renamed files are recognized.

    // Potential issues:
    //  When files are opened for read-only and reset to read/write, we will (rarely) get double events.


    public class AceSimpleFileMonitor : IAceSimpleFileMonitor
    {
        protected ArrayList _fileList;
        protected ArrayList _pathExtensionList;
        protected bool _monitoring;
        /// <summary>
        /// These two constants are not read anywhere in this class.
        /// </summary>
        protected const int MAX_BUSY_RETRIES = 100;
        protected const int WAIT_TIME = 100;

        public event fileChangedDelegate? fileChanged;
        public event fileRenamedDelegate? fileRenamed;

        public AceSimpleFileMonitor()
        {
            _fileList = new ArrayList();
            _pathExtensionList = new ArrayList();
            _monitoring = false;
        }

        public void setFileChangedCallback(fileChangedDelegate fileChangedCallback)
        {
            fileChanged = fileChangedCallback;
        }

        public void setFileRenamedCallback(fileRenamedDelegate fileRenamedCallback)
        {
            fileRenamed = fileRenamedCallback;
        }

        //--------------------------------------------------------------------
        // watch serialized file. Path and extension and file name must exist
        // if they currently exist. Others will check later when they resume
        //
        // app deserializing and saving file an do the same watch actions in app

        public bool addFile(string fileNameAndPath)
        {
            // A null argument throws here instead of returning false.
            if (fileNameAndPath.Length <= 0)
            {
                return false;
            }

            // assume fileNameAndPath is fully qualified
            string fileName = fileNameAndPath.ToLower();
            // Everything is lower-cased first, so "C:\A\X.TXT" and "c:\a\x.txt" count as the same
            // file and share a watcher.
            string path = Path.GetDirectoryName(fileName)!;
            string ext = Path.GetExtension(fileName);
            // A bare file name or one with no extension is refused, because the watcher needs a
            // folder and a "*.ext" filter.
            if (path.Length <= 0 || ext.Length <= 0)
            {
                return false;
            }

            // if file is already in the list, return that it is 
            foreach(var item in _fileList)
            {
                // A duplicate add returns true without touching the watcher count, so one
                // removeFile undoes it.
                if (((FileNameReadOnlyPair)item).fileNameAndPath == fileName)
                {
                    return true;
                }
            }
            try
            {
                // add this file name to list to monitor
                FileNameReadOnlyPair fnrop = new FileNameReadOnlyPair();
                fnrop.fileNameAndPath = fileName;
                // A file that does not exist yet starts as writable; its real state is picked up
                // on the first Changed event.
                if (File.Exists(fileName))
                {
                   fnrop.ReadOnlyAttrib = (((int)File.GetAttributes(fileName)) & ((int)FileAttributes.ReadOnly)  ) != 0;
                }
                else
                {
                    fnrop.ReadOnlyAttrib = false;
                }

                // see if this path and extension is in our watcher yet
                Boolean bAlreadyWatching = false;
                for(var i = 0; i < _pathExtensionList.Count; i++)
                {
                    if(_pathExtensionList[i]!.GetType() == typeof(PathExtensionWatcher))
                    {
                        PathExtensionWatcher o = (PathExtensionWatcher) _pathExtensionList[i]!;
                        if(o.path == path && o.ext == ext)
                        {
                            bAlreadyWatching = true;
                            o.numUsing ++;
                        }
                    }
                }

                // if it's not in there, create a new one
                if(!bAlreadyWatching)
                {
                    PathExtensionWatcher o = new PathExtensionWatcher();
                    // The filter covers every file with the extension in that folder, so events
                    // for other files arrive and are dropped in the handlers.
                    string filter = String.Format("*{0}", ext);
                    o.watcher = new FileSystemWatcher(path, filter);
                    // Attributes is needed to see read-only toggles; FileName gives create, delete
                    // and rename.
                    o.watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.LastWrite;

                    o.watcher.Created += new FileSystemEventHandler(onChanged);
                    o.watcher.Deleted += new FileSystemEventHandler(onChanged);
                    o.watcher.Renamed += new RenamedEventHandler(onRenamed);
                    o.watcher.Changed += new FileSystemEventHandler(onChanged);

                    o.path = path;
                    o.ext = ext;
                    o.numUsing = 1;

                    _pathExtensionList.Add(o);

                    // if we're already monitoring, turn him on
                    if(_monitoring)
                    {
                        o.watcher.EnableRaisingEvents = true;
                    }
                }

                // The file is added after the watcher is built, so if the FileSystemWatcher
                // constructor throws ArgumentException (for example a missing folder), the entry
                // is not left in the list without a watcher.
                _fileList.Add(fnrop);
                return true;
            }
            catch(ArgumentException)
            {
                return false;
            }
        }

        protected void onChangedHandler(FileSystemEventArgs e)
        {
            FileNameReadOnlyPair? item = null;

            foreach (FileNameReadOnlyPair fileItem in this._fileList)
            {
                // The last match wins, but duplicates never reach the list.
                if (e.FullPath.ToLower() == fileItem.fileNameAndPath)
                {
                    item = fileItem;
                }
            }

            // return if this is not a file we care about
            if (item == null)
            {
                return;
            }

            // if they delete it or modify it, it doesn't matter which.
            if(e.ChangeType == WatcherChangeTypes.Deleted)
            {
                fileChanged!(item.fileNameAndPath, MonitorChangeType.Deleted);
                return;
            }
            else if(e.ChangeType == WatcherChangeTypes.Created)
            {
                fileChanged!(item.fileNameAndPath, MonitorChangeType.Created);
                return;
            }
            else if(e.ChangeType == WatcherChangeTypes.Changed)
            {
                // A file deleted right after a change gives no callback here; its Deleted event
                // reports it.
                if (File.Exists(e.FullPath))
                {
                    // If the read-only bit flipped, only the toggle is reported, not a plain
                    // change as well.
                    if (item.ReadOnlyAttrib != ((((int)File.GetAttributes(e.FullPath)) & ((int)FileAttributes.ReadOnly)) != 0))
                    {
                        item.ReadOnlyAttrib = (((int)File.GetAttributes(e.FullPath)) & ((int)FileAttributes.ReadOnly)) != 0;
                        if (item.ReadOnlyAttrib)
                        {
                            fileChanged!(item.fileNameAndPath, MonitorChangeType.ReadOnly_on);
                        }
                        else
                        {
                            fileChanged!(item.fileNameAndPath, MonitorChangeType.ReadOnly_off);
                        }

                    }
                    else
                    {
                        fileChanged!(item.fileNameAndPath, MonitorChangeType.Changed);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Handler exceptions, including a missing fileChanged callback, are swallowed so they do
        /// not escape from the watcher's event thread.
        /// </summary>
        public void onChanged(object source, FileSystemEventArgs e)
        {
            try
            {
                onChangedHandler(e);
            }
            catch(Exception)
            {
                // whatever 
            }
        }

        public void onRenamed(object source, RenamedEventArgs e)
        {
            // one can turn one file into another so we need to compare both
            try
            {
                foreach (FileNameReadOnlyPair fileItem in this._fileList)
                {
                    // It matches on either name, so renaming a watched file away or renaming another
                    // file onto a watched name both report.
                    if (e.FullPath.ToLower() == fileItem.fileNameAndPath || e.OldFullPath.ToLower() == fileItem.fileNameAndPath)
                    {
                        try
                        {
                            // Both names are passed lower-cased. The watched list is not updated, so
                            // later events for the new name are ignored unless it is added.
                            fileRenamed!(e.FullPath.ToLower(), e.OldFullPath.ToLower());
                            return;
                        }
                        catch (Exception)
                        {
                            // whatever 
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // whatever 
            }
        }

        //----------------------------------------------------
        // remove extension and path watcher if it's the last
        // file using it

        public bool removeFile(string fileNameAndPath)
        {
            if (fileNameAndPath.Length <= 0)
            {
                return false;
            }

            // convert to lower case
            string file;
            file = fileNameAndPath.ToLower();

            // see if item is in the list. find the correct item regardless of case
            FileNameReadOnlyPair? found = null;
            foreach (FileNameReadOnlyPair fileItem in this._fileList)
            {
                if (fileItem.fileNameAndPath == file)
                {
                    found = fileItem;
                }
            }

            if(found == null)
            {
                return false;
            }

            this._fileList.Remove(found);

            // if we removed a file, see if we're the last with that path/extension to track
            string path = Path.GetDirectoryName(file)!;
            string ext = Path.GetExtension(file);

            for (int i = 0; i < this._pathExtensionList.Count; i++)
            {
                if (this._pathExtensionList[i]!.GetType() == typeof(PathExtensionWatcher))
                {
                    PathExtensionWatcher o = (PathExtensionWatcher)this._pathExtensionList[i]!;
                    // After RemoveAt the loop moves on past the next entry, but only one watcher
                    // can match a given path and extension.
                    if (o.path == path && o.ext == ext)
                    {
                        if (o.numUsing > 1)
                        {
                            o.numUsing--;
                        }
                        else
                        {
                            // Events are stopped before Dispose so no more callbacks come from
                            // this watcher.
                            o.watcher.EnableRaisingEvents = false;
                            o.watcher.Dispose();
                            this._pathExtensionList.RemoveAt(i);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The stored read-only states are dropped as well; _monitoring keeps its value, so files
        /// added later are watched right away if it was on.
        /// </summary>
        public bool removeAllFiles()
        {
            foreach (var item in _pathExtensionList)
            {
                ((PathExtensionWatcher)item).watcher.EnableRaisingEvents = false;
                ((PathExtensionWatcher)item).watcher.Dispose();
            }

            _fileList = new ArrayList();
            _pathExtensionList = new ArrayList();
            return true;
        }

        //-----------------------------------------------
        // stop and start monitoring all file watchers

        public void startMonitoring()
        {
            // Only the watchers that exist now are switched; addFile turns on later ones from
            // _monitoring.
            foreach (var item in _pathExtensionList)
            {
                ((PathExtensionWatcher)item).watcher.EnableRaisingEvents = true;
            }

            _monitoring = true;
        }

        public void stopMonitoring()
        {
            foreach (var item in _pathExtensionList)
            {
                ((PathExtensionWatcher)item).watcher.EnableRaisingEvents = false;
            }

            _monitoring = false;

        }

        //----------------------------------------
        // fire a test callback even if there's no monitored files

        public void testFire()
        {
            // Throws NullReferenceException if either callback is unset; nothing catches it here.
            fileRenamed!("newfile", "oldFile");
            fileChanged!("file", MonitorChangeType.Changed);
        }


    }
}
