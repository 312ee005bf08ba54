/*
 * Defines the persisted settings types and the store they are written to. CrossProjectSettings
 * holds panel, column-layout and sync options shared across projects, and its column lists are
 * made of DataGridColumnSetting entries. PerProjectSettings holds a component-state filter and a
 * list of PersInstLoc installation/location entries for one project. Every type derives from
 * PersistentObject and serializes through DataContractSerializer under the shown contract names
 * and orders. StorageManager, a single shared instance, hands out isolated-storage streams for the
 * cross-project file and for one file per project GUID, returning null instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Autodesk.Mechatronics.CommonCtrls
{
    [DataContract(Name="CrossProjectSettings", Namespace="http://www.autodesk.com/electromechanical")]
    class CrossProjectSettings : PersistentObject
    {
        /// <summary>
        /// These initializers give defaults only to objects created with new.
        /// DataContractSerializer runs no constructors or field initializers, so a deserialized
        /// object gets zero or false for any member missing from the XML.
        /// </summary>
        private bool _isDetaiTabVisible = false;
        private bool _isDetaiTabVisibilityReset = false;
        private double _originalColWidth = 450;
        private System.Collections.ObjectModel.ObservableCollection<DataGridColumnSetting> _wireColumnSettings;
        private System.Collections.ObjectModel.ObservableCollection<DataGridColumnSetting> _detailColumnSettings;
        private bool _isSyncAtIntervalsChecked = false;
        private double _timeIntervalInMinutes = 15;
        /// <summary>
        /// Evaluated per constructed instance from Util.IsAceRunning, so sync-on-save defaults to
        /// on only when that flag is false.
        /// </summary>
        private bool _isSyncOnSaveChecked = !Util.IsAceRunning;

        // Flag for the detail tab visibility
        [DataMember(Name = "IsDetailTabVisible", Order = 0)]
        public bool IsDetailTabVisible
        {
            get { return _isDetaiTabVisible; }
            set { SetProperty(ref _isDetaiTabVisible, value, "IsDetailTabVisible"); }
        }

        // Orignal column widths for tree view panel, detail view panel and wire view panel
        [DataMember(Name = "OriginalColWidth", Order = 1)]
        public double OriginalColWidth
        {
            get { return _originalColWidth; }
            set { SetProperty(ref _originalColWidth, value, "OriginalColWidth"); }
        }

        // The column settings for the wire list view
        [DataMember(Name = "WireColumnSettings", Order = 2)]
        public System.Collections.ObjectModel.ObservableCollection<DataGridColumnSetting> WireColumnSettings
        {
            get { return _wireColumnSettings; }
            set 
            {
                SetProperty(ref _wireColumnSettings, value, "WireColumnSettings"); 
            }
        }

        // The column settings for the detail list view
        [DataMember(Name = "DetailColumnSettings", Order = 3)]
        public System.Collections.ObjectModel.ObservableCollection<DataGridColumnSetting> DetailColumnSettings
        {
            get { return _detailColumnSettings; }
            set 
            { 
                SetProperty(ref _detailColumnSettings, value, "DetailColumnSettings");
            }
        }

        /// <summary>
        /// Order values fix the element sequence in the XML; members are written in ascending
        /// Order.
        /// </summary>
        [DataMember(Name = "IsDetailTabVisibilityReset", Order = 4)]
        public bool IsDetailTabVisibilityReset
        {
            get { return _isDetaiTabVisibilityReset; }
            set { SetProperty(ref _isDetaiTabVisibilityReset, value, "IsDetailTabVisibilityReset"); }
        }

        [DataMember(Name = "IsSyncAtIntervalsChecked", Order = 6)]
        public bool IsSyncAtIntervalsChecked
        {
            get { return _isSyncAtIntervalsChecked; }
            set
            {
                SetProperty(ref _isSyncAtIntervalsChecked, value, "IsSyncAtIntervalsChecked");
            }
        }

        [DataMember(Name = "SyncTimeIntervalInMinutes", Order = 7)]
        public double SyncTimeIntervalInMinutes
        {
            get { return _timeIntervalInMinutes; }
            set { SetProperty(ref _timeIntervalInMinutes, value, "SyncTimeIntervalInMinutes"); }
        }

        [DataMember(Name = "IsSyncOnSaveChecked", Order = 8)]
        public bool IsSyncOnSaveChecked
        {
            get { return _isSyncOnSaveChecked; }
            set
            {
                SetProperty(ref _isSyncOnSaveChecked, value, "IsSyncOnSaveChecked");
            }
        }

        /// <summary>
        /// Picks the column list by row type: ComponentDetail reads the detail settings,
        /// WireConnection reads the wire settings, and any other T returns null.
        /// </summary>
        public string GetColumnName<T>(int displayIndex)
            where T : ComparableObject<T>
        {
            if (typeof(T) == typeof(ComponentDetail))
            {
                return GetDetailColumnName(displayIndex);
            }
            if (typeof(T) == typeof(WireConnection))
            {
                return GetWireColumnName(displayIndex);
            }

            return null;
        }

        public string GetDetailColumnName(int displayIndex)
        {
            return GetColumnNameInternal(_detailColumnSettings, displayIndex);
        }

        public string GetWireColumnName(int displayIndex)
        {
            return GetColumnNameInternal(_wireColumnSettings, displayIndex);
        }

        private string GetColumnNameInternal(System.Collections.ObjectModel.ObservableCollection<DataGridColumnSetting> settings,
            int displayIndex)
        {
            if (null == settings)
            {
                return null;
            }

            // Index 0 and any index above the count return null without scanning. For example,
            // with 5 settings, index 6 returns null, while index 3 returns the name of the first
            // setting whose DisplayIndex is 3, or null if none has it.
            if (0 == displayIndex || settings.Count < displayIndex)
            {
                return null;
            }

            foreach (var info in settings)
            {
                if (displayIndex == info.DisplayIndex)
                {
                    return info.Name;
                }
            }

            return null;
        }
    };

    /// <summary>
    /// Data class for dataGrid column's setting
    /// </summary>
    [DataContract(Name = "DataGridColumnSetting", Namespace = "http://www.autodesk.com/electromechanical")]
    class DataGridColumnSetting : PersistentObject, ICloneable
    {
        /// <summary>
        /// Header string of column
        /// </summary>
        private string _name;
        /// <summary>
        /// Name and IsInventorSpecific carry IgnoreDataMember, so only DisplayIndex and Visibility
        /// are persisted; the other two stay at their defaults after loading.
        /// </summary>
        [IgnoreDataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        /// <summary>
        /// Flag if the item is only visible in non-local mode 
        /// </summary>
        private bool _isInventorSpecific;
        [IgnoreDataMember]
        public bool IsInventorSpecific
        {
            get { return _isInventorSpecific; }
            set { SetProperty(ref _isInventorSpecific, value, "IsInventorSpecific"); }
        }

        /// <summary>
        /// User define display order
        /// </summary>
        private int _displayIndex;
        [DataMember(Name = "DisplayIndex", Order = 0)]
        public int DisplayIndex
        {
            get { return _displayIndex; }
            set 
            {
                SetProperty(ref _displayIndex, value, "DisplayIndex"); 
            }
        }

        /// <summary>
        /// Visibility of the column
        /// </summary>
        private System.Windows.Visibility _visibility;
        [DataMember(Name = "Visibility", Order = 1)]
        public System.Windows.Visibility Visibility
        {
            get 
            {
                // Bindings, Clone and the serializer all read this getter, not the field. While
                // Util.IsAceRunningInLocalMode is true, an IsInventorSpecific column therefore
                // reports Collapsed and is saved as Collapsed, while the setter still stores the
                // value it is given.
                if (Util.IsAceRunningInLocalMode && IsInventorSpecific)
                {
                    // Item is only usefull in non-local mode and Ace is in local mode,
                    // for this case, the item will be forcely hidden
                    return System.Windows.Visibility.Collapsed; 
                }

                return _visibility; 
            }
            set 
            { 
                SetProperty(ref _visibility, value, "Visibility"); 
            }
        }

        /// <summary>
        /// Notify the Visibility change again, this is used when user open the dialog but cancel,
        /// Ace will change to local mode. In this case, the property Visibility will still
        /// use the cached _visibility value to return, and that is incorrect:
        /// 
        /// Case: Ace in connect mode, and column setting's dialog opens,
        ///        'Watch' column should be hidden.
        /// 
        ///       Click "CANCEL", EvlaTro will not close and save setting, but Ace is now in local mode,
        ///       this will lead to the _visibilty value dis-match,
        ///       Call Notify to fix the _visibilty will help to fix the wrong display.
        /// </summary>
        public void ForceNotifyChanges()
        {
            // Raises PropertyChanged for Visibility without changing the field, so bindings re-run
            // the getter and pick up a mode change that the field alone would not signal.
            OnPropertyChanged("Visibility");
        }

        #region ICloneable interface
        /// <summary>
        /// Explicit implementation, reachable only through an ICloneable reference. The copy takes
        /// Visibility from the getter, so a forced Collapsed ends up stored in the clone's field.
        /// </summary>
        object ICloneable.Clone()
        {
            return new DataGridColumnSetting()
            {
                DisplayIndex = DisplayIndex,
                Name = Name,
                Visibility = Visibility,
                IsInventorSpecific = IsInventorSpecific
            };
        }
        #endregion // End of ICloneable interface
    };

    /// <summary>
    /// One persisted installation/location entry with a check flag. DataContractSerializer needs no
    /// parameterless constructor here because it does not run constructors, so IsChecked defaults
    /// to true only for entries built with this constructor.
    /// </summary>
    [DataContract(Name="PersInstLoc", Namespace="http://www.autodesk.com/electromechanical")]
    class PersInstLoc : PersistentObject
    {
        private string _installation;
        private string _location;
        private bool _isChecked = true;     // The location is checked or not

        public PersInstLoc(string insCode, string locCode)
        {
            _installation = insCode;
            _location = locCode;
        }

        [DataMember(Name="Installation", Order=0)]
        public string Installation
        {
            get { return _installation; }
            set { SetProperty(ref _installation, value, "Installation"); }
        }

        [DataMember(Name="Location", Order=1)]
        public string Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value, "Location"); }
        }

        [DataMember(Name="IsChecked", Order=2)]
        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value, "IsChecked"); }
        }
    }

    [DataContract(Name="PerProjectSettings", Namespace="http://www.autodesk.com/electromechanical")]
    class PerProjectSettings : PersistentObject
    {
        private string _projectName;
        /// <summary>
        /// CompState values are combined with bitwise OR; the default includes all four states, so
        /// a newly constructed settings object filters in every state.
        /// </summary>
        private CompState _compStates = 
            CompState.LocalOnly | CompState.PeerOnly | CompState.Linked | CompState.LinkedModified;
        private List<PersInstLoc> _instLoc;

        // Project file name
        [IgnoreDataMember]
        public string ProjectName
        {
            get { return _projectName; }
            set { SetProperty(ref _projectName, value, "ProjectName"); }
        }

        // Project GUID
        [IgnoreDataMember]
        public string ProjectGUID { get; set; }

        [DataMember(Name = "ComponentStates", Order = 0)]
        public CompState ComponentStates
        {
            get { return _compStates; }
            set { SetProperty(ref _compStates, value, "ComponentStates"); }
        }

        // Installation & Location data
        [DataMember(Name = "InstallationLocations", Order = 1)]
        public List<PersInstLoc> InstallationLocations
        {
            get { return _instLoc; }
            set { SetProperty(ref _instLoc, value, "InstallationLocations"); }
        }
    }

    /// <summary>
    /// A single shared instance, exposed through Instance behind a private constructor; the
    /// isolated store is opened per user and per assembly when that instance is created.
    /// </summary>
    public class StorageManager
    {
        public static StorageManager Instance
        {
            get { return _instance; }
        }

        public Stream GetCrossProjectStreamForRead()
        {
            return GetStreamForRead(_crossPrjFileName);
        }

        public Stream GetCrossProjectStreamForWrite()
        {
            return GetStreamForWrite(_crossPrjFileName);
        }

        /// <summary>
        /// Each project gets its own file named from the GUID plus ".xml"; for example, GUID p1
        /// maps to p1.xml in the settings directory.
        /// </summary>
        public Stream GetPerProjectStreamForRead(string prjGUID)
        {
            return GetStreamForRead(prjGUID + _perPrjFileExt);
        }

        public Stream GetPerProjectStreamForWrite(string prjGUID)
        {
            return GetStreamForWrite(prjGUID + _perPrjFileExt);
        }

        #region Private Implementation
        private StorageManager() { }

        /// <summary>
        /// Returns null when the file is absent or opening throws, since exceptions are swallowed.
        /// Callers must treat null as no stored settings and dispose any stream they receive.
        /// </summary>
        private Stream GetStreamForRead(string fileName)
        {
            Stream stream = null;

            try
            {
                string fullFileName = _mtDirectory + "\\" + fileName;

                if (!_isoStore.FileExists(fullFileName))
                {
                    return null;
                }

                stream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(fullFileName,
                    FileMode.Open, FileAccess.Read, _isoStore);
            }
            catch (System.Exception)
            { }

            return stream;
        }

        /// <summary>
        /// Creates the settings directory if needed, then opens the file with FileMode.Create,
        /// which truncates any existing file; any failure yields null instead of an exception.
        /// </summary>
        private Stream GetStreamForWrite(string fileName)
        {
            Stream stream = null;

            try
            {
                // This directory must be available
                if (!_isoStore.DirectoryExists(_mtDirectory))
                {
                    _isoStore.CreateDirectory(_mtDirectory);
                }

                stream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(_mtDirectory + "\\" + fileName,
                    FileMode.Create, FileAccess.Write, _isoStore);
            }
            catch (System.Exception)
            { }

            return stream;
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Relative to the isolated store root; file names are joined to it with a backslash.
        /// </summary>
        private const string _mtDirectory = @"Autodesk\Electromechanical";
        private const string _crossPrjFileName = "CrossProjectSettings.xml";
        private const string _perPrjFileExt = ".xml";

        private System.IO.IsolatedStorage.IsolatedStorageFile _isoStore =
            System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(
                System.IO.IsolatedStorage.IsolatedStorageScope.User |
                System.IO.IsolatedStorage.IsolatedStorageScope.Assembly,
                null, null);

        /// <summary>
        /// The static initializer builds the one instance when the type is first used.
        /// </summary>
        private static StorageManager _instance = new StorageManager();

        #endregion
    };
}
