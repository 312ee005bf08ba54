/*
 * Builds the view-model tree for a browser tree: nodes for the project, installation groups and
 * location groups, each with a Children collection and an optional ListCollectionView over it. The
 * view sorts children by their cached ItemDescription and carries the search filter. Searching
 * lowercases the text at the root, walks down, and collects non-matching children into
 * _childrenToExclude, which a filter predicate then hides. Wire connection and component detail
 * lookups merge results from descendants reached through the view, so a node contributes its
 * children only while its view exists. The root creates its view in the constructor; other nodes
 * need EnableChildrenView(true).
 */
using Autodesk.Mechatronics.Core;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal abstract class BrowserTreeItemData : BindableBase
    {
        /// <summary>
        /// Calling it twice with the same value does nothing. Disabling drops the view, which stops
        /// search filtering, detail aggregation and sorting below this node.
        /// </summary>
        public void EnableChildrenView(bool enable)
        {
            if (enable)
            {
                if (_childrenView != null)
                    return;
                CreateChildrenView();
            }
            else
            {
                if (_childrenView == null)
                    return;
                _childrenView = null;
            }
        }

        protected const string _colonMarker = ": ";
        /// <summary>
        /// Force to notify 'PropertyChanged'
        /// </summary>
        public void ForceNotifyChanges()
        {
            // These names must match the property names exactly, or bindings on the overridable
            // display members will not re-read them.
            OnPropertyChanged("Description");
            OnPropertyChanged("CachedDescription");
            OnPropertyChanged("ToolTipText");
            OnPropertyChanged("ContextMenuKey");
            OnPropertyChanged("StateImageSource");
        }

        /// <summary>
        /// Walks the children through the view, not through _children. Returns null when no child
        /// returns a non-empty result.
        /// </summary>
        public virtual ObservableCollectionEx<WireConnection> GetWireConnections(
            HashSet<CompositeElementId> localWireConnIds,
            HashSet<CompositeElementId> peerWireConnIds)
        {
            ObservableCollectionEx<WireConnection> wireConns = null;
            if (_childrenView != null)
            {
                foreach (BrowserTreeItemData data in _childrenView)
                {
                    var wireConns1 = (data as BrowserTreeItemData).GetWireConnections(
                        localWireConnIds, peerWireConnIds);
                    if (wireConns1 != null && wireConns1.Count > 0)
                    {
                        // The first non-empty child collection becomes the accumulator itself.
                        // Later children's items are appended into that same collection, and
                        // HasDifferences is raised if any appended item has properties to
                        // exchange.
                        if (wireConns == null)
                            wireConns = wireConns1;
                        else
                        {
                            foreach (WireConnection wireConn in wireConns1)
                            {
                                if (wireConn.HasDiffPropsToExchange)
                                    wireConns.HasDifferences = true;
                                wireConns.Add(wireConn);
                            }
                        }
                    }
                }
            }
            return wireConns;
        }

        /// <summary>
        /// Merges the same way as GetWireConnections, except that any non-null child collection,
        /// even an empty one, can become the accumulator.
        /// </summary>
        public virtual ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            ObservableCollectionEx<ComponentDetail> compDetails = null;
            if (_childrenView != null)
            {
                foreach (BrowserTreeItemData data in _childrenView)
                {
                    var compDetails1 = (data as BrowserTreeItemData).GetComponentDetails();
                    if (compDetails1 != null)
                    {
                        if (compDetails == null)
                            compDetails = compDetails1;
                        else
                        {
                            foreach (ComponentDetail compDetail in compDetails1)
                            {
                                if (compDetail.HasDiffPropsToExchange)
                                    compDetails.HasDifferences = true;
                                compDetails.Add(compDetail);
                            }
                        }
                    }
                }
            }
            return compDetails;
        }

        /// <summary>
        /// Recurses through Children rather than the view, so children hidden by a search filter
        /// are expanded or collapsed too.
        /// </summary>
        public void ExpandOrCollapseRecursively(bool isExpanding)
        {
            if (IsExpanded != isExpanding)
                IsExpanded = isExpanding;

            foreach (BrowserTreeItemData child in Children)
                child.ExpandOrCollapseRecursively(isExpanding);
        }

        /// <returns>True if description has changed.</returns> 
        public bool UpdateCachedDescription()
        {
            // Compares by ToString text and keeps the new object only when the text differs.
            // Raising CachedDescription lets bindings and the sorted view see the new text.
            ItemDescription description = Description;

            if (_cachedDescription == null ||
                _cachedDescription.ToString() != description.ToString())
            {
                _cachedDescription = description;
                OnPropertyChanged("CachedDescription");
                return true; // Changed
            }

            return false; // Not Changed
        }

        // The parent of this data
        public BrowserTreeItemData Parent { get; set; }

        /// <summary>
        /// The underlying collection. ChildrenView, when present, wraps it to sort and filter.
        /// </summary>
        public ObservableCollectionEx<BrowserTreeItemData> Children
        {
            get { return _children; }
        }

        public ListCollectionView ChildrenView
        {
            get { return _childrenView; }
        }

        // A string used to show the corresponding item in the tree view
        public virtual ItemDescription Description
        {
            // The base returns null; each node type overrides this with its display text.
            get { return null; }
        }

        public ItemDescription CachedDescription
        {
            get { return _cachedDescription; }
        }

        // A tooltip string used to show the corresponding item in the tree view
        public virtual string ToolTipText
        {
            get { return null; }
        }

        public virtual string ContextMenuKey
        {
            get { return null; }
        }

        // An object representing the state of an item in tree view
        public virtual ImageSource StateImageSource
        {
            get { return null; }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        protected virtual bool CanSortChildren { get { return true; } }

        /// <summary>
        /// GetDefaultView returns the default view shared for this collection. It sorts on
        /// CachedDescription, which is why the factories call UpdateCachedDescription before the
        /// item is added. ItemDescription.CompareTo decides the order.
        /// </summary>
        protected void CreateChildrenView()
        {
            _childrenView = CollectionViewSource.GetDefaultView(_children) as ListCollectionView;

            if (CanSortChildren)
                _childrenView.SortDescriptions.Add(new SortDescription(
                    "CachedDescription", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Adds every child whose subtree has no match to _childrenToExclude. It never clears the
        /// set, so callers clear it first.
        /// </summary>
        protected void SearchChildren(string strToMatch)
        {
            foreach (BrowserTreeItemData child in _children)
            {
                if (!child.SearchRecursively(strToMatch))
                    _childrenToExclude.Add(child);
            }
        }

        protected void ClearSearchFilterRecursively()
        {
            // A node without a view has no filter to clear, and the recursion stops here for its
            // subtree.
            if (_childrenView == null)
                return;

            _childrenToExclude.Clear();
            _childrenView.Filter = null;

            foreach (BrowserTreeItemData child in _children)
                child.ClearSearchFilterRecursively();
        }

        /// <summary>
        /// Filter predicate for the view: an item is shown unless it is in the exclusion set.
        /// </summary>
        protected bool SearchFilter(object obj)
        {
            return !_childrenToExclude.Contains(obj);
        }

        /// <summary>
        /// Recursively search for descriptions match the string.
        /// </summary>
        /// <param name="strToMatch">A string used to match descriptions.</param>
        /// <returns>If the description of this item or the description of 
        /// one of the descendants matches the string.</returns>
        private bool SearchRecursively(string strToMatch)
        {
            string desc = null;
            // Falls back to the live Description when no cached one exists yet.
            ItemDescription description = CachedDescription;
            if (description == null)
                description = Description;
            if (description != null)
                desc = description.ToString();
            bool foundDirect = false;
            if (!string.IsNullOrEmpty(desc))
            {
                // Only the description is lowercased here; strToMatch is expected to be lowercase
                // already, as BrowserTreeRootItemData.Search lowercases it once.
                desc = desc.ToLower();
                // A direct match shows the whole subtree, so filters left on descendants by an
                // earlier search are cleared.
                if (desc.Contains(strToMatch))
                {
                    // Clear children search filters, as they are not needed.
                    foreach (BrowserTreeItemData data in _children)
                        data.ClearSearchFilterRecursively();

                    foundDirect = true;
                }
            }

            // Without a view, children cannot be filtered or searched, so only the direct match
            // counts.
            if (_childrenView == null)
                return foundDirect;

            // DeferRefresh batches the filter changes into one refresh when the using block ends,
            // including on the early returns inside it.
            using (_childrenView.DeferRefresh())
            {
                _childrenToExclude.Clear();
                if (_childrenView.Filter != null)
                    _childrenView.Filter = null;
                if (foundDirect) // Description found, not need to search in children
                    return true;
                if (_children.Count == 0)
                    return false;

                SearchChildren(strToMatch);
                if (_childrenToExclude.Count > 0) // There are some to exclude
                {
                    // For example, with 3 children: if all 3 are excluded, this returns false with
                    // no filter set, and the parent hides this node instead. If only 1 is
                    // excluded, the filter hides that one and the node reports a match.
                    if (_childrenToExclude.Count == _children.Count)
                    {
                        _childrenToExclude.Clear();
                        return false; // Not found, all excluded
                    }
                    _childrenView.Filter = SearchFilter; // Set filter
                }
            }

            // Forces expansion so that the matching descendants are visible.
            IsExpanded = true; // Force expanding
            return true;
        }

        private ObservableCollectionEx<BrowserTreeItemData> _children = new ObservableCollectionEx
            <BrowserTreeItemData>();
        private ListCollectionView _childrenView;

        /// <summary>
        /// Holds the children of this node hidden by the current search. It is protected so the
        /// root can clear it and test its count.
        /// </summary>
        protected HashSet<BrowserTreeItemData> _childrenToExclude =
            new HashSet<BrowserTreeItemData>();
        private bool _isExpanded;
        private bool _isSelected;
        private ItemDescription _cachedDescription;
    }

    internal class BrowserTreeRootItemData : BrowserTreeItemData
    {
        public BrowserTreeRootItemData()
        {
            // The root always has a view, because Search sets ChildrenView.Filter without checking
            // for null.
            CreateChildrenView();
        }

        public void Search(string strToMatch)
        {
            // Null or empty text ends a search by removing every filter in the tree.
            if (string.IsNullOrEmpty(strToMatch))
            {
                ClearSearchFilterRecursively();
                return;
            }

            _childrenToExclude.Clear();
            var toMatch = strToMatch.ToLower();
            SearchChildren(toMatch);

            // The filter is set only when some child was excluded, otherwise it is cleared. The
            // root is never hidden itself.
            if (_childrenToExclude.Count == 0)
                ChildrenView.Filter = null;
            else
                ChildrenView.Filter = SearchFilter;
        }
    }

    internal class ProjectTreeItem : BrowserTreeItemData
    {
        public static ProjectTreeItem CreateInstance(string prjName)
        {
            // NOTE: The argument is from [CurrEditor].ProjectFile, although the extension is wdp
            // but it's actually the project name without exposing the underlying Workspace.
            if (prjName.EndsWith(".wdp", System.StringComparison.CurrentCultureIgnoreCase))
                prjName = prjName.Remove(prjName.Length - ".wdp".Length);

            ProjectTreeItem instance = new ProjectTreeItem(prjName);
            // Fills CachedDescription now, because the parent's sorted view orders children by it.
            instance.UpdateCachedDescription();
            return instance;
        }

        public string ProjectName { get { return _name; } }

        public override ItemDescription Description
        {
            get
            {
                // A null or empty name is shown as Util.UndefinedMarker.
                return new ItemDescription((string.IsNullOrEmpty(_name) ?
                    Util.UndefinedMarker : _name));
            }
        }

        public override string ContextMenuKey
        {
            // No context menu is offered while Util.IsAceRunning is true.
            get { return Util.IsAceRunning ? null : "ProjectTreeItemContextMenu"; }
        }

        private ProjectTreeItem(string prjName)
        {
            _name = prjName;
        }

        private string _name; // Project name
    }

    internal class InstallationGroup : BrowserTreeItemData
    {
        public static InstallationGroup CreateInstance(string insCode)
        {
            InstallationGroup instance = new InstallationGroup(insCode);
            instance.UpdateCachedDescription();
            return instance;
        }

        public string Name { get { return _name; } }

        public override ItemDescription Description
        {
            get
            {
                return new ItemDescription((string.IsNullOrEmpty(_name) ?
                    Util.UndefinedMarker : _name));
            }
        }

        public override string ToolTipText
        {
            get { return string.Format(
                Resources.StringResource.InstallationTTFormat, this.Description); }
        }

        public override string ContextMenuKey
        {
            get
            {
                // Outside ACE the shared installation/location menu is used. Inside ACE, the ACE
                // menu is used only in an EMX project, otherwise there is no menu.
                if (!Util.IsAceRunning)
                    return "InstallationLocationContextMenu";

                return Util.IsInEMXProject ? "AceInstallationLocationContextMenu" : null;
            }
        }

        private InstallationGroup(string insCode)
        {
            _name = insCode;
        }

        private string _name; // Installation code
    }

    internal class LocationGroup : BrowserTreeItemData
    {
        public static LocationGroup CreateInstance(string locCode)
        {
            LocationGroup instance = new LocationGroup(locCode);
            instance.UpdateCachedDescription();
            return instance;
        }

        public string Name { get { return _name; } }

        public override ItemDescription Description
        {
            get
            {
                return new ItemDescription((string.IsNullOrEmpty(_name) ?
                    Util.UndefinedMarker : _name));
            }
        }

        public override string ToolTipText
        {
            get
            {
                return string.Format(
                    Resources.StringResource.LocationTTFormat, this.Description);
            }
        }

        public override string ContextMenuKey
        {
            get
            {
                // Same key choice as InstallationGroup, so both group kinds share the same menus.
                if (!Util.IsAceRunning)
                    return "InstallationLocationContextMenu";

                return Util.IsInEMXProject ? "AceInstallationLocationContextMenu" : null;
            }
        }

        private LocationGroup(string insCode)
        {
            _name = insCode;
        }

        private string _name; // Location code
    }
}
