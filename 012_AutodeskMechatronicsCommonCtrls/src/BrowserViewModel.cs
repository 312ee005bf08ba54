/*
 * Builds and holds the state the browser binds to, and rebuilds its tree from scratch on each
 * load. The constructor stores the new object as the shared instance and loads the design at once.
 * After that, a reload follows whenever CurrentStatus returns to Online from a load or a sync, or
 * IsRefreshing turns false. Each load clears the tree and the selection, takes the active
 * project's settings through GetProjectSettings, groups the visible components by installation and
 * location, and applies the last search again. Selection by id searches the rebuilt tree depth
 * first and expands the parents of the component it finds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// The browser's data: the tree of installations, locations and components of the active
    /// design, filtered by the active project's settings; the selected item's details and wires;
    /// the search, the status bar and the state of the browser's commands.
    /// </summary>
    internal class BrowserViewModel : BindableBase
    {
        /// <summary>
        /// Overwritten by every constructor and never reset in this class, so it always holds the
        /// latest view model made.
        /// </summary>
        private static BrowserViewModel _instance;

        private readonly BrowserSettings _browserSettings;
        /// <summary>
        /// The same root object for the whole life of the view model; each load empties and refills
        /// its Children rather than replacing it.
        /// </summary>
        private readonly BrowserTreeRootItemData _rootItem = new BrowserTreeRootItemData();
        private BrowserStatus _currentStatus = BrowserStatus.Online;
        private string _lastLocalRefreshTime;
        private string _searchText = string.Empty;
        /// <summary>
        /// Unlike _searchText, this is the text that LoadDesignData applies again to the rebuilt
        /// tree.
        /// </summary>
        private string _textSearched = string.Empty;
        private bool _isSearchResultEmpty;
        private bool _isRefreshing;
        private bool _isInteractiveCommandRunning;
        private bool _isAssigningToComponentTree;
        private bool _canInsertOrAssignComponent;
        private bool _isLinkedComponent;
        private bool _canCreateConnectionOnComponent;
        private bool _isInventorComponent;
        private ComponentItem _itemAssignFrom;
        private BrowserTreeItemData _selectedItem;
        /// <summary>
        /// Null until an item is selected, and null again whenever the selection is cleared; each
        /// new selection brings a new collection.
        /// </summary>
        private ObservableCollectionEx<ComponentDetail> _componentDetails;
        private ObservableCollectionEx<WireConnection> _wireConnections;

        /// <summary>
        /// OnBeginRefresh is raised from GetProjectSettings when the active settings are replaced
        /// by those of another project.
        /// </summary>
        public event EventHandler<EventArgs> OnBeginRefresh;
        public event EventHandler<EventArgs> OnEndRefresh;
        public event EventHandler<EventArgs> OnBeginSync;
        /// <summary>
        /// OnEndSync is raised by the CurrentStatus setter, after the reload that ends a sync.
        /// </summary>
        public event EventHandler<EventArgs> OnEndSync;

        public BrowserViewModel()
        {
            // Must be made before the load below, because GetProjectSettings reads and replaces
            // the active settings held here.
            _browserSettings = new BrowserSettings();
            // Set before loading, so any code reached during the load that calls GetInstance
            // already gets this object.
            _instance = this;
            LoadDesignData();
        }

        /// <summary>The view model of the browser made last, or null before any.</summary>
        public static BrowserViewModel GetInstance()
        {
            return _instance;
        }

        public BrowserSettings BrowserSettings
        {
            get { return _browserSettings; }
        }

        public BrowserTreeRootItemData RootItem
        {
            get { return _rootItem; }
        }

        /// <summary>
        /// Read from Util on every get; the value is not cached here.
        /// </summary>
        public bool IsAceRunning
        {
            get { return Util.IsAceRunning; }
        }

        /// <summary>
        /// The status; when a load or a sync ends (the status goes back to Online), the design is
        /// read again.
        /// </summary>
        public BrowserStatus CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                // Captured before SetProperty overwrites the field, since the reload decision
                // depends on the state being left.
                BrowserStatus previous = _currentStatus;
                // An unchanged value returns here, so setting Online while already Online causes
                // no reload.
                if (!SetProperty(ref _currentStatus, value))
                    return;
                // LoadingData to Online reloads without an event, and SyncingData to Online
                // reloads and then raises OnEndSync. LinkFileReadError to Online changes only the
                // status, and so does any move away from Online.
                if (value == BrowserStatus.Online && (previous == BrowserStatus.SyncingData || previous == BrowserStatus.LoadingData))
                {
                    // The reload comes before OnEndSync, so the sync handlers see the new tree.
                    LoadDesignData();
                    if (previous == BrowserStatus.SyncingData && OnEndSync != null)
                        OnEndSync(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>True while the host refreshes the local data; when that ends, the design is read again.</summary>
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                // Reloads only on a true-to-false change; setting false while already false does
                // nothing.
                if (SetProperty(ref _isRefreshing, value) && !value)
                    LoadDesignData();
            }
        }

        public string LastLocalRefreshTime
        {
            get { return _lastLocalRefreshTime; }
            set { SetProperty(ref _lastLocalRefreshTime, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        /// <summary>
        /// Kept apart from SearchText so that the search last applied is what each reload applies
        /// again.
        /// </summary>
        public string TextSearched
        {
            get { return _textSearched; }
            set { SetProperty(ref _textSearched, value); }
        }

        public bool IsSearchResultEmpty
        {
            get { return _isSearchResultEmpty; }
            set { SetProperty(ref _isSearchResultEmpty, value); }
        }

        public bool IsInteractiveCommandRunning
        {
            get { return _isInteractiveCommandRunning; }
            set { SetProperty(ref _isInteractiveCommandRunning, value); }
        }

        public bool IsAssigningToComponentTree
        {
            get { return _isAssigningToComponentTree; }
            set { SetProperty(ref _isAssigningToComponentTree, value); }
        }

        public ComponentItem ItemAssignFrom
        {
            get { return _itemAssignFrom; }
            set { SetProperty(ref _itemAssignFrom, value); }
        }

        public bool CanInsertOrAssignComponent
        {
            get { return _canInsertOrAssignComponent; }
            set { SetProperty(ref _canInsertOrAssignComponent, value); }
        }

        public bool IsLinkedComponent
        {
            get { return _isLinkedComponent; }
            set { SetProperty(ref _isLinkedComponent, value); }
        }

        public bool CanCreateConnectionOnComponent
        {
            get { return _canCreateConnectionOnComponent; }
            set { SetProperty(ref _canCreateConnectionOnComponent, value); }
        }

        public bool IsInventorComponent
        {
            get { return _isInventorComponent; }
            set { SetProperty(ref _isInventorComponent, value); }
        }

        /// <summary>While true, a selection in the tree is not reported to the host.</summary>
        public bool SuppressCompSelectEvent { get; set; }

        /// <summary>
        /// Has no setter; it changes only through OnSelectedItemChanged, which raises the
        /// notification by name.
        /// </summary>
        public BrowserTreeItemData SelectedItem
        {
            get { return _selectedItem; }
        }

        /// <summary>The detail rows of the selected item.</summary>
        public ObservableCollectionEx<ComponentDetail> ComponentDetails
        {
            get { return _componentDetails; }
            // Private, so only a selection change replaces the list, and SetProperty notifies the
            // bindings of the new instance.
            private set { SetProperty(ref _componentDetails, value); }
        }

        /// <summary>The wires of the selected item.</summary>
        public ObservableCollectionEx<WireConnection> WireConnections
        {
            get { return _wireConnections; }
            private set { SetProperty(ref _wireConnections, value); }
        }

        /// <summary>Shows the details and the wires of the newly selected tree item.</summary>
        public void OnSelectedItemChanged(BrowserTreeItemData item)
        {
            // The field is written directly because the property has no setter, so the change is
            // announced by hand.
            _selectedItem = item;
            OnPropertyChanged("SelectedItem");
            // A null item empties both lists, which is how a load and ClearSelection reset the
            // detail panes.
            if (item == null)
            {
                ComponentDetails = null;
                WireConnections = null;
                return;
            }

            ComponentDetails = item.GetComponentDetails();
            // Each call starts from two new, empty id sets, so nothing gathered for an earlier
            // selection carries over.
            WireConnections = item.GetWireConnections(new HashSet<CompositeElementId>(), new HashSet<CompositeElementId>());
        }

        public void ClearSelection()
        {
            // The tree item is deselected first; the call below then drops the field, the details
            // and the wires.
            if (_selectedItem != null)
                _selectedItem.IsSelected = false;
            OnSelectedItemChanged(null);
        }

        /// <summary>True when the selected item is the component with the given local (or peer) id.</summary>
        public bool IsSelectedById(ulong id, bool isLocal)
        {
            // Only a component can match; a selected installation or location group gives false.
            ComponentItem item = _selectedItem as ComponentItem;
            return item != null && HasId(item, id, isLocal);
        }

        /// <summary>Selects the component with the given local (or peer) id, expanding its parents.</summary>
        public bool SelectById(ulong id, bool isLocal)
        {
            // Takes the first match in depth-first tree order, so only one component is selected
            // even if two share the id.
            ComponentItem item = FindComponent(_rootItem, id, isLocal);
            if (item == null)
                return false;

            // Walks the Parent links up to the item whose Parent is null, the root, expanding each
            // one so the found component becomes visible.
            for (BrowserTreeItemData parent = item.Parent; parent != null; parent = parent.Parent)
                parent.IsExpanded = true;
            item.IsSelected = true;
            return true;
        }

        /// <summary>
        /// Reads the active design into the tree: installations, their locations and the
        /// components at each, leaving out the components whose link state or location the active
        /// project's filters leave out. A project that is new to the browser gets its settings
        /// from storage, and new locations are added to them, checked.
        /// </summary>
        public void LoadDesignData()
        {
            // The tree and the selection are cleared before the design is checked, so with no
            // active design the browser ends empty.
            _rootItem.Children.Clear();
            OnSelectedItemChanged(null);

            Application application = ApplicationMgr.Instance.ActiveApplication;
            Design design = application != null ? application.CurrentDesign : null;
            // With no application or no current design, the project settings are neither read nor
            // changed.
            if (design == null)
                return;

            // May raise OnBeginRefresh when the local project differs from the one whose settings
            // were active.
            PerProjectSettings settings = GetProjectSettings(application.LocalProjectId);
            List<PersInstLoc> locations = settings.InstallationLocations ?? new List<PersInstLoc>();
            // Adds every design location that the settings lack, matching on both the installation
            // and the location code, so locations stored before are kept with their state.
            foreach (InstallationLocation location in design.Locations)
            {
                if (!locations.Any(l => l.Installation == location.InstallationCode && l.Location == location.LocationCode))
                    locations.Add(new PersInstLoc(location.InstallationCode, location.LocationCode));
            }
            // Needed when the stored list was null; otherwise the same list, already extended in
            // place, is stored back.
            settings.InstallationLocations = locations;

            // Keyed lookups make each installation and location group once per load, in the order
            // its first shown component reaches it.
            var installations = new Dictionary<string, InstallationGroup>();
            var locationGroups = new Dictionary<string, LocationGroup>();
            // All local components come first, then only the peer components whose id is not
            // linked.
            IEnumerable<Component> components = design.LocalComponents.Concat(design.PeerComponents.Where(c => !c.Id.IsLinked));
            foreach (Component component in components)
            {
                // A component without a location is filed under empty installation and location
                // codes.
                InstallationLocation location = component.Location ?? new InstallationLocation(string.Empty, string.Empty);
                PersInstLoc filter = locations.FirstOrDefault(l => l.Installation == location.InstallationCode && l.Location == location.LocationCode);
                // A location missing from the filter list is kept; only a listed location that is
                // unchecked hides its components.
                if (filter != null && !filter.IsChecked)
                    continue;

                // The item is made before the state test because its State is computed by the
                // item. For example, ComponentStates of LocalOnly|Linked (5) against PeerOnly (2)
                // gives 0 and the item is skipped, while against Linked (4) it gives 4 and the
                // item is kept; Undefined settings hide every component.
                ComponentItem item = ComponentItem.CreateInstance(component);
                if ((settings.ComponentStates & item.State) == CompState.Undefined)
                    continue;

                InstallationGroup installation;
                string installationCode = location.InstallationCode ?? string.Empty;
                if (!installations.TryGetValue(installationCode, out installation))
                {
                    // Groups are made only when a component passes the filters, so installations
                    // and locations with nothing to show never appear.
                    installation = InstallationGroup.CreateInstance(installationCode);
                    installation.Parent = _rootItem;
                    installation.EnableChildrenView(true);
                    installations.Add(installationCode, installation);
                    _rootItem.Children.Add(installation);
                }

                LocationGroup locationGroup;
                // Location groups are found by location.Key across all installations; a group
                // joins the installation of the component that first creates it.
                string key = location.Key;
                if (!locationGroups.TryGetValue(key, out locationGroup))
                {
                    locationGroup = LocationGroup.CreateInstance(location.LocationCode ?? string.Empty);
                    locationGroup.Parent = installation;
                    locationGroup.EnableChildrenView(true);
                    locationGroups.Add(key, locationGroup);
                    installation.Children.Add(locationGroup);
                }

                // Children view is enabled on the item and on its direct children only; deeper
                // items are left as they are.
                item.Parent = locationGroup;
                item.EnableChildrenView(true);
                foreach (BrowserTreeItemData child in item.Children)
                    child.EnableChildrenView(true);
                locationGroup.Children.Add(item);
            }

            // The rebuilt items are new, so the last search is run again on them; an empty search
            // text leaves the tree unfiltered.
            if (!string.IsNullOrEmpty(_textSearched))
                _rootItem.Search(_textSearched);
        }

        /// <summary>
        /// The settings of the project: the active ones when they are of that project, else
        /// those stored for it, else new ones. Switching to another project asks the host for a
        /// refresh of its data.
        /// </summary>
        private PerProjectSettings GetProjectSettings(string projectId)
        {
            PerProjectSettings settings = _browserSettings.ActiveProjectSettings;
            // The same id reuses the active object without reading storage or raising an event;
            // two null ids also count as the same.
            if (settings != null && settings.ProjectGUID == projectId)
                return settings;

            settings = null;
            // A null or empty id skips storage and falls through to new settings.
            if (!string.IsNullOrEmpty(projectId))
            {
                using (Stream stream = StorageManager.Instance.GetPerProjectStreamForRead(projectId))
                {
                    settings = PersistentObject.LoadFrom<PerProjectSettings>(stream);
                }
            }
            if (settings == null)
                settings = new PerProjectSettings();
            // Stamped so that the next call for this project matches at the top and reuses these
            // settings.
            settings.ProjectGUID = projectId;

            // True whenever some settings were active before, which on this path means they
            // belonged to another project. For example, the first load for project A raises
            // nothing, while a later load for project B raises OnBeginRefresh.
            bool switched = _browserSettings.ActiveProjectSettings != null;
            _browserSettings.ActiveProjectSettings = settings;
            if (switched && OnBeginRefresh != null)
                OnBeginRefresh(this, EventArgs.Empty);
            return settings;
        }

        /// <summary>
        /// Checks each child, then searches below it before moving to the next sibling, and returns
        /// the first match found.
        /// </summary>
        private static ComponentItem FindComponent(BrowserTreeItemData parent, ulong id, bool isLocal)
        {
            foreach (BrowserTreeItemData child in parent.Children)
            {
                ComponentItem item = child as ComponentItem;
                if (item != null && HasId(item, id, isLocal))
                    return item;
                ComponentItem found = FindComponent(child, id, isLocal);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static bool HasId(ComponentItem item, ulong id, bool isLocal)
        {
            // A zero id marks a component with no id on that side and never matches, so an id of 0
            // selects nothing.
            UIntPtr itemId = isLocal ? item.ElementId.LocalId : item.ElementId.PeerId;
            return itemId != UIntPtr.Zero && itemId.ToUInt64() == id;
        }
    }
}
