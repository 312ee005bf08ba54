/*
 * Code-behind for the Browser user control, which shows a component tree plus detail and wire
 * grids over a BrowserViewModel that the constructor creates and sets as DataContext. Every
 * handler reads that view model back from DataContext. Routed-command CanExecute handlers decide
 * availability from host callbacks, view-model mode flags and the kind of item passed as
 * parameter. Executed handlers turn the item into ids or names and raise a public event, so the
 * host does the real work. A DispatcherTimer drives periodic syncs: SyncSnapshot stops it and sets
 * the SyncingData status, the host ends the sync through StopSyncAnimation, and that restarts the
 * timer. The assign-in-tree mode pauses the same timer until a target is clicked or the mode is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Autodesk.Mechatronics.CommonCtrls
{
    public partial class Browser : UserControl
    {
        /// <summary>
        /// Filter window opened by SetFilters and read back in _filterWnd_Closed. Only a committed
        /// close detaches its Closed handler and sets this field back to null.
        /// </summary>
        FilterSettingWindow _filterWnd = null;
        /// <summary>
        /// Created on the first StartSyncTimer call that decides to start. Its single Tick handler,
        /// OnTimedEventForSync, is attached only at creation, so later restarts reuse the same
        /// timer and handler.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _syncTimer = null;
        /// <summary>
        /// Time that had run on the current interval when PauseSyncTimer stopped the timer.
        /// ResumeSyncTimer subtracts it from the interval so the pause does not restart the
        /// countdown.
        /// </summary>
        System.TimeSpan _elapsedTimeSpan;
        /// <summary>
        /// Set by PauseSyncTimer only when the timer was actually running. ResumeSyncTimer does
        /// nothing unless it is true, and StopSyncTimer clears it, so a stop wins over a pending
        /// resume.
        /// </summary>
        bool _isSyncTimerPaused = false;
        /// <summary>
        /// Moment the sync timer was last started or resumed; PauseSyncTimer measures elapsed time
        /// from it.
        /// </summary>
        DateTime start;

        #region Events

        /// <summary>
        /// Raised by InsertComp with the item's local and peer ids while
        /// IsInteractiveCommandRunning is held true, so the handler runs with other interactive
        /// commands disabled.
        /// </summary>
        public event EventHandler<ComponentEventArgs> OnInsertComponent;
        public event EventHandler<ComponentEventArgs> OnAssignComponent;
        public event EventHandler<ComponentEventArgs> OnAssignComponentTree;
        public event EventHandler<ComponentEventArgs> OnComponentUnlinked;
        public event EventHandler<ComponentEventArgs> OnCreateConnection;
        public event EventHandler<ComponentEventArgs> OnComponentSelected;
        public event EventHandler<SurfEventArgs> OnSurfComponent;
        /// <summary>
        /// Raised by FixupDetailTabWidth with a signed width in device pixels. The handler reports
        /// back through Ignored or WidthChanged, and the tree column width is adjusted from that
        /// answer.
        /// </summary>
        public event EventHandler<BrowserWidthChangingEventArgs> OnBrowserWidthChanging;
        /// <summary>
        /// Raised by InvokeRefresh after IsRefreshing is set and the refresh storyboard starts; the
        /// host is expected to end it through StopRefreshAnimation. With no subscriber,
        /// InvokeRefresh does nothing at all.
        /// </summary>
        public event EventHandler<EventArgs> OnLocalRefresh;
        /// <summary>
        /// Raised by SyncSnapshot through the dispatcher at Background priority, after
        /// CurrentStatus has already been set to SyncingData.
        /// </summary>
        public event EventHandler<EventArgs> OnSync;
        public event EventHandler<EventArgs> OnHelp;
        public event EventHandler<EventArgs> OnSyncHelp;
        /// <summary>
        /// Queried by most CanExecute handlers and by the timer tick. When nothing is subscribed,
        /// the handlers skip the check and treat the canvas as available, but the timer tick then
        /// restarts the timer instead of syncing. With several subscribers only the last delegate's
        /// result is seen.
        /// </summary>
        public event Func<bool> OnCheckCanvasAvailable;
        /// <summary>
        /// Used instead of OnCheckCanvasAvailable by the refresh and sync commands and by
        /// InvokeRefresh; no subscriber means allowed.
        /// </summary>
        public event Func<bool> OnCheckCanvasAvailableForRefresh;
        /// <summary>
        /// Checked only by OnTimedEventForSync after the canvas check passes. No subscriber means a
        /// sync may begin.
        /// </summary>
        public event Func<bool> OnCheckCanBeginSync;
        /// <summary>
        /// Raised by AcceptPeerCompDetails with a map from local/peer id pairs to OR-combined
        /// property flags, or with null when no selected cell qualifies.
        /// </summary>
        public event EventHandler<DiffElementsEventArgs<CompPropToExchange>> OnAcceptCompDiffs;
        public event EventHandler<DiffElementsEventArgs<WirePropToExchange>> OnAcceptWireDiffs;
        /// <summary>
        /// Raised by CreateConnectionOnInstLct with an installation name, and with a location name
        /// only when a location group was chosen.
        /// </summary>
        public event EventHandler<InstallationLocationEventArgs> OnCreateConnectionOnInstLct;
        /// <summary>
        /// Raised by AceInsertConnector. The constructor flag is true for installation or location
        /// groups and false for a component item, which carries a tag instead.
        /// </summary>
        public event EventHandler<InsertConnectorEventArgs> OnInsertConnectors;
        public event EventHandler<ComponentEventArgs> OnSetElectricalProperties;

        #endregion

        #region Constructors
        /// <summary>
        /// Builds the view model before the sync timer set-up because StartSyncTimer reads its
        /// settings through DataContext. If CrossProjectSettings is not yet available, the timer is
        /// simply not started here.
        /// </summary>
        public Browser()
        {
            InitializeComponent();

            BrowserViewModel viewModel = new BrowserViewModel();

            // Every handler in the control reads the view model back from DataContext with an "as"
            // cast, so replacing DataContext with another type turns most of them into no-ops.
            this.DataContext = viewModel;

            // sync timer
            InitiailizeSyncSettings();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reading without a BrowserViewModel gives Online. Setting always calls
        /// InvalidateRequerySuggested so handlers such as CanInvokeRefresh, which refuse while
        /// SyncingData, are evaluated again.
        /// </summary>
        public BrowserStatus CurrentStatus
        {
            get
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel != null)
                {
                    return viewModel.CurrentStatus;
                }

                return BrowserStatus.Online;
            }
            set
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel != null)
                {
                    viewModel.CurrentStatus = value;
                }
                // Runs even when there is no view model, so command states are re-queried either
                // way.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion

        #region Hide and Show Detail TabControl

        // Sets the tree and detail column widths when the detail tab is shown or hidden, keeping the
        // detail width, and asks the host frame to grow or shrink by that width.
        private void FixupDetailTabWidth(bool isInit = false)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // ActualWidth values are only meaningful after layout, so calls before Loaded are
            // ignored. Browser_Loaded makes the one early call, with isInit true, which only
            // restores the saved width.
            if (!this.IsLoaded && !isInit)
            {
                return;
            }

            // The visible branch gives the tree a fixed pixel width and the detail column the
            // remaining star space, so any frame growth goes to the detail tab. The hidden branch
            // collapses the detail column.
            if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                // When there is invisible Detail tab
                if (isInit)
                {
                    // Store original width and fix width back when load
                    _treeGridCol.Width = new GridLength(viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth);
                }
                else
                {
                    // later invisible item to visible
                    _treeGridCol.Width = new GridLength(_treeGridCol.ActualWidth);
                    // The tree was just pinned to its current ActualWidth, so the widening
                    // requested below lands entirely in the detail column.
                    _detailGridCol.Width = new GridLength(1, GridUnitType.Star);
                }
            }
            else
            {
                // When there is only Tree View

                // save the width
                if (!isInit)
                {
                    // on fly state of tab visibility changed
                    viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth = _detailGridCol.ActualWidth;
                }

                // OriginalColWidth was recorded just above from the detail column's actual width,
                // before collapsing it, so the later size change can shrink the frame by exactly
                // that amount.
                _detailGridCol.Width = new GridLength(0);
                _treeGridCol.Width = new GridLength(1, GridUnitType.Star);
            }

            // Initialization only restores column widths; the host frame is not asked to resize.
            if (isInit)
            {
                return;
            }

            // notify app frame to change the width
            double splitterTotalWidth = _verSplitter.Width + _verSplitter.Margin.Left + _verSplitter.Margin.Right;
            // The requested change is the detail width plus the splitter and its margins. Example:
            // OriginalColWidth 400, splitter Width 5, margins 2 and 3 give 410, and hiding negates
            // it to -410.
            double nWidthToChange = viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth + splitterTotalWidth;
            if (!viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                // should invert the value
                nWidthToChange = -nWidthToChange;
            }

            // convert into device-independent values before raising events
            if (OnBrowserWidthChanging != null)
            {
                // Without a presentation source the control is not in a window, no device
                // conversion is possible, and the event is not raised.
                PresentationSource source = PresentationSource.FromVisual(_verSplitter);
                if (source == null) { return; }

                CompositionTarget cpTarget = source.CompositionTarget;
                // Transforming both the width point and the origin and taking the difference keeps
                // only the scale. Example: at a 1.5 device scale, 410 becomes 615, and the cast to
                // int drops any fraction.
                Point toTransform = cpTarget.TransformToDevice.Transform(new Point(nWidthToChange, 0));
                Point origTransform = cpTarget.TransformToDevice.Transform(new Point(0, 0));

                BrowserWidthChangingEventArgs e = new BrowserWidthChangingEventArgs((int)(toTransform.X - origTransform.X));
                OnBrowserWidthChanging(this, e);
                // Only the showing direction reacts to the handler's answer. If the host ignored
                // the request, the tree gives up OriginalColWidth so the detail column fits in the
                // existing width. If the host grew by less than asked, the tree width is
                // recomputed from what was granted.
                if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
                {
                    // When there is invisible Detail tab
                    if (e.Ignored)
                    {
                        // _treeGridCol.Width holds an absolute pixel value here because the
                        // visible branch above set it from ActualWidth.
                        _treeGridCol.Width = new GridLength(_treeGridCol.Width.Value - viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth);
                    }
                    else if (e.WidthToChange > e.WidthChanged)
                    {
                        // WidthChanged arrives in device pixels, so it is converted back to
                        // device-independent units the same way it was converted out.
                        toTransform = cpTarget.TransformFromDevice.Transform(new Point(e.WidthChanged, 0));
                        origTransform = cpTarget.TransformFromDevice.Transform(new Point(0, 0));
                        double newTreeGridColWidth = _treeGridCol.Width.Value + (toTransform.X - origTransform.X);
                        const double ratio = 0.3;
                        // Example: a tree width of 500 plus a granted 200 gives 700, and 0.3 of
                        // that leaves a 210-wide tree, with the rest going to the star-sized
                        // detail column.
                        _treeGridCol.Width = new GridLength((ratio) * newTreeGridColWidth);
                    }
                }
            }
        }
        #endregion

        #region Sync Command
        /// <summary>
        /// False when there is no view model or no cross-project settings; otherwise it reports the
        /// stored sync-on-save choice.
        /// </summary>
        public bool IsSyncOnSaveChecked()
        {
            bool bSyncOnSave = false;
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.BrowserSettings.CrossProjectSettings != null)
            {
                bSyncOnSave = viewModel.BrowserSettings.CrossProjectSettings.IsSyncOnSaveChecked;
            }

            return bSyncOnSave;
        }
        #endregion

        #region Browser Commands

        /// <summary>
        /// Always false while Util.IsAceRunning. Otherwise true exactly when the item is a
        /// CableItem; a null item gives false. Several CanExecute handlers apply it last so it
        /// overrides any earlier enablement.
        /// </summary>
        private bool IsInvCableComp(ComponentItem compItem)
        {
            if (Util.IsAceRunning)
            {
                return false;
            }

            return compItem is CableItem;
        }

        /// <summary>
        /// Starts disabled and clears CanInsertOrAssignComponent, which mirrors the result for
        /// bindings. It enables only for an item whose ElementId.IsPeer is true, and only while the
        /// canvas is available and neither an interactive command nor assign-in-tree mode is
        /// active.
        /// </summary>
        private void CanInsertOrAssignComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            viewModel.CanInsertOrAssignComponent = false;
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            if (viewModel.IsInteractiveCommandRunning || viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsPeer)
                {
                    viewModel.CanInsertOrAssignComponent = true;
                    e.CanExecute = true;
                }
            }

            // Runs after the peer check so a CableItem under IsInvCableComp rules is disabled even
            // when it is a peer item.
            if (IsInvCableComp(compItem))
            {
                viewModel.CanInsertOrAssignComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Unlike the sibling handlers this starts enabled. A null or non-component parameter stays
        /// enabled unless the canvas or mode checks fail; only an item whose ElementId.IsLinked is
        /// true is refused.
        /// </summary>
        private void CanInsertOrAssignCompTree(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            e.CanExecute = true;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            if (viewModel.IsInteractiveCommandRunning || viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                // A linked item already has both halves, so it cannot start an assignment.
                if (compItem.ElementId.IsLinked)
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// Raises OnInsertComponent synchronously inside an IsInteractiveCommandRunning window.
        /// Re-entrant invocations and the CanExecute handlers see the flag while the host works.
        /// </summary>
        private void InsertComp(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnInsertComponent != null)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    return;
                }

                // The flag is set only after every guard passes, so an early return never leaves
                // it set.
                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs compEventArgs = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                OnInsertComponent(this, compEventArgs);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Same guarded pattern as InsertComp, raising OnAssignComponent with the item's local and
        /// peer ids.
        /// </summary>
        private void AssignToExistingComp(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnAssignComponent != null)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    return;
                }

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs compEventArgs = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                OnAssignComponent(this, compEventArgs);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Only enters assign-in-tree mode; the assignment itself happens later in
        /// _mechatronicsTreeView_PreviewMouseLeftButtonUp. Left-button release on a suitable
        /// target, a right click on a component, Escape and InvokeRefresh leave the mode and resume
        /// the timer. SyncSnapshot leaves it and stops the timer instead.
        /// </summary>
        private void AssignToExistingCompTree(object sender, ExecutedRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem == null)
            {
                return;
            }
            // Begin Assign to Component in tree
            viewModel.IsAssigningToComponentTree = true;
            // ItemAssignFrom is the source that the mouse-move cursor logic and the mouse-up
            // pairing compare each candidate target against.
            viewModel.ItemAssignFrom = compItem;
            PauseSyncTimer();
        }

        /// <summary>
        /// Enables only for items whose ElementId.IsLinked is true, under the same canvas and mode
        /// guards, and mirrors the result into IsLinkedComponent. CanCreateConnectionOnComp reuses
        /// it, so its side effect on IsLinkedComponent also happens there.
        /// </summary>
        private void IsLinkedComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            viewModel.IsLinkedComponent = false;
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            if (viewModel.IsInteractiveCommandRunning || viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsLinked)
                {
                    viewModel.IsLinkedComponent = true;
                    e.CanExecute = true;
                }
            }

            if (IsInvCableComp(compItem))
            {
                viewModel.IsLinkedComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Unlinks through the active application using only the local id. OnComponentUnlinked is
        /// raised only when UnlinkComponent returns true; no active application means nothing
        /// happens. No interactive-command flag is taken here.
        /// </summary>
        private void UnlinkComp(object sender, ExecutedRoutedEventArgs e)
        {
            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem == null)
            {
                return;
            }
            // Unlink Components
            Autodesk.Mechatronics.Core.Application activeApplication = Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication;
            if (activeApplication != null)
            {
                // The event carries the ids as they were before the unlink, taken from the
                // still-unchanged tree item.
                if (activeApplication.UnlinkComponent(compItem.ElementId.LocalId))
                {
                    if (OnComponentUnlinked != null)
                        OnComponentUnlinked(this, new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId));
                }
            }
        }

        /// <summary>
        /// Cable items and other items follow different rules. A cable is enabled only when
        /// Util.IsAceRunning is false and it has a non-zero PeerId. Any other parameter defers to
        /// IsLinkedComp, and the result is copied into CanCreateConnectionOnComponent.
        /// </summary>
        private void CanCreateConnectionOnComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            viewModel.CanCreateConnectionOnComponent = false;
            e.CanExecute = false;

            // exclude inventor peer cable
            CableItem cableItem = e.Parameter as CableItem;
            if (cableItem != null)
            {
                if (Util.IsAceRunning)
                {
                    return;
                }

                // UIntPtr.Zero is how ids mark a missing half, here a cable with no peer.
                if (UIntPtr.Zero != cableItem.ElementId.PeerId)
                {
                    viewModel.CanCreateConnectionOnComponent = true;
                    e.CanExecute = true;
                    return;
                }
            }
            else
            {
                // IsLinkedComp writes e.CanExecute, which is then read back as this command's
                // answer.
                IsLinkedComp(sender, e);
                viewModel.CanCreateConnectionOnComponent = e.CanExecute;
            }
        }

        /// <summary>
        /// Enables only for local or linked items whose component can still be opened and has a
        /// name. For a Terminal the test is a non-empty TagStrip instead. Any exception while
        /// opening counts as a destroyed component and leaves the command disabled.
        /// </summary>
        private void IsLocalComp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel.IsInteractiveCommandRunning || viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsLocal || compItem.ElementId.IsLinked)
                {
                    // Check the component has been destroyed or not
                    try
                    {
                        ComponentAccessor<Core.Component> compAccess = new ComponentAccessor<Core.Component>();
                        compAccess.Open(compItem.ElementId);
                        // The exact type comparison means subclasses of Core.Terminal take the
                        // Name branch, not the TagStrip branch.
                        if (compAccess.LocalComponent.GetType() == typeof(Core.Terminal))
                        {
                            if (!string.IsNullOrEmpty((compAccess.LocalComponent as Core.Terminal).TagStrip))
                            {
                                e.CanExecute = true;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(compAccess.LocalComponent.Name))
                            {
                                e.CanExecute = true;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Enables grid surfing for two exact row types. A ComponentDetail needs a tag or terminal
        /// strip and an ElementId whose IsPeer is false. A WireConnection needs a non-empty wire
        /// number. Any other type stays disabled.
        /// </summary>
        private void IsSurfEnabledOnGrid(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            // A null parameter leaves the command disabled.
            if (e.Parameter == null)
            {
                return;
            }

            if (e.Parameter.GetType() == typeof(ComponentDetail))
            {
                ComponentDetail compDetail = e.Parameter as ComponentDetail;
                // The terminal strip is read with "as string", so a non-string value counts as
                // empty, while the tag is compared through ToString.
                if (!string.IsNullOrEmpty(compDetail.Tag.Value.ToString()) || !string.IsNullOrEmpty(compDetail.TerminalStrip.Value as string))
                {
                    if (!compDetail.ElementId.IsPeer)
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else if (e.Parameter.GetType() == typeof(WireConnection))
            {
                WireConnection wire = e.Parameter as WireConnection;
                if (!string.IsNullOrEmpty(wire.WireNo.Value.ToString()))
                {
                    e.CanExecute = true;
                }
            }
        }

        /// <summary>
        /// Builds the surf request from the first ComponentDetail of the tree item. TerminalItem
        /// and TerminalAccessoryItem, matched by exact type, surf by terminal strip; every other
        /// item surfs by tag. An item with no details raises nothing, but the interactive flag is
        /// still cleared.
        /// </summary>
        private void SurfCompTree(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnSurfComponent != null)
            {
                SurfEventArgs eventArgs;
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    return;
                }

                viewModel.IsInteractiveCommandRunning = true;
                ObservableCollectionEx<ComponentDetail> compdetails = compItem.GetComponentDetails();
                if (compdetails.Count != 0)
                {
                    // The type test is on the tree item itself; SurfCompGrid instead tests the
                    // opened local component's type.
                    if (e.Parameter.GetType() == typeof(TerminalItem) || e.Parameter.GetType() == typeof(TerminalAccessoryItem))
                    {
                        eventArgs = new SurfEventArgs(compdetails[0].TerminalStrip.Value.ToString(), compdetails[0].Installation.Value.ToString(), compdetails[0].Location.Value.ToString(), SurfTypeFilter.TerminalStrip);
                    }
                    else
                    {
                        eventArgs = new SurfEventArgs(compdetails[0].Tag.Value.ToString(), compdetails[0].Installation.Value.ToString(), compdetails[0].Location.Value.ToString(), SurfTypeFilter.Tag);
                    }

                    OnSurfComponent(this, eventArgs);
                }
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Unlike the other executed handlers, this does not check IsInteractiveCommandRunning
        /// first. Any exception, including a failed component open, is swallowed, and the finally
        /// block always clears the flag.
        /// </summary>
        private void SurfCompGrid(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnSurfComponent != null)
            {
                SurfEventArgs eventArgs;

                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                try
                {
                    viewModel.IsInteractiveCommandRunning = true;

                    // For a detail row the underlying component is opened so that Terminal and
                    // TerminalAccessory components surf by terminal strip instead of tag.
                    if (e.Parameter.GetType() == typeof(ComponentDetail))
                    {
                        ComponentDetail compDetail = e.Parameter as ComponentDetail;
                        ComponentAccessor<Core.Component> compAccess = new ComponentAccessor<Core.Component>();
                        compAccess.Open(compDetail.ElementId);
                        if (compAccess.LocalComponent.GetType() == typeof(Core.Terminal) || compAccess.LocalComponent.GetType() == typeof(Core.TerminalAccessory))
                        {
                            eventArgs = new SurfEventArgs(compDetail.TerminalStrip.Value.ToString(), compDetail.Installation.Value.ToString(), compDetail.Location.Value.ToString(), SurfTypeFilter.TerminalStrip);
                        }
                        else
                        {
                            eventArgs = new SurfEventArgs(compDetail.Tag.Value.ToString(), compDetail.Installation.Value.ToString(), compDetail.Location.Value.ToString(), SurfTypeFilter.Tag);
                        }
                    }
                    else
                    {
                        // Any parameter that is not an exact ComponentDetail is treated as a wire.
                        // The surf uses only its wire number, with empty installation and
                        // location.
                        WireConnection wire = e.Parameter as WireConnection;

                        eventArgs = new SurfEventArgs(wire.WireNo.Value.ToString(), string.Empty, string.Empty, SurfTypeFilter.WireNumber);
                    }

                    OnSurfComponent(this, eventArgs);
                }
                catch (Exception)
                {
                }
                finally
                {
                    viewModel.IsInteractiveCommandRunning = false;
                }
            }
        }

        /// <summary>
        /// Same guarded pattern as InsertComp, raising OnCreateConnection with the item's ids.
        /// </summary>
        private void CreateConnection(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnCreateConnection != null)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    return;
                }

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs compEventArgs = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                OnCreateConnection(this, compEventArgs);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Hides a visible detail tab while the host deactivates the browser and records that it
        /// did so in IsDetailTabVisibilityReset. It always returns true.
        /// </summary>
        public bool OnDeactivating()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel != null)
            {
                if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible == true)
                {
                    viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible = false;
                    viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Shows the detail tab again only when OnDeactivating was the one that hid it, then clears
        /// the marker so the restore happens once.
        /// </summary>
        public void OnActivating()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel != null)
            {
                if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset == true)
                {
                    viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible = true;
                    viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset = false;
                }
            }
        }

        public void ClearSelection()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.ClearSelection();
        }

        /// <summary>
        /// Selects the tree node for a host-supplied id without echoing OnComponentSelected back to
        /// the host. If the node is already selected, it only focuses the tree. Focus is also given
        /// only when SelectById reports success.
        /// </summary>
        public void SelectComponentById(ulong uId, bool bLocal)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.IsSelectedById(uId, bLocal))
            {
                _mechatronicsTreeView.Focus();
                return;
            }

            ClearSelection();

            // SuppressCompSelectEvent blocks OnComponentSelected in
            // _mechatronicsTreeView_SelectedItemChanged while the selection is changed from code.
            viewModel.SuppressCompSelectEvent = true;
            if (viewModel.SelectById(uId, bLocal))
            {
                _mechatronicsTreeView.Focus();
            }
            // The flag is cleared at Background priority, so selection work queued at higher
            // priority by the change still runs while it is set.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => { viewModel.SuppressCompSelectEvent = false; }));
        }

        #endregion

        #region Help Command

        private void InvokeHelp(object sender, RoutedEventArgs e)
        {
            if (OnHelp != null)
            {
                EventArgs args = new EventArgs();
                OnHelp(this, args);
            }
        }

        public void InvokeSyncHelp()
        {
            if (OnSyncHelp != null)
            {
                EventArgs args = new EventArgs();
                OnSyncHelp(this, args);
            }
        }

        #endregion

        #region Search and Filter Command

        /// <summary>
        /// TextSearched records the text actually applied, separately from the live SearchText box
        /// value. InvokeReset and CheckSearchResultEmpty rely on that difference.
        /// </summary>
        private void InvokeSearch(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.TextSearched = viewModel.SearchText;
            viewModel.RootItem.Search(viewModel.SearchText);

            // for Empty results
            CheckSearchResultEmpty();
        }

        private void InvokeReset(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Only re-filters when a search had been applied. Clearing an unsubmitted box leaves
            // the tree untouched.
            viewModel.SearchText = string.Empty;
            if (!string.IsNullOrEmpty(viewModel.TextSearched))
            {
                viewModel.TextSearched = string.Empty;
                viewModel.RootItem.Search(viewModel.SearchText);

                // for Empty results
                CheckSearchResultEmpty();
            }
        }

        private void CheckSearchResultEmpty()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // True only when a search is active, the tree has children, and none survive the
            // filter. Example: TextSearched "X", three children, zero in ChildrenView gives true;
            // an empty tree gives false, so an empty design never shows as a failed search.
            viewModel.IsSearchResultEmpty = !string.IsNullOrEmpty(viewModel.TextSearched)
                                            && viewModel.RootItem.Children.Count > 0
                                            && viewModel.RootItem.ChildrenView.Count == 0;
        }

        #endregion

        #region Refresh Sync

        #region Events

        /// <summary>
        /// Requests coming from the view model take the same path as the refresh button, including
        /// its guards.
        /// </summary>
        private void viewModel_OnBeginRefresh(object sender, EventArgs e)
        {
            InvokeRefresh(null, null);
        }

        private void viewModel_OnEndRefresh(object sender, EventArgs e)
        {
            StopRefreshAnimation();
        }

        private void viewModel_OnEndSync(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The null sender makes SyncSnapshot skip its SyncingData check, so timer-driven and
        /// host-driven syncs are not refused for an already-set status.
        /// </summary>
        private void viewModel_OnBeginSync(object sender, EventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            StopSyncTimer();
            SyncSnapshot(null, null);
        }
        #endregion

        #region Commands

        /// <summary>
        /// Disabled while a refresh runs or the canvas refuses. A status of SyncingData alone does
        /// not disable it; SyncSnapshot makes that check for button clicks.
        /// </summary>
        private void CanInvokeSync(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.IsRefreshing)
            {
                e.CanExecute = false;
                return;
            }

            if (OnCheckCanvasAvailableForRefresh != null)
            {
                if (!OnCheckCanvasAvailableForRefresh())
                {
                    e.CanExecute = false;
                    return;
                }
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Mirror of CanInvokeSync: refresh is refused while the status is SyncingData but not
        /// while another refresh runs, since InvokeRefresh checks that itself.
        /// </summary>
        private void CanInvokeRefresh(object sender, CanExecuteRoutedEventArgs e)
        {
            if (OnCheckCanvasAvailableForRefresh != null)
            {
                if (!OnCheckCanvasAvailableForRefresh())
                {
                    e.CanExecute = false;
                    return;
                }
            }

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.CurrentStatus == BrowserStatus.SyncingData)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Guards run in a fixed order: subscriber, canvas, view model. Assign mode is then left
        /// even if the refresh is refused afterwards for an in-progress refresh or sync.
        /// IsRefreshing stays true until StopRefreshAnimation clears it.
        /// </summary>
        private void InvokeRefresh(object sender, RoutedEventArgs e)
        {
            if (OnLocalRefresh == null)
            {
                return;
            }

            if (OnCheckCanvasAvailableForRefresh != null)
            {
                if (!OnCheckCanvasAvailableForRefresh())
                {
                    return;
                }
            }

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Exit from Component Assign mode
            if (viewModel.IsAssigningToComponentTree)
            {
                // Resuming before clearing the mode restores the countdown that
                // AssignToExistingCompTree paused.
                ResumeSyncTimer();
                viewModel.IsAssigningToComponentTree = false;
            }

            if (viewModel.IsRefreshing || viewModel.CurrentStatus == BrowserStatus.SyncingData)
            {
                return;
            }

            viewModel.IsRefreshing = true;

            // start storyboard
            Storyboard storyBoard = this.FindResource("AnimateRefreshStoryBoard") as Storyboard;
            // The storyboard is optional: without the resource the refresh still proceeds, just
            // without animation.
            if (storyBoard != null)
            {
                storyBoard.Begin();
            }

            EventArgs args = new EventArgs();

            OnLocalRefresh(this, args);
        }

        /// <summary>
        /// A null sender marks a call from code (timer, BeginSyncNow, StartSyncAnimation, view
        /// model). Such calls are refused only while refreshing, while button clicks are also
        /// refused during an ongoing sync.
        /// </summary>
        private void SyncSnapshot(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Example: a button click with status SyncingData returns here, while
            // StartSyncAnimation in the same state proceeds and raises OnSync again.
            if (viewModel.IsRefreshing || (sender != null && viewModel.CurrentStatus == BrowserStatus.SyncingData))
            {
                return;
            }

            // Exit from Component Assign mode
            if (viewModel.IsAssigningToComponentTree)
            {
                viewModel.IsAssigningToComponentTree = false;
            }

            // The timer stays stopped for the whole sync; StopSyncAnimation restarts it when the
            // host reports the sync finished.
            StopSyncTimer();
            viewModel.CurrentStatus = BrowserStatus.SyncingData;

            // OnSync is queued at Background priority so the SyncingData status can take effect in
            // the UI before the host's sync work runs on the dispatcher. The handler is copied to
            // a local before the null test.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                EventHandler<EventArgs> syncHandler = OnSync;
                if (syncHandler != null)
                {
                    EventArgs args = new EventArgs();
                    syncHandler(this, args);
                }
            }));
        }
        #endregion
        #endregion

        #region Sync Timer Command
        /// <summary>
        /// Only starts the timer with default arguments, so it runs only when interval syncing is
        /// enabled in settings readable at this point.
        /// </summary>
        private void InitiailizeSyncSettings()
        {
            //want this syncsetting to hapeen after Load();
            //deinitialize any existing timer
            StartSyncTimer();
        }
        /// <summary>
        /// Shows the sync settings dialog modally, below the clicked button, from a snapshot of the
        /// current settings. Only an OK result writes the three values back and restarts the timer
        /// with them; cancelling leaves settings and timer untouched.
        /// </summary>
        private void InvokeSyncSettings(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null || viewModel.BrowserSettings.CrossProjectSettings == null)
            {
                return;
            }

            CrossProjectSettings compSettings = viewModel.BrowserSettings.CrossProjectSettings;

            // Save current sync settings
            SyncSettings prevSetting = new SyncSettings(compSettings.IsSyncAtIntervalsChecked,
                compSettings.SyncTimeIntervalInMinutes,
                compSettings.IsSyncOnSaveChecked);

            // The dialog works on prevSetting, and its _settings field carries the edited values
            // back after OK.
            SyncSettingsDlg syncSettingDlg = new SyncSettingsDlg(this, prevSetting);

            // Display Sync Setting Dialog
            var origin = e.OriginalSource as Button;
            if (origin != null)
            {
                // The point is the button's bottom-left corner, so the dialog opens directly under
                // the button.
                var pos = Util.PointToDesktop(origin, new Point(0, origin.ActualHeight));
                if (pos.HasValue)
                {
                    // The Left and Top are for layout calculation with visibility of Visible when ShowDialog() is called
                    // We should use the left and top, if we call Show() method instead of ShowDialog().
                    syncSettingDlg.Top = pos.Value.Y;
                    syncSettingDlg.Left = pos.Value.X;

                    // Only the primary screen's width is considered. Example: width 1920 and X at
                    // 1800 give 1800 + 300 - 1920 = 180 > 0, so Left moves to 1500 and the
                    // dialog's right edge aligns with the button.
                    double screenWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                    double dlgWidth = 300;// UX syncsetting dialog is hard coded at 300px wide. if this changes, this code need to be refactored to maintain left alignment
                    if (syncSettingDlg.Left + dlgWidth - screenWidth > 0)
                    {
                        syncSettingDlg.Left = pos.Value.X - dlgWidth;
                    }
                }
            }

            // An HwndSource owner handle is preferred, and the nearest parent Window is the
            // fallback, so the modal dialog stays above the host window.
            var source = PresentationSource.FromVisual(sender as Visual) as HwndSource;
            if (source != null)
            {
                WindowInteropHelper helper = new WindowInteropHelper(syncSettingDlg);
                helper.Owner = source.Handle;
            }
            else
            {
                var owner = Util.FindVisualParent<Window>(sender as DependencyObject);
                if (owner != null)
                {
                    syncSettingDlg.Owner = owner;
                }
            }

            var dialogResult = syncSettingDlg.ShowDialog();

            if (dialogResult.HasValue && dialogResult.Value)
            {
                // All three values are copied before StartSyncTimer, which reads them from
                // compSettings.
                SyncSettings newSetting = syncSettingDlg._settings;
                compSettings.IsSyncAtIntervalsChecked = newSetting.IsSyncAtIntervalsChecked;
                compSettings.SyncTimeIntervalInMinutes = newSetting.SyncTimeIntervalInMin;
                compSettings.IsSyncOnSaveChecked = newSetting.IsSyncOnSaveChecked;
                //start and reinit the sync timer
                StartSyncTimer();
            }
        }
        #region Sync Timer 

        /// <summary>
        /// Starts, restarts or stops the sync timer from current settings. A save-triggered call
        /// does nothing at all unless sync-on-save is enabled, leaving any running interval timer
        /// alone. Any other call starts only when interval syncing is enabled and stops the timer
        /// otherwise.
        /// </summary>
        public void StartSyncTimer(bool triggeredOnSave = false, double delayInSeconds = 0)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if ((viewModel == null) || (viewModel.BrowserSettings.CrossProjectSettings == null))
            {
                return;
            }

            CrossProjectSettings compSettings = viewModel.BrowserSettings.CrossProjectSettings;

            bool bStart = true;
            // On the save path bStart stays true, so the timer starts even when interval syncing
            // is off. That gives a one-shot sync after the given delay.
            if (triggeredOnSave)
            {
                //start the timer only if sync at save is turned on
                if (!compSettings.IsSyncOnSaveChecked) 
                {
                    return;
                }
            }
            else
            {
                bStart = compSettings.IsSyncAtIntervalsChecked;
            }
            
            // Each start re-reads the interval and resets start, so any pause progress in
            // _elapsedTimeSpan is discarded.
            if (bStart)
            {
                //reset the sync time by first Stop the SyncTimer if running
                if (_syncTimer == null)
                {
                    _syncTimer = new System.Windows.Threading.DispatcherTimer();
                    _syncTimer.Tick += new EventHandler(OnTimedEventForSync);
                }
                else
                {
                    StopSyncTimer(); //this line is not necessary because next line also stops the timer if it was running. but lets put this extra line for cleaner code design. and whatif this was modified later to not call timer stop
                }

                //reset the timer
                if (delayInSeconds > 0)
                {
                    // A positive delay wins over the configured minutes. OnQSave's 3 gives an
                    // interval of three seconds.
                    ResetSyncTimer(0, delayInSeconds);
                }
                else if(compSettings.SyncTimeIntervalInMinutes > 0)
                {
                    //this happpens when some other UI panel refesh the timer, such as SyncSettings dialog
                    ResetSyncTimer(compSettings.SyncTimeIntervalInMinutes);
                }
                // When neither a delay nor a positive minute count applies, Interval keeps
                // whatever value it last had.
                start = DateTime.Now;
                _syncTimer.Start();
            }
            else
            {
                StopSyncTimer();
            }
        }

        private bool IsSyncTimerRunning()
        {
            return (_syncTimer != null) && _syncTimer.IsEnabled;
        }

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest whole number with ties going to even. Example: 1.5
        /// minutes becomes 2 and 2.5 also becomes 2. Minutes above 59 are valid: 90 gives an hour
        /// and a half.
        /// </summary>
        private void ResetSyncTimer(double intervalInMin, double intervalInSec=0)
        {
            if (_syncTimer != null)
            {
                // Does nothing before the timer exists, which is why StartSyncTimer creates it
                // first.
                _syncTimer.Interval = new TimeSpan(0, Convert.ToInt32(intervalInMin), Convert.ToInt32(intervalInSec));
            }
        }

        /// <summary>
        /// Stopping here does not clear the paused marker, unlike StopSyncTimer, so ResumeSyncTimer
        /// can tell a pause from a stop.
        /// </summary>
        public void PauseSyncTimer()
        {
            _isSyncTimerPaused = IsSyncTimerRunning();
            if (_isSyncTimerPaused)
            {
                _elapsedTimeSpan = DateTime.Now - start;
                _syncTimer.Stop();
            }
        }
        /// <summary>
        /// The remaining time becomes the new interval. Example: a 10-minute interval paused after
        /// 4 minutes resumes with 6. The shorter interval stays in place for later ticks until
        /// StartSyncTimer sets the interval again.
        /// </summary>
        public void ResumeSyncTimer()
        {
            if (_syncTimer != null && _isSyncTimerPaused)
            {
                _isSyncTimerPaused = false;
                _syncTimer.Interval = _syncTimer.Interval - _elapsedTimeSpan;
                start = DateTime.Now;
                _syncTimer.Start();
            }
        }
        public void StopSyncTimer()
        {
            // A stopped or restarted timer is no longer paused.
            _isSyncTimerPaused = false;
            if (IsSyncTimerRunning())
            {
                _syncTimer.Stop();
            }
        }
        /// <summary>
        /// Called by the host on save; the three-second delay only applies when sync-on-save is
        /// enabled.
        /// </summary>
        public void OnQSave()
        {
            StartSyncTimer(true, 3);
        }

        /// <summary>
        /// The timer is used as one-shot: it is stopped on every tick. If the canvas is available
        /// and a sync may begin, the sync starts and StopSyncAnimation restarts the timer later. If
        /// the canvas is unavailable or unchecked, the timer restarts for another full interval. If
        /// the canvas is available but OnCheckCanBeginSync refuses, the timer remains stopped.
        /// </summary>
        private void OnTimedEventForSync(object sender, EventArgs e)
        {
            StopSyncTimer();

            // OnCheckCanvasAvailable must be subscribed here for a tick to sync; the else branch
            // below covers both no subscriber and a false answer.
            if (OnCheckCanvasAvailable != null && OnCheckCanvasAvailable())
            {
                if (OnCheckCanBeginSync == null || OnCheckCanBeginSync())
                {
                    viewModel_OnBeginSync(null, null);
                    return;
                }
            }
            else
            {
                StartSyncTimer();
            }
        }

        /// <summary>
        /// Starts a sync immediately, stopping the timer and skipping the SyncingData check because
        /// the sender passed on is null.
        /// </summary>
        public void BeginSyncNow()
        {
            viewModel_OnBeginSync(null, null);
        }

        /// <summary>
        /// Persists the browser settings: cross-project settings always, and per-project settings
        /// only when a project is active. The per-project stream is keyed by that project's
        /// ProjectGUID.
        /// </summary>
        public void Save()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // OriginalColWidth holds the tree width when saved with the detail tab visible, which
            // the visible init branch of FixupDetailTabWidth reapplies. While hidden it keeps the
            // detail width recorded at the moment of hiding.
            if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                // Store original width and fix width back when load
                viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth = _treeGridCol.Width.Value;
            }

            // Each stream is disposed by its using block right after its settings are written.
            using (System.IO.Stream stream = StorageManager.Instance.GetCrossProjectStreamForWrite())
            {
                viewModel.BrowserSettings.CrossProjectSettings.SaveTo(stream);
            }

            if (viewModel.BrowserSettings.ActiveProjectSettings != null)
            {
                string id = viewModel.BrowserSettings.ActiveProjectSettings.ProjectGUID;
                using (System.IO.Stream stream = StorageManager.Instance.GetPerProjectStreamForWrite(id))
                {
                    viewModel.BrowserSettings.ActiveProjectSettings.SaveTo(stream);
                }
            }
        }
        #endregion


        #endregion

        #region Export

        /// <summary>
        /// Writes a header and one line per row, overwriting any existing file, in UTF-8. Header
        /// names are written unquoted. Each non-null value is quoted with inner quotes doubled, and
        /// DBNull cells stay completely empty between the commas.
        /// </summary>
        public void SaveToCSV(DataTable dtDataTable, string strFilePath)
        {
            // The false argument overwrites rather than appends; StreamWriter with Encoding.UTF8
            // also emits a byte-order mark.
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(strFilePath, false, System.Text.Encoding.UTF8))
            {
                // header
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    // Commas go only between fields, so a three-column table yields two commas per
                    // line and no trailing separator.
                    writer.Write(dtDataTable.Columns[i]);
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        writer.Write(",");
                    }
                }
                writer.Write(writer.NewLine);

                // rows
                foreach (DataRow row in dtDataTable.Rows)
                {
                    for (int i = 0; i < dtDataTable.Columns.Count; i++)
                    {
                        // Example: a row holding ab"c and a DBNull cell becomes "ab""c", with
                        // nothing after the comma.
                        if (!Convert.IsDBNull(row[i]))
                        {
                            // Doubling quotes keeps embedded quotes inside the field; commas and
                            // line breaks are safe because every value is wrapped in quotes.
                            string value = row[i].ToString().Replace("\"", "\"\"");
                            writer.Write("\"" + value + "\"");
                        }
                        if (i < dtDataTable.Columns.Count - 1)
                        {
                            writer.Write(",");
                        }
                    }
                    writer.Write(writer.NewLine);
                }
            }
        }

        /// <summary>
        /// Creates a fresh .xls workbook through the OLE DB provider named below. Every column is
        /// declared MEMO, and each row is inserted as string parameters. Failures inside the
        /// connection block are shown in an error message box instead of being thrown; the delete
        /// of an existing file happens before that block.
        /// </summary>
        public void SaveToXLS(DataTable dtDataTable, string strFilePath)
        {
            // The target is deleted first so Create Table starts from an empty workbook.
            if (System.IO.File.Exists(strFilePath))
            {
                System.IO.File.Delete(strFilePath);
            }

            OleDbConnectionStringBuilder connectionBuilder = new OleDbConnectionStringBuilder();
            connectionBuilder.Provider = "Microsoft.ACE.OLEDB.12.0";
            connectionBuilder.DataSource = strFilePath;
            connectionBuilder["Extended Properties"] = "Excel 8.0";

            // The DataTable's name becomes the sheet name, with Sheet1 used when it has none.
            // ExportLocationViewData always sets one.
            string tableName = string.IsNullOrEmpty(dtDataTable.TableName) ? "Sheet1" : dtDataTable.TableName;
            string createCommandText = string.Format("Create Table {0} (", tableName);
            // Names are bracketed so headers with spaces work. Example: columns State and Tag give
            // [State],[Tag].
            string columnNames = string.Join(",", dtDataTable.Columns.Cast<DataColumn>().Select(column => "[" + column.ColumnName + "]"));
            // One positional "?" per column, matching the order in which parameters are added per
            // row.
            string valuePlaceholders = string.Join(",", Enumerable.Repeat("?", dtDataTable.Columns.Count));
            string insertCommandText = string.Format("Insert into {0} ({1}) Values ({2})", tableName, columnNames, valuePlaceholders);

            try
            {
                using (OleDbConnection connection = new OleDbConnection(connectionBuilder.ConnectionString))
                using (OleDbCommand command = new OleDbCommand())
                {
                    connection.Open();
                    command.Connection = connection;

                    for (int i = 0; i < dtDataTable.Columns.Count; i++)
                    {
                        // Example: table ComponentDetails with columns State and Tag builds Create
                        // Table ComponentDetails ([State] MEMO,[Tag] MEMO).
                        createCommandText = createCommandText + "[" + dtDataTable.Columns[i] + "] MEMO";
                        if (i < dtDataTable.Columns.Count - 1)
                        {
                            createCommandText += ",";
                        }
                        // The closing parenthesis is appended only after the last column.
                        if (i == dtDataTable.Columns.Count - 1)
                        {
                            createCommandText += ")";
                        }
                    }
                    command.CommandText = createCommandText;
                    command.ExecuteNonQuery();

                    command.CommandText = insertCommandText;
                    foreach (DataRow row in dtDataTable.Rows)
                    {
                        // The one command object is reused for all rows, so its parameters are
                        // cleared and re-added in column order for each row.
                        command.Parameters.Clear();
                        for (int i = 0; i < row.ItemArray.Length; i++)
                        {
                            object value = row.ItemArray[i];
                            // Every value is sent as long Unicode text, with DBNull written as an
                            // empty string.
                            command.Parameters.Add("?", OleDbType.LongVarWChar).Value = Convert.IsDBNull(value) ? string.Empty : value.ToString();
                        }
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the method returns normally, so the caller
                // cannot tell that the export failed.
                MessageBox.Show(ex.Message, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileCannotCreate, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Exports a grid to CSV or XLS exactly as shown: a state column first, then the visible
        /// columns in on-screen order. The table name follows the grid and becomes the default file
        /// name, and the extension of the chosen file picks the format.
        /// </summary>
        public void ExportLocationViewData(object sender, ExecutedRoutedEventArgs e)
        {
            DataGrid dataGrid = e.Parameter as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            DataTable table = new DataTable();
            // The grid's Name is compared case-insensitively to pick a table name; any other grid
            // gets a generic one.
            if (string.Compare(dataGrid.Name, "_wireDataGrid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                table.TableName = "ConnectionDetails";
            }
            else if (string.Compare(dataGrid.Name, "_detailDataGrid", StringComparison.OrdinalIgnoreCase) == 0)
            {
                table.TableName = "ComponentDetails";
            }
            else
            {
                table.TableName = "LocationView_Export";
            }

            // The first column is the state column, which GetGridRowValues fills from
            // StateDescription rather than by name.
            table.Columns.Add(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.compStateCol);

            // visible columns in display order
            SortedDictionary<int, DataColumn> visibleColumns = new SortedDictionary<int, DataColumn>();
            // The SortedDictionary keyed by DisplayIndex orders columns as the user sees them, not
            // in declaration order. Hidden columns and columns without a header are left out.
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                if (column.Header != null && column.Visibility == Visibility.Visible && column.DisplayIndex >= 0)
                {
                    // The trimmed header text is the column name, and GetGridRowValues looks each
                    // cell value up by that name.
                    visibleColumns.Add(column.DisplayIndex, new DataColumn(column.Header.ToString().Trim()));
                }
            }
            // Example: visible columns at display indices 2, 0 and 5 are added in the order 0, 2,
            // 5, after the state column.
            table.Columns.AddRange(visibleColumns.Values.ToArray());

            // Rows are filled only when the grid shows ComponentDetail or WireConnection items; an
            // empty grid exports headers only.
            if (dataGrid.Items.Count > 0)
            {
                if (dataGrid.Items[0] is ComponentDetail)
                {
                    ObservableCollection<ComponentDetail> details = dataGrid.ItemsSource as ObservableCollection<ComponentDetail>;
                    GetGridRowValues<ComponentDetail>(details, ref table);
                }
                if (dataGrid.Items[0] is WireConnection)
                {
                    ObservableCollection<WireConnection> wires = dataGrid.ItemsSource as ObservableCollection<WireConnection>;
                    GetGridRowValues<WireConnection>(wires, ref table);
                }
            }

            // The dialog's filter comes from resources. Cancelling exports nothing, but the table
            // has already been built.
            Microsoft.Win32.SaveFileDialog saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.Filter = Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.XlsCsvFilterString;
            saveFileDlg.FileName = table.TableName;
            if (saveFileDlg.ShowDialog().GetValueOrDefault())
            {
                try
                {
                    // The extension chooses the writer case-insensitively. An analytics event
                    // records the format only after that writer returns.
                    string extension = System.IO.Path.GetExtension(saveFileDlg.FileName);
                    if (string.Compare(extension, ".xls", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        SaveToXLS(table, saveFileDlg.FileName);
                        EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVCompDetailsExportFinished", "LVCompDetailsExportExt", "XLS"));
                    }
                    else if (string.Compare(extension, ".csv", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        SaveToCSV(table, saveFileDlg.FileName);
                        EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVCompDetailsExportFinished", "LVCompDetailsExportExt", "CSV"));
                    }
                    else
                    {
                        // Unsupported extensions are turned into an IOException so the catch below
                        // reports them the same way as file errors.
                        throw new System.IO.IOException(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileFormatNotSupported);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    MessageBox.Show(ex.Message, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileCannotCreate, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Adds one all-string row per item in collection order. Column 0 takes StateDescription;
        /// every other column is looked up by column name, and an unknown name or a null value
        /// gives an empty string.
        /// </summary>
        private void GetGridRowValues<T>(ObservableCollection<T> coll, ref DataTable dt)
            where T : ComparableObject<T>
        {
            foreach (T item in coll)
            {
                string[] rowValues = new string[dt.Columns.Count];
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (i == 0)
                    {
                        // first column is the state column
                        rowValues[i] = item.StateDescription;
                    }
                    else
                    {
                        // GetPropertyValue is looked up by header text, so headers must match the
                        // property names that ComparableObject understands.
                        ComparableObjectPropertyValue propValue = item.GetPropertyValue(dt.Columns[i].ColumnName);
                        rowValues[i] = (propValue == null || propValue.Value == null) ? string.Empty : propValue.Value.ToString();
                    }
                }
                dt.Rows.Add(rowValues);
            }
        }

        #endregion

        #region Filter Event Handler
        /// <summary>
        /// Builds the checkbox list for FilterSettingWindow: either the four component-state flags
        /// or one entry per saved installation/location. It returns null when there are no active
        /// project settings.
        /// </summary>
        private ObservableCollection<SettingData> PrepareFiltersData(bool isCompSetting)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null || viewModel.BrowserSettings.ActiveProjectSettings == null)
            {
                return null;
            }

            ObservableCollection<SettingData> settings = new ObservableCollectionEx<SettingData>();

            if (isCompSetting)
            {
                // Each state entry is checked when its bit is set. Example: ComponentStates =
                // LocalOnly | Linked gives true, false, true, false.
                CompState componentStates = viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates;
                // Order is important!
                settings.Add(new CompFilterSettingData(CompState.LocalOnly, (componentStates & CompState.LocalOnly) == CompState.LocalOnly));
                settings.Add(new CompFilterSettingData(CompState.PeerOnly, (componentStates & CompState.PeerOnly) == CompState.PeerOnly));
                settings.Add(new CompFilterSettingData(CompState.Linked, (componentStates & CompState.Linked) == CompState.Linked));
                settings.Add(new CompFilterSettingData(CompState.LinkedModified, (componentStates & CompState.LinkedModified) == CompState.LinkedModified));
            }
            else
            {
                // Entries keep the list order of InstallationLocations because _filterWnd_Closed
                // writes the results back by index into that same list.
                List<PersInstLoc> installationLocations = viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations;
                if (installationLocations != null)
                {
                    foreach (PersInstLoc persLoc in installationLocations)
                    {
                        // Both branches pass the stored IsChecked value through unchanged.
                        if (persLoc.IsChecked)
                        {
                            settings.Add(new InsLocSettingData(persLoc.Installation, persLoc.Location, true));
                        }
                        else
                        {
                            settings.Add(new InsLocSettingData(persLoc.Installation, persLoc.Location, false));
                        }
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Opens the filter window modelessly below the clicked button. Results are applied later
        /// in _filterWnd_Closed.
        /// </summary>
        private void SetFilters(object sender, RoutedEventArgs e)
        {
            var origin = e.OriginalSource as Button;
            // The component filter is chosen only when the click came from _compFilterBtn; any
            // other source opens the installation/location filter.
            bool bIsCompSetting = (origin == _compFilterBtn);

            // Each call makes a new window and overwrites _filterWnd, and the Closed handler reads
            // whichever window the field holds.
            _filterWnd = new FilterSettingWindow(bIsCompSetting, PrepareFiltersData(bIsCompSetting));
            _filterWnd.Closed += new EventHandler(_filterWnd_Closed);

            if (origin != null)
            {
                var pos = Util.PointToDesktop(origin, new Point(0, origin.ActualHeight));
                if (pos.HasValue)
                {
                    _filterWnd.Top = pos.Value.Y;
                    _filterWnd.Left = pos.Value.X;
                }
            }

            var source = PresentationSource.FromVisual(sender as Visual) as HwndSource;
            if (source != null)
            {
                WindowInteropHelper helper = new WindowInteropHelper(_filterWnd);
                helper.Owner = source.Handle;
            }
            else
            {
                var owner = Util.FindVisualParent<Window>(sender as DependencyObject);
                if (owner != null)
                {
                    _filterWnd.Owner = owner;
                }
            }

            // Show, not ShowDialog, so the call returns at once and nothing here waits for the
            // result.
            _filterWnd.Show();
        }
        #endregion

        #region Tree View

        private void ExpandAllTreeItems(object sender, RoutedEventArgs e)
        {
            ExpandOrCollapseAllInternal(true);
            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVTreeContextMenuSelected", "LVContextMenuItem", "ExpandAll"));
        }

        private void CollapseAllTreeItems(object sender, RoutedEventArgs e)
        {
            ExpandOrCollapseAllInternal(false);
            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVTreeContextMenuSelected", "LVContextMenuItem", "CollapseAll"));
        }

        /// <summary>
        /// Recurses from each top-level child of RootItem; RootItem itself is not expanded or
        /// collapsed.
        /// </summary>
        private void ExpandOrCollapseAllInternal(bool isExpanding)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            foreach (BrowserTreeItemData item in viewModel.RootItem.Children)
            {
                item.ExpandOrCollapseRecursively(isExpanding);
            }
        }
        #endregion

        #region Details DataGrid
        /// <summary>
        /// Edits a deep copy of the column settings in a modal dialog, so Cancel leaves the live
        /// settings untouched. On OK only Visibility is copied back, index by index; display order
        /// is not taken from the copy.
        /// </summary>
        private void ShowMoreColumns(object sender, ExecutedRoutedEventArgs e, ObservableCollection<DataGridColumnSetting> colsettings, bool bDetails = false)
        {
            if (colsettings == null)
            {
                return;
            }

            // The method stops if the deep copy does not come back as an ObservableCollection.
            ObservableCollection<DataGridColumnSetting> copy = Util.DeepCopy<DataGridColumnSetting>(colsettings) as ObservableCollection<DataGridColumnSetting>;
            if (copy == null)
            {
                return;
            }
            DataGridColumnSettingsDlg settingsDlg = new DataGridColumnSettingsDlg();

            // A Visual passed as command parameter is preferred as the anchor over the original
            // source, and the dialog opens at its top-left corner.
            var origin = e.Parameter as Visual ?? e.OriginalSource as Visual;
            if (origin != null)
            {
                var pos = Util.PointToDesktop(origin, new Point(0, 0));
                if (pos.HasValue)
                {
                    settingsDlg.Top = pos.Value.Y;
                    settingsDlg.Left = pos.Value.X;
                }
            }

            var source = PresentationSource.FromVisual(sender as Visual) as HwndSource;
            if (source != null)
            {
                WindowInteropHelper helper = new WindowInteropHelper(settingsDlg);
                helper.Owner = source.Handle;
            }
            else
            {
                var owner = Util.FindVisualParent<Window>(sender as DependencyObject);
                if (owner != null)
                {
                    settingsDlg.Owner = owner;
                }
            }

            settingsDlg.DataContext = new SettingsDlgViewModel(copy);

            var dialogResult = settingsDlg.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true counts as OK.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Positions match because the copy was made from colsettings in the same order.
                for (int i = 0; i < copy.Count; i++)
                {
                    colsettings[i].Visibility = copy[i].Visibility;
                }

                if (bDetails)
                {
                    SendDAPforDataGridColumns(true);
                }
            }
        }

        private void ShowMoreDetailColumns(object sender, ExecutedRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            ShowMoreColumns(sender, e, viewModel.BrowserSettings.CrossProjectSettings.DetailColumnSettings, true);
        }

        private void ShowMoreWireColumns(object sender, ExecutedRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            ShowMoreColumns(sender, e, viewModel.BrowserSettings.CrossProjectSettings.WireColumnSettings);
        }

        private void RestoreDetailColumnsToDefaults(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.BrowserSettings.RestoreDetailColumnsToDefaults();
        }

        private void RestoreWireColumnsToDefaults(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            viewModel.BrowserSettings.RestoreWireColumnsToDefaults();
        }

        /// <summary>
        /// Sends one analytics event listing every detail column with either its visibility or its
        /// display index. It does nothing when analytics are unavailable or there is no view model.
        /// </summary>
        private void SendDAPforDataGridColumns(bool bVisibilityChange_Or_ReOrder)
        {
            if (!EventDataAnalytics.IsAvailable())
                return;

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            DataAnalyticsArgs arg = null;
            if (bVisibilityChange_Or_ReOrder)
                arg = new DataAnalyticsArgs("LVDetailGridColumnVisibilityChanged");
            else
                arg = new DataAnalyticsArgs("LVDetailGridColumnReordered");

            foreach (var column in viewModel.BrowserSettings.CrossProjectSettings.DetailColumnSettings)
            {
                // The attribute name is the resource key that
                // ResourceManagerHelper.GetResourceName finds for the column name in the current
                // culture; columns without a key are skipped.
                string strResName = ResourceManagerHelper.GetResourceName(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ResourceManager, column.Name, System.Threading.Thread.CurrentThread.CurrentCulture, false);
                if (!string.IsNullOrEmpty(strResName))
                {
                    // "Column" is removed and the name upper-cased only when it appears after the
                    // first character. Example: a key TagColumn becomes TAG, while a key beginning
                    // with Column is sent unchanged.
                    int index = strResName.IndexOf("Column", StringComparison.InvariantCultureIgnoreCase);
                    if (index > 0)
                    {
                        strResName = strResName.Remove(index, "Column".Length).ToUpperInvariant();
                    }

                    // True selects the visibility report and false the reorder report, matching
                    // the two event names chosen above.
                    if (bVisibilityChange_Or_ReOrder)
                        arg.AppendAttibuteValuePair(strResName, column.Visibility == Visibility.Visible);
                    else
                        arg.AppendAttibuteValuePair(strResName, column.DisplayIndex);
                }
            }
            EventDataAnalytics.Send(this, arg);
        }
        #endregion

        #region diff comp props

        private void _detailDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            ProcessAffectedComparableObjects<ComponentDetail>(_detailDataGrid.SelectedCells, e);
        }

        private void _wireDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            ProcessAffectedComparableObjects<WireConnection>(_wireDataGrid.SelectedCells, e);
        }

        /// <summary>
        /// Keeps the ObjectComparedToSelected mark on counterpart rows in step with the cell
        /// selection. Every row with a counterpart that still has a selected cell marks its
        /// counterpart. A row that lost cells and has no selected cell left unmarks its
        /// counterpart.
        /// </summary>
        private void ProcessAffectedComparableObjects<T>(IList<DataGridCellInfo> allSelectedCellInfos,
                                                         SelectedCellsChangedEventArgs e)
                                                         where T : ComparableObject<T>
        {
            HashSet<T> compDetailsSelected = null;
            HashSet<T> compDetailsRemoved = null;

            if (allSelectedCellInfos != null && allSelectedCellInfos.Count > 0)
            {
                compDetailsSelected = new HashSet<T>();

                // The HashSet collapses several selected cells of one row into a single entry.
                foreach (DataGridCellInfo eachCellInfo in allSelectedCellInfos)
                {
                    T compDetail = eachCellInfo.Item as T;
                    if (compDetail != null && compDetail.ObjectComparedTo != null)
                    {
                        compDetailsSelected.Add(compDetail);
                    }
                }
            }

            if (e.RemovedCells != null && e.RemovedCells.Count > 0)
            {
                compDetailsRemoved = new HashSet<T>();

                foreach (DataGridCellInfo removedCellInfo in e.RemovedCells)
                {
                    T compDetail = removedCellInfo.Item as T;
                    if (compDetail != null && compDetail.ObjectComparedTo != null)
                    {
                        // Example: with two cells of row A selected, deselecting one lists A among
                        // the removed cells, but A is still in the selected set, so its
                        // counterpart stays marked.
                        if (compDetailsSelected == null || !compDetailsSelected.Contains(compDetail))
                        {
                            compDetailsRemoved.Add(compDetail);
                        }
                    }
                }
            }

            // Marking runs before unmarking, and the two sets are disjoint, so no row is both set
            // and cleared in one call.
            if (compDetailsSelected != null && compDetailsSelected.Count > 0)
            {
                foreach (T compDetail in compDetailsSelected)
                {
                    compDetail.ObjectComparedTo.ObjectComparedToSelected = true;
                }
            }

            if (compDetailsRemoved != null && compDetailsRemoved.Count > 0)
            {
                foreach (T compDetail in compDetailsRemoved)
                {
                    compDetail.ObjectComparedTo.ObjectComparedToSelected = false;
                }
            }
        }

        #endregion

        #region compare comp detail/wire connection with remote

        /// <summary>
        /// Copied rows are formatted as Unicode text.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            e.FormatClipboardCellValues(DataFormats.UnicodeText);
        }

        private void DataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            SendDAPforDataGridColumns(false);
        }

        /// <summary>
        /// Decides whether one selected cell can take part in accepting peer data and, if so, fills
        /// id with the row's ElementId completed by the counterpart's other half. Rows without a
        /// counterpart or without exchangeable differences are refused.
        /// </summary>
        private bool CanExchangeProp<T>(BrowserViewModel viewModel, DataGridCellInfo cellInfo,
                                   ref Core.CompositeElementId id)
                                   where T : ComparableObject<T>
        {
            T comp = cellInfo.Item as T;
            if (comp == null || comp.ObjectComparedTo == null || !comp.HasDiffPropsToExchange)
            {
                return false;
            }

            // When the whole row is selected, every exchangeable difference counts, so the
            // per-column test is skipped.
            if (!comp.IsSelected)
            {
                string strColName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<T>(cellInfo.Column.DisplayIndex);
                if (!comp.CanExchangeProp(strColName))
                {
                    return false;
                }

                ComparableObjectPropertyValue compProp = comp.GetPropertyValue(strColName);
                if (compProp == null || !compProp.IsDifferent)
                {
                    return false;
                }
            }

            // Example: a local row gets its PeerId from the counterpart, and a peer row gets its
            // LocalId from it, so the caller gets both ids.
            id = comp.ElementId;
            if (id.IsLocal)
            {
                id.PeerId = comp.ObjectComparedTo.ElementId.PeerId;
            }
            else if (id.IsPeer)
            {
                id.LocalId = comp.ObjectComparedTo.ElementId.LocalId;
            }

            return true;
        }

        /// <summary>
        /// Leaves CanExecute unset, and therefore false, unless a selected cell qualifies. When
        /// viewModel.IsAceRunning is false, the first qualifying cell enables the command. When it
        /// is true, all qualifying cells must belong to one id pair.
        /// </summary>
        private void CanAcceptPeerData<T>(DataGrid dataGrid, CanExecuteRoutedEventArgs e)
            where T : ComparableObject<T>
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (dataGrid.SelectedCells == null || 0 >= dataGrid.SelectedCells.Count)
            {
                return;
            }

            HashSet<Core.CompositeElementId> allAffectedIds = new HashSet<Core.CompositeElementId>();

            // find out diff property info of multiple selected detail cells
            // for both selected detail cells and selected items
            foreach (DataGridCellInfo selectedCell in dataGrid.SelectedCells)
            {
                Core.CompositeElementId id = new Core.CompositeElementId();
                if (!CanExchangeProp<T>(viewModel, selectedCell, ref id))
                {
                    continue;
                }

                // Collection stops once a second distinct id appears, since that alone decides the
                // outcome.
                if (viewModel.IsAceRunning)
                {
                    if (!allAffectedIds.Contains(id))
                    {
                        allAffectedIds.Add(id);
                    }

                    if (2 > allAffectedIds.Count)
                    {
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    e.CanExecute = true;
                    break;
                }
            }

            // Example: cells from pairs P1 and P2 make the count 2 and the command stays disabled;
            // cells only from P1 give 1 and enable it.
            if (viewModel.IsAceRunning && 1 == allAffectedIds.Count)
            {
                e.CanExecute = true;
            }
        }

        private void CanAcceptPeerCompDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            CanAcceptPeerData<ComponentDetail>(_detailDataGrid, e);
        }

        /// <summary>
        /// The event is raised even when GetCompDetailDiffInfos returns null because nothing
        /// qualified.
        /// </summary>
        private void AcceptPeerCompDetails(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnAcceptCompDiffs != null)
            {
                DiffElementsEventArgs<CompPropToExchange> eventArgs =
                    new DiffElementsEventArgs<CompPropToExchange>();

                eventArgs.ElementDiffInfos = GetCompDetailDiffInfos();

                OnAcceptCompDiffs(this, eventArgs);
            }
        }

        /// <summary>
        /// Merges the exchangeable property flags of all selected detail cells into one entry per
        /// local/peer id pair. A selected row contributes all of its flags, and a single cell
        /// contributes its column's flag. Only linked ids are recorded, and an empty result is
        /// returned as null.
        /// </summary>
        private Dictionary<IdPair, CompPropToExchange> GetCompDetailDiffInfos()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return null;
            }

            var selectedCellInfos = _detailDataGrid.SelectedCells;
            if (selectedCellInfos == null || 0 >= selectedCellInfos.Count)
            {
                return null;
            }

            Dictionary<IdPair, CompPropToExchange> compDetailDiffInfos =
                new Dictionary<IdPair, CompPropToExchange>();

            // find out diff property info of multiple selected detail cells
            // for both selected detail cells and selected items
            HashSet<ComponentDetail> exchangedCompDetails = new HashSet<ComponentDetail>();
            foreach (DataGridCellInfo selectedCell in selectedCellInfos)
            {
                ComponentDetail comp = selectedCell.Item as ComponentDetail;
                ComponentDetail linkedComp = comp.ObjectComparedTo;

                // Once a whole row has been taken, its other cells and its counterpart's cells are
                // skipped, so the row counts once.
                if (exchangedCompDetails.Contains(comp) || exchangedCompDetails.Contains(linkedComp))
                {
                    continue;
                }

                Core.CompositeElementId id = new Core.CompositeElementId();
                if (!CanExchangeProp<ComponentDetail>(viewModel, selectedCell, ref id))
                {
                    continue;
                }

                // find diff property info of current cell
                CompPropToExchange curCompToExchange = CompPropToExchange.None;
                // A null column name asks for every exchangeable property of the row.
                if (comp.IsSelected)
                {
                    curCompToExchange = comp.GetExchangablePropType(null);
                    exchangedCompDetails.Add(comp);
                    exchangedCompDetails.Add(linkedComp);
                }
                else
                {
                    // The cell's column is mapped through its DisplayIndex to the settings column
                    // name, as in CanExchangeProp.
                    string strColName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<ComponentDetail>(selectedCell.Column.DisplayIndex);
                    curCompToExchange = comp.GetExchangablePropType(strColName);
                }

                // get the peer of paired component detail
                if (id.IsLocal)
                {
                    id.PeerId = comp.ObjectComparedTo.ElementId.PeerId;
                }
                else if (id.IsPeer)
                {
                    id.LocalId = comp.ObjectComparedTo.ElementId.LocalId;
                }

                // update the current component diff info
                if (id.IsLinked)
                {
                    IdPair compDetailDiffId = new IdPair(id.LocalId, id.PeerId);
                    CompPropToExchange prevCompToExchange = CompPropToExchange.None;
                    compDetailDiffInfos.TryGetValue(compDetailDiffId, out prevCompToExchange);
                    // Flags accumulate per pair. Example: cells in columns with flags A and B of
                    // the same row leave A | B under one IdPair.
                    compDetailDiffInfos[compDetailDiffId] = curCompToExchange | prevCompToExchange;
                }
            }

            return (0 < compDetailDiffInfos.Count) ? compDetailDiffInfos : null;
        }

        private void CanAcceptPeerWireConnections(object sender, CanExecuteRoutedEventArgs e)
        {
            CanAcceptPeerData<WireConnection>(_wireDataGrid, e);
        }

        private void AcceptPeerWireConnections(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnAcceptWireDiffs != null)
            {
                DiffElementsEventArgs<WirePropToExchange> eventArgs =
                    new DiffElementsEventArgs<WirePropToExchange>();

                eventArgs.ElementDiffInfos = GetWireDiffInfos();

                OnAcceptWireDiffs(this, eventArgs);
            }
        }

        /// <summary>
        /// Wire counterpart of GetCompDetailDiffInfos with the same whole-row, per-cell and
        /// OR-merging rules, read from _wireDataGrid.
        /// </summary>
        private Dictionary<IdPair, WirePropToExchange> GetWireDiffInfos()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return null;
            }

            var selectedCellInfos = _wireDataGrid.SelectedCells;
            if (selectedCellInfos == null || 0 >= selectedCellInfos.Count)
            {
                return null;
            }

            Dictionary<IdPair, WirePropToExchange> compWireDiffInfos =
                new Dictionary<IdPair, WirePropToExchange>();

            // find out diff property info of multiple selected wire cells
            // for both selected wire cells and selected items
            HashSet<WireConnection> exchangedCompWires = new HashSet<WireConnection>();
            foreach (DataGridCellInfo selectedCell in selectedCellInfos)
            {
                WireConnection comp = selectedCell.Item as WireConnection;
                WireConnection linkedComp = comp.ObjectComparedTo;

                if (exchangedCompWires.Contains(comp) || exchangedCompWires.Contains(linkedComp))
                {
                    continue;
                }

                Core.CompositeElementId id = new Core.CompositeElementId();
                if (!CanExchangeProp<WireConnection>(viewModel, selectedCell, ref id))
                {
                    continue;
                }

                // find diff property info of current cell
                WirePropToExchange curCompToExchange = WirePropToExchange.None;
                if (comp.IsSelected)
                {
                    curCompToExchange = comp.GetExchangablePropType(null);
                    exchangedCompWires.Add(comp);
                    exchangedCompWires.Add(linkedComp);
                }
                else
                {
                    string strColName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<WireConnection>(selectedCell.Column.DisplayIndex);
                    curCompToExchange = comp.GetExchangablePropType(strColName);
                }

                // get the peer of paired component detail
                if (id.IsLocal)
                {
                    id.PeerId = comp.ObjectComparedTo.ElementId.PeerId;
                }
                else if (id.IsPeer)
                {
                    id.LocalId = comp.ObjectComparedTo.ElementId.LocalId;
                }

                // update the current component diff info
                if (id.IsLinked)
                {
                    IdPair compWireDiffId = new IdPair(id.LocalId, id.PeerId);
                    WirePropToExchange prevCompToExchange = WirePropToExchange.None;
                    compWireDiffInfos.TryGetValue(compWireDiffId, out prevCompToExchange);
                    compWireDiffInfos[compWireDiffId] = curCompToExchange | prevCompToExchange;
                }
            }

            return (0 < compWireDiffInfos.Count) ? compWireDiffInfos : null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Host entry point for a refresh; it runs all of InvokeRefresh's guards and does nothing
        /// without an OnLocalRefresh subscriber.
        /// </summary>
        public void StartRefreshAnimation()
        {
            InvokeRefresh(null, null);
        }

        /// <summary>
        /// Host entry point for a sync with a null sender, so it proceeds even while the status is
        /// already SyncingData.
        /// </summary>
        public void StartSyncAnimation()
        {
            SyncSnapshot(null, null);
        }

        /// <summary>
        /// Ends a refresh: stops the storyboard, clears IsRefreshing, and re-queries commands so
        /// sync and refresh become available again.
        /// </summary>
        public void StopRefreshAnimation()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // stop storyboard
            Storyboard storyBoard = this.FindResource("AnimateRefreshStoryBoard") as Storyboard;
            if (storyBoard != null)
            {
                storyBoard.Stop();
            }
            // Clearing IsRefreshing is what lets CanInvokeSync and InvokeRefresh proceed again.
            viewModel.IsRefreshing = false;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Ends a sync from the host side and restarts the timer that SyncSnapshot stopped.
        /// </summary>
        public void StopSyncAnimation()
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Only SyncingData or LoadingData return to Online; any other status is left as it is.
            if (viewModel.CurrentStatus == BrowserStatus.SyncingData || viewModel.CurrentStatus == BrowserStatus.LoadingData)
            {
                viewModel.CurrentStatus = BrowserStatus.Online;
            }

            CommandManager.InvalidateRequerySuggested();
            // StartSyncTimer uses the current settings, so the interval timer restarts only when
            // interval syncing is enabled.
            StartSyncTimer();
        }

        #endregion

        #region New implementation for installation location commands

        /// <summary>
        /// Enabled only for an installation group with at least one non-empty location, or a
        /// location group with children; every other parameter is disabled.
        /// </summary>
        private void CanCreateConnectionOnInstLct(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsInstallationGroupEmpty(e.Parameter) ? false : true;
        }

        /// <summary>
        /// Raises OnCreateConnectionOnInstLct inside the interactive-command window. An
        /// installation group sends its name with an empty location; a location group sends its
        /// parent installation name, or null if the parent is not an InstallationGroup. Other
        /// parameters raise nothing.
        /// </summary>
        private void CreateConnectionOnInstLct(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnCreateConnectionOnInstLct != null)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                viewModel.IsInteractiveCommandRunning = true;

                // The installation case is tested first and marked with IsInstallationSelected so
                // the handler can tell the two cases apart.
                InstallationGroup instGroup = e.Parameter as InstallationGroup;
                if (instGroup != null)
                {
                    InstallationLocationEventArgs instLctEventArgs =
                        new InstallationLocationEventArgs(instGroup.Name, string.Empty);
                    instLctEventArgs.IsInstallationSelected = true;
                    OnCreateConnectionOnInstLct(this, instLctEventArgs);
                }
                else
                {
                    LocationGroup loctGroup = e.Parameter as LocationGroup;
                    if (loctGroup != null)
                    {
                        string strInstName = null;
                        var parentInstGroup = loctGroup.Parent as InstallationGroup;
                        if (parentInstGroup != null)
                        {
                            strInstName = parentInstGroup.Name;
                        }

                        InstallationLocationEventArgs instLctEventArgs =
                            new InstallationLocationEventArgs(strInstName, loctGroup.Name);
                        instLctEventArgs.IsInstallationSelected = false;
                        OnCreateConnectionOnInstLct(this, instLctEventArgs);
                    }
                }

                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Disabled whenever Util.IsAceRunning. Otherwise it is enabled for any component item with
        /// a non-zero LocalId, except cables, and the result is mirrored into IsInventorComponent.
        /// </summary>
        private void IsInvComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            viewModel.IsInventorComponent = false;
            e.CanExecute = false;

            if (Util.IsAceRunning)
            {
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (UIntPtr.Zero != compItem.ElementId.LocalId)
                {
                    viewModel.IsInventorComponent = true;
                    e.CanExecute = true;
                }
            }

            if (IsInvCableComp(compItem))
            {
                viewModel.IsInventorComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Same guarded pattern as InsertComp, raising OnSetElectricalProperties.
        /// </summary>
        private void SetElectricalProperties(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnSetElectricalProperties != null)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel == null)
                {
                    return;
                }

                if (viewModel.IsInteractiveCommandRunning)
                {
                    return;
                }

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    return;
                }

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs compEventArgs = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                OnSetElectricalProperties(this, compEventArgs);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Groups are enabled when they contain components. A component item must be peer or
        /// linked, and at least one of its details must have an empty category or the category C0,
        /// compared case-insensitively.
        /// </summary>
        private void CanAceInsertConnector(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null)
            {
                if (!OnCheckCanvasAvailable())
                {
                    return;
                }
            }

            // See if param is an InstallationGroup; if so, InsetConnector is enabled when there are children under it 
            InstallationGroup paramInstGroup = e.Parameter as InstallationGroup;
            LocationGroup paramLocGroup = e.Parameter as LocationGroup;
            // Both group kinds go through IsInstallationGroupEmpty, which forwards location groups
            // to IsLocationGroupEmpty.
            if ((paramInstGroup != null) || (paramLocGroup != null))
            {
                e.CanExecute = IsInstallationGroupEmpty(e.Parameter) ? false : true;
            }
            else
            {
                ComponentItem paramCompItem = e.Parameter as ComponentItem;
                if (paramCompItem != null)
                {
                    if (paramCompItem.ElementId.IsPeer || paramCompItem.ElementId.IsLinked)
                    {
                        // component with peer id can insert connector, check category is c0
                        ObservableCollectionEx<ComponentDetail> details = paramCompItem.GetComponentDetails();
                        if (details != null && details.Count != 0)
                        {
                            // Otherwise, behavior is same as before
                            foreach (ComponentDetail compDetail in details)
                            {
                                // The loop does not stop early; any one matching detail is enough
                                // to enable the command.
                                if (string.IsNullOrEmpty(compDetail.Category.Value.ToString()) || (compDetail.Category.Value.ToString().Equals("C0", StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    e.CanExecute = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises OnInsertConnectors inside the interactive-command window. Groups send
        /// installation and location names; a component item sends the tag of its first detail. A
        /// parameter of any other kind clears the flag and raises nothing.
        /// </summary>
        private void AceInsertConnector(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnInsertConnectors == null)
            {
                return;
            }

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.IsInteractiveCommandRunning)
            {
                return;
            }

            viewModel.IsInteractiveCommandRunning = true;

            InsertConnectorEventArgs insertConnectorEventArgs;
            InstallationGroup instGroup = e.Parameter as InstallationGroup;
            LocationGroup locGroup = e.Parameter as LocationGroup;
            // Installation is checked before location; a location's installation is its parent's
            // name, or null when the parent is not an InstallationGroup.
            if (instGroup != null)
            {
                insertConnectorEventArgs = new InsertConnectorEventArgs(true);
                insertConnectorEventArgs.Installation = instGroup.Name;
            }
            else if (locGroup != null)
            {
                insertConnectorEventArgs = new InsertConnectorEventArgs(true);
                string strInstName = null;
                instGroup = locGroup.Parent as InstallationGroup;
                if(instGroup != null)
                {
                    strInstName = instGroup.Name;
                }
                insertConnectorEventArgs.Installation = strInstName;
                insertConnectorEventArgs.Location = locGroup.Name;
            }
            else
            {
                insertConnectorEventArgs = new InsertConnectorEventArgs(false);

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    viewModel.IsInteractiveCommandRunning = false;
                    return;
                }

                ObservableCollectionEx<ComponentDetail> compdetails = compItem.GetComponentDetails();
                if (compdetails.Count != 0)
                {
                    // With no details the tag is left unset on the event arguments.
                    insertConnectorEventArgs.Tag = compdetails[0].Tag.Value.ToString();
                }
            }

            OnInsertConnectors(this, insertConnectorEventArgs);
            viewModel.IsInteractiveCommandRunning = false;
        }
        #endregion

        /// <summary>
        /// An installation group counts as empty when none of its child location nodes has
        /// children. Example: locations with 0 and 3 children make it non-empty, and no locations
        /// at all make it empty. Any other object is judged by IsLocationGroupEmpty.
        /// </summary>
        private bool IsInstallationGroupEmpty(object obj)
        {
            InstallationGroup instGroup = obj as InstallationGroup;
            if (instGroup != null)
            {
                foreach (BrowserTreeItemData locGroup in instGroup.Children)
                {
                    if (locGroup.Children.Count > 0)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return IsLocationGroupEmpty(obj);
            }
            return true;
        }

        /// <summary>
        /// True for a location without children and also for null or any object that is not a
        /// LocationGroup.
        /// </summary>
        private bool IsLocationGroupEmpty(object obj)
        {
            LocationGroup locGroup = obj as LocationGroup;
            if (locGroup != null && locGroup.Children.Count > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies committed filter choices; a window closed without commit changes nothing. The
        /// first entry's type tells the two kinds apart. Component states are rebuilt as a bit mask
        /// and reload only on change. Installation checks are written back by index and always
        /// reload.
        /// </summary>
        private void _filterWnd_Closed(object sender, EventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (_filterWnd.IsCommitted && viewModel != null && viewModel.BrowserSettings.ActiveProjectSettings != null)
            {
                ObservableCollection<SettingData> newSettings = _filterWnd.Settings;

                if (newSettings.Count > 0)
                {
                    if (newSettings[0] is CompFilterSettingData)
                    {
                        // Starting from Undefined and OR-ing each checked state. Example:
                        // LocalOnly and Linked checked give LocalOnly | Linked.
                        CompState newComponentStates = CompState.Undefined;
                        foreach (SettingData eachSetting in newSettings)
                        {
                            CompFilterSettingData curSetting = eachSetting as CompFilterSettingData;
                            if (curSetting != null && curSetting.Value == true)
                            {
                                newComponentStates |= curSetting.State;
                            }
                        }

                        // Reloading is skipped when the mask is unchanged, so confirming the same
                        // choices costs nothing.
                        if (newComponentStates != viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates)
                        {
                            viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates = newComponentStates;

                            // Reload design data when Filter sub menu is changed
                            viewModel.LoadDesignData();
                        }
                    }
                    else if (newSettings[0] is InsLocSettingData)
                    {
                        // Index i of the settings matches index i of this list because
                        // PrepareFiltersData built the settings in the same order.
                        List<PersInstLoc> modifiedLocations = viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations;

                        for (int i = 0; i < newSettings.Count; ++i)
                        {
                            modifiedLocations[i].IsChecked = newSettings[i].Value;
                        }

                        // The same list, already modified in place, is assigned back through the
                        // property setter before reloading.
                        viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations = modifiedLocations;

                        // Reload design data when Filter Menu is changed
                        viewModel.LoadDesignData();
                        // Analytics report ALL when every entry is checked.
                        if (newSettings.Count(setting => setting.Value) == newSettings.Count)
                        {
                            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVInstLocFilterChanged", "LVInstLocFilterSelectedCount", "ALL"));
                        }
                        else
                        {
                            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVInstLocFilterChanged", "LVInstLocFilterSelectedCount", newSettings.Count.ToString()));
                        }
                    }
                }

                // Removing a newly created delegate still unsubscribes, because delegate removal
                // matches by target and method.
                _filterWnd.Closed -= new EventHandler(_filterWnd_Closed);
                _filterWnd = null;
            }
        }

        /// <summary>
        /// Write-only pass-through to the view model; it is ignored when there is no view model.
        /// </summary>
        public string LastLocalRefreshTime
        {
            set
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                if (viewModel != null)
                {
                    viewModel.LastLocalRefreshTime = value;
                }
            }
        }

        /// <summary>
        /// Reports every selection change, including null and non-component nodes, to the view
        /// model. OnComponentSelected is raised only for component items and only when
        /// SuppressCompSelectEvent is false.
        /// </summary>
        private void _mechatronicsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            var treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            BrowserTreeItemData item = treeView.SelectedItem as BrowserTreeItemData;
            viewModel.OnSelectedItemChanged(item);

            ComponentItem compItem = treeView.SelectedItem as ComponentItem;
            if (compItem == null)
            {
                return;
            }

            // SelectComponentById sets SuppressCompSelectEvent, so selections the host made itself
            // are not reported back.
            if (OnComponentSelected != null && !viewModel.SuppressCompSelectEvent)
            {
                ComponentEventArgs compEventArgs = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                OnComponentSelected(this, compEventArgs);
            }
        }

        /// <summary>
        /// Splitter visibility follows the detail tab, so a visibility change recalculates widths;
        /// FixupDetailTabWidth ignores changes before Loaded.
        /// </summary>
        private void _verSplitter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FixupDetailTabWidth();
        }

        /// <summary>
        /// On each Loaded, binds every grid column except the first two-way to its persisted
        /// setting, re-subscribes the view model events, and restores the saved column widths.
        /// Column i of a grid maps to setting i - 1 because grid column 0 is the state column,
        /// which has no setting.
        /// </summary>
        private void Browser_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserViewModel vm = this.DataContext as BrowserViewModel;
            if (vm != null)
            {
                ObservableCollection<DataGridColumnSetting> detailsColSettings = vm.BrowserSettings.CrossProjectSettings.DetailColumnSettings;

                // start from 1 to skip state column
                for (int i = 1; i < _detailDataGrid.Columns.Count; i++)
                {
                    // Example: grid column 3 binds to detailsColSettings[2]. The settings list
                    // needs at least one entry fewer than the grid has columns.
                    DataGridColumnSetting colSetting = detailsColSettings[i - 1];

                    Binding disIndexBinding = new Binding("DisplayIndex");
                    disIndexBinding.Source = colSetting;
                    // Two-way bindings let user reordering or hiding flow into the settings that
                    // Save persists, and let settings changes such as
                    // RestoreDetailColumnsToDefaults move the grid columns.
                    disIndexBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_detailDataGrid.Columns[i], DataGridColumn.DisplayIndexProperty, disIndexBinding);

                    Binding visBinding = new Binding("Visibility");
                    visBinding.Source = colSetting;
                    visBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_detailDataGrid.Columns[i], DataGridColumn.VisibilityProperty, visBinding);
                }

                ObservableCollection<DataGridColumnSetting> wiresColSettings = vm.BrowserSettings.CrossProjectSettings.WireColumnSettings;

                // Same index mapping for the wire grid and WireColumnSettings.
                for (int i = 1; i < _wireDataGrid.Columns.Count; i++)
                {
                    DataGridColumnSetting colSetting = wiresColSettings[i - 1];
                    Binding disIndexBinding = new Binding("DisplayIndex");
                    disIndexBinding.Source = colSetting;
                    disIndexBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_wireDataGrid.Columns[i], DataGridColumn.DisplayIndexProperty, disIndexBinding);

                    Binding visBinding = new Binding("Visibility");
                    visBinding.Source = colSetting;
                    visBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_wireDataGrid.Columns[i], DataGridColumn.VisibilityProperty, visBinding);
                }

                // The view model events are subscribed on every Loaded event; earlier subscriptions
                // are removed first so each handler runs once.
                vm.OnBeginRefresh -= new EventHandler<EventArgs>(viewModel_OnBeginRefresh);
                vm.OnEndRefresh -= new EventHandler<EventArgs>(viewModel_OnEndRefresh);
                vm.OnBeginSync -= new EventHandler<EventArgs>(viewModel_OnBeginSync);
                vm.OnEndSync -= new EventHandler<EventArgs>(viewModel_OnEndSync);
                vm.OnBeginRefresh += new EventHandler<EventArgs>(viewModel_OnBeginRefresh);
                vm.OnEndRefresh += new EventHandler<EventArgs>(viewModel_OnEndRefresh);
                vm.OnBeginSync += new EventHandler<EventArgs>(viewModel_OnBeginSync);
                vm.OnEndSync += new EventHandler<EventArgs>(viewModel_OnEndSync);
            }

            // Runs after the bindings so the restored widths come from settings that are already
            // loaded.
            FixupDetailTabWidth(true);
        }

        private void DetailsGridColumnClicked(object sender, RoutedEventArgs eventArgs)
        {
            // UA guideline: if the column can be resized with double-click, then the header
            // should handle both single and double clicks, in which case the display indices
            // of columns will be changed. Similarly if columns could be dragged, than the display
            // indices will also be changed.  Adding single/double-click and drag/drop adds the 
            // complication of the two being used together e.g. single click then drag. This is
            // because when column is dragged, the first mouse button event will cause column
            // header to be moved. To solve these issue, a custom solution can be used, but it
            // was not used in the current version for simplicity
            SendDAPforDataGridColumns(true);
        }

        #region Route tree double-click down

        /// <summary>
        /// Completes assign-in-tree mode when the left button is released over a component that is
        /// not linked, ignoring clicks on the expander toggle. If no valid pairing results, the
        /// mode stays active so another target can be picked.
        /// </summary>
        private void _mechatronicsTreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            var treeView = sender as TreeView;
            if (treeView == null)
                return;

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            // Only acts while assign mode is active and a tree node is selected.
            if (viewModel.IsAssigningToComponentTree && treeView.SelectedItem != null)
            {
                // Last Round of Assign to Component In Tree
                // Process Assign Command
                EventHandler<ComponentEventArgs> onAssignHandler = this.OnAssignComponentTree;
                ComponentItem target = treeView.SelectedItem as ComponentItem;
                ComponentEventArgs compEventArgs = null;
                if (null != target)
                {
                    // A release on the expander ToggleButton only expands or collapses and never
                    // counts as picking a target.
                    if (null == Util.FindVisualParent<ToggleButton>(e.OriginalSource as DependencyObject))
                    {
                        // Returning here keeps the mode active; the cursor logic in
                        // TreeViewItem_MouseMove shows No over such targets.
                        if (target.ElementId.IsLinked)
                        {
                            // Cannot assign to a linked component.
                            return;
                        }

                        // A source without a local id pairs with a target's local id. A target
                        // with a peer id pairs with a source that has a local id. If both tests
                        // pass, the second assignment replaces the first.
                        if (viewModel.ItemAssignFrom.ElementId.LocalId == UIntPtr.Zero)
                        {
                            // target is local-only
                            if (target.ElementId.LocalId != UIntPtr.Zero)
                            {
                                compEventArgs = new ComponentEventArgs(target.ElementId.LocalId,
                                    viewModel.ItemAssignFrom.ElementId.PeerId);
                            }
                        }
                        // If adding and replacing a link, the seconds part is greyed out
                        if (target.ElementId.PeerId != System.UIntPtr.Zero)
                        {
                            // target is peer-only
                            if (viewModel.ItemAssignFrom.ElementId.LocalId != UIntPtr.Zero                            )
                            {
                                compEventArgs = new ComponentEventArgs(viewModel.ItemAssignFrom.ElementId.LocalId,
                                    target.ElementId.PeerId);
                            }                           
                        }

                        // The assign event is queued at ContextIdle so mouse handling and layout
                        // finish first. The handler was captured beforehand, and timer resume and
                        // mode exit happen right away, before the event runs.
                        if (compEventArgs != null)
                        {
                            // Do in background
                            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                            {
                                if (onAssignHandler != null)
                                {
                                    onAssignHandler(this, compEventArgs);
                                }
                            }));
                            // Restart sync timer and SetSnapshot() when handling double-click
                            ResumeSyncTimer();
                            // ItemAssignFrom is left as is here; only the right-click cancel
                            // clears it.
                            viewModel.IsAssigningToComponentTree = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the component under the mouse: a Run inside the item text is tried first, then any
        /// FrameworkElement, using their DataContext. Anything else gives null.
        /// </summary>
        ComponentItem ComponentItemFromTreeMouseEventArgs(MouseEventArgs e)
        {
            ComponentItem compItem = (e.OriginalSource as Run)?.DataContext as ComponentItem;
            if (compItem == null)
            {
                compItem = (e.OriginalSource as FrameworkElement)?.DataContext as ComponentItem;
            }
            return compItem;
        }

        /// <summary>
        /// Handles mouse-down for both buttons. A right click on a component cancels assign mode.
        /// Clicking an already selected item, other than its expander, raises OnComponentSelected
        /// again because SelectedItemChanged does not fire for an unchanged selection. The tree is
        /// also focused when needed.
        /// </summary>
        private void _mechatronicsTreeView_PreviewMouseLeftRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            TreeView treeView = sender as TreeView;
            if (treeView == null)
                return;

            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            // A right click on a component leaves assign mode and resumes the sync timer.
            if (viewModel.IsAssigningToComponentTree && e.ChangedButton == MouseButton.Right)
            {
                // cancel assign comp tree
                ComponentItem newTarget = ComponentItemFromTreeMouseEventArgs(e);
                // Right clicks on empty space or non-component nodes leave assign mode running.
                if (newTarget != null)
                {
                    ResumeSyncTimer();
                    viewModel.IsAssigningToComponentTree = false;
                    viewModel.ItemAssignFrom = null;
                }
            }

            ComponentItem selectedCompItem = null;
            // The clicked TreeViewItem is found from the original source; the re-select case needs
            // it to be selected and bound to the tree's current SelectedItem.
            TreeViewItem selectedTvItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if ((selectedTvItem != null) && selectedTvItem.IsSelected)
            {
                // if clicking on selected tree-view item (except the toggle button) while the component
                // is already selected in the tree, the additional OnComponentSelected event will force
                // logic in uses like refreshing the selection. This itself should be a harmless operation,
                // but it trigger the UIA for element with automation id VV00007_UID, which verifies that
                // while a component is still selected, the +- sign toggle button will not disappear. The
                // problem is that [mouse] event arrives after UIA has received [mouse] event and has
                // captured the informaton on VV00007_UID. The UIA thinks the VV00007_UID has changed
                // the parameter (although there is not parameter changed effectively), and supposed to
                // refresh the VV00007_UID by set parameter. All settings are done in main UI thread.
                if (Util.FindVisualParent<ToggleButton>(e.OriginalSource as DependencyObject) == null) // exclude toggle button processing
                {
                    // only when the selected item corresponds to the clicked tree-view item
                    if (treeView.SelectedItem == selectedTvItem.DataContext)
                    {
                        selectedCompItem = selectedTvItem.DataContext as ComponentItem;
                    }
                }
                
            }

            // else unless the event is coming from the caption area (a hack to the layout of the tree item)
            // set the focus onto the tree such that the tree is focused whileRMB call out the component menu
            if (!treeView.IsKeyboardFocusWithin)
            {
                // An unfocused tree is focused for right clicks or clicks off any item; left
                // clicks on an item get their focus from the item itself.
                if ((selectedTvItem == null) || (e.LeftButton != MouseButtonState.Pressed))
                {
                    treeView.Focus();
                }
            }

            // This repeat notification does not check SuppressCompSelectEvent.
            if (selectedCompItem != null)
            {
                EventHandler<ComponentEventArgs> OnSelectItemHandleer = this.OnComponentSelected;
                if (OnSelectItemHandleer != null)
                {
                    ComponentEventArgs compEventArgs = new ComponentEventArgs(selectedCompItem.ElementId.LocalId, selectedCompItem.ElementId.PeerId);
                    OnSelectItemHandleer(this, compEventArgs);
                }
            }
        }

        #endregion

        #region Route tree double-click down to next level

        /// <summary>
        /// Selects the item under a right click before any context menu opens, then marks the event
        /// handled so nothing further processes the press.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Reacts only when a node has just been expanded and none of its children have children of
        /// their own. In that lowest-level case the event is marked handled and one analytics event
        /// is sent; otherwise it is left to other handlers.
        /// </summary>
        private void TreeViewItem_Expander_Clicked(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem == null || !treeViewItem.IsExpanded)
            {
                return;
            }

            BrowserTreeItemData ParentNode = treeViewItem.DataContext as BrowserTreeItemData;
            if (ParentNode == null)
            {
                return;
            }
            // if one of the children has children
            BrowserTreeItemData childWithChildren = ParentNode.Children.FirstOrDefault(x => x.Children.Count > 0);

            // A node with any grandchild is not a lowest-level parent, so the event passes on
            // unhandled.
            if (childWithChildren != null)
            {
                return;
            }
            // Avoid letting visual parent see event
            e.Handled = true;

            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVLowestLevelParentExpanded"));
        }

        #endregion

        #region Assign Component In Tree

        /// <summary>
        /// Reset the cursor to arrow, if leave 
        /// the tree view when assigning
        /// </summary>
        private void TreeViewItem_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Update the cursor while assigning 
        /// according to the component data context
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside assign mode the cursor is left alone.
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (!viewModel.IsAssigningToComponentTree)
                return;

            ComponentItem target = ComponentItemFromTreeMouseEventArgs(e);
            if (target == null)
            {
                // Mouse not over a component
                this.Cursor = Cursors.Arrow;
            }
            else
            {
                // No is the default over a component; fully linked targets, with both ids
                // non-zero, keep it.
                this.Cursor = Cursors.No;
                // The target has been linked
                if (target.ElementId.LocalId != UIntPtr.Zero && target.ElementId.PeerId != UIntPtr.Zero)
                    return;
                // One of the target is local only, the other and srouce is linked-only
                if ((viewModel.ItemAssignFrom.ElementId.LocalId == UIntPtr.Zero)
                    && (target.ElementId.LocalId != UIntPtr.Zero)
                    || (target.ElementId.PeerId != UIntPtr.Zero
                    && (viewModel.ItemAssignFrom.ElementId.LocalId != UIntPtr.Zero)))
                {
                    // Hand appears in the same two cases in which the mouse-up handler builds an
                    // assignment: a source without a local id over a target with one, or a target
                    // with a peer id for a source with a local id.
                    this.Cursor = Cursors.Hand;
                }
            }
        }

        /// <summary>
        /// Typing Escape key, the cursor will be 
        /// reset when leave assign in component tree mode
        /// </summary>
        private void _mechatronicsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape leaves assign mode, resets the cursor and resumes the paused timer;
            // ItemAssignFrom is not cleared here.
            if (e.Key == Key.Escape)
            {
                BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
                viewModel.IsAssigningToComponentTree = false;
                this.Cursor = Cursors.Arrow;
                ResumeSyncTimer();
            }
        }
        
        private void _mechatronicsTreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            // Focusing the tree on entry lets Escape reach _mechatronicsTreeView_KeyDown while
            // assigning.
            if (viewModel.IsAssigningToComponentTree)
            {
                (sender as TreeView)?.Focus();
            }
        }

        #endregion
        #region UA2 requirements for data collection


        /// <summary>
        /// A DataGrid source clears its own selection. A TabItem names its grid through the string
        /// CommandParameter of its first input binding.
        /// </summary>
        private void DataGrid_UnselectAllCell(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is DataGrid)
            {
                (e.OriginalSource as DataGrid).UnselectAllCells();
            }
            else if (e.OriginalSource is TabItem)
            {
                TabItem tabitem = e.OriginalSource as TabItem;
                // The tab must carry at least one input binding; otherwise nothing is unselected.
                if (tabitem.InputBindings.Count > 0 && tabitem.InputBindings[0].CommandParameter.ToString() == "unselect_wireDataGrid")
                {
                    _wireDataGrid.UnselectAllCells();
                }
                else if (tabitem.InputBindings.Count > 0 && tabitem.InputBindings[0].CommandParameter.ToString() == "unselect_detailDataGrid")
                {
                    _detailDataGrid.UnselectAllCells();
                }
            }
        }


        private void DetailToggle_Clicked(object sender, RoutedEventArgs e)
        {
            var toggle = sender as ToggleButton;
            if (toggle == null)
            {
                return;
            }

            bool? isDetailTabOn = toggle.IsChecked;
            // An indeterminate toggle state sends nothing; checked or unchecked is reported as
            // whether the detail grid is shown.
            if (!isDetailTabOn.HasValue) return;
            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVDetailsGridToggleBtnClicked", "LVDetailsGridShown", isDetailTabOn.Value));
        }
        #endregion
    }
}
