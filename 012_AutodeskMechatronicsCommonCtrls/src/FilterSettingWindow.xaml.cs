/*
 * Backs a check-list window that filters either by component state or by installation/location
 * pair. Each row is a SettingData with a bindable Value, and FilterSettingViewModel adds a
 * three-state select-all flag. The window keeps the two in step: changing select-all writes every
 * row, and changing a row recomputes select-all as true, false or null. A guard flag suppresses
 * the echo that each of these writes would otherwise cause. When focus leaves the window, a 20 ms
 * timer closes it; Commit marks the result as accepted for the caller, and closing detaches all
 * handlers.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows.Threading;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Common row model. Value is the check state, raised through SetProperty, while Name and
    /// ImageSource come from subclasses; the base class returns no image.
    /// </summary>
    abstract class SettingData : BindableBase
    {
        private bool _value;
        public SettingData(bool value)
        {
            _value = value;
        }

        public virtual ImageSource ImageSource
        {
            get { return null; }
        }

        public bool Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value, "Value"); }
        }

        public abstract string Name { get; }
    };

    /// <summary>
    /// Row for one CompState. Name and ImageSource map each of the four known states to a marker or
    /// resource, and any other value yields null for both.
    /// </summary>
    class CompFilterSettingData : SettingData
    {
        private CompState _state;
        public CompFilterSettingData(CompState state, bool value = false)
            : base(value)
        {
            _state = state;
        }

        public override string Name
        {
            get
            {
                // Use white space markers to indicate the component local or peer only
                switch (_state)
                {
                    case CompState.LocalOnly:
                        return Util.LocalCompsMarker;

                    case CompState.PeerOnly:
                        return Util.UnlinkedCompsMarker;

                    case CompState.Linked:
                        return Resources.StringResource.LinkedComps;

                    case CompState.LinkedModified:
                        return Resources.StringResource.LinkedWithDiffComps;

                    default:
                        break;
                }

                return null;
            }
        }

        public override ImageSource ImageSource
        {
            get
            {
                switch (_state)
                {
                    case CompState.LocalOnly:
                        return Util.LocalCompImageSource;

                    case CompState.PeerOnly:
                        return Util.PeerCompImageSource;

                    case CompState.Linked:
                        return Util.LinkedCompImageSource;

                    case CompState.LinkedModified:
                        return Util.ModifiedCompImageSource;

                    default:
                        break;
                }

                return null;
            }
        }

        public CompState State
        {
            get { return _state; }
        }
    };

    /// <summary>
    /// Row for an installation/location pair. A null or empty code is replaced by
    /// Util.UndefinedMarker, then both codes go through AcTextBlock.ConvertToWellFormedAcText, so
    /// InstallationCode and LocationCode return the converted text rather than the raw arguments.
    /// </summary>
    class InsLocSettingData : SettingData
    {
        private string _insCode;
        private string _locCode;

        public InsLocSettingData(string insCode, string locCode, bool value = false)
            : base(value)
        {
            if (String.IsNullOrEmpty(insCode))
            {
                _insCode = Util.UndefinedMarker;
            }
            else
            {
                _insCode = insCode;
            }

            if (String.IsNullOrEmpty(locCode))
            {
                _locCode = Util.UndefinedMarker;
            }
            else
            {
                _locCode = locCode;
            }

            _insCode = AcTextBlock.ConvertToWellFormedAcText(_insCode);
            _locCode = AcTextBlock.ConvertToWellFormedAcText(_locCode);
        }

        public override string Name
        {
            // Joins the stored codes as "=" + installation + "+" + location. For example, if
            // conversion leaves codes A1 and B2 unchanged, Name is "=A1+B2".
            get { return ("=" + _insCode + "+" + _locCode); }
        }

        public string InstallationCode
        {
            get { return _insCode; }
        }

        public string LocationCode
        {
            get { return _locCode; }
        }
    };

    class FilterSettingViewModel : BindableBase
    {
        public ObservableCollection<SettingData> Settings { get; set; }

        /// <summary>
        /// Three-state flag: true when every row is checked and false when none are. Row changes
        /// set it to null when the rows differ.
        /// </summary>
        private bool? _isSelectAll = false;
        public bool? IsSelectALL
        {
            get { return _isSelectAll; }
            set { SetProperty(ref _isSelectAll, value, "IsSelectALL"); }
        }
    }

    // Resize to content
    //See  http://stackoverflow.com/questions/3169427/wpf-resize-window-to-fit-content-text
    public partial class FilterSettingWindow : Window
    {
        /// <summary>
        /// Created on the first focus loss and reused afterwards; _timerStarted blocks a second
        /// start while a close is pending.
        /// </summary>
        DispatcherTimer _timer;
        bool _timerStarted = false;
        /// <summary>
        /// Set while one handler writes to rows or to select-all, so that the other handler ignores
        /// those writes.
        /// </summary>
        bool _ignoreDataProperyChanges = false;
        /// <summary>
        /// Stays false unless Commit runs, which lets the caller tell OK apart from Cancel or a
        /// focus-loss close.
        /// </summary>
        bool _isCommitted = false;
        bool _isCompFilter = true;

        #region Public Interface

        internal FilterSettingWindow(bool isCompFilter, ObservableCollection<SettingData> settings)
        {
            InitializeComponent();

            _isCompFilter = isCompFilter;

            // Sync to check all button
            bool syncAllVal = true;
            // Select-all starts true unless some row is unchecked; a null or empty collection
            // leaves it true. For example, values true, false, true stop at the second row and
            // give false, never null.
            if (null != settings)
            {
                foreach (var data in settings)
                {
                    if (!data.Value)
                    {
                        syncAllVal = false;
                        break;
                    }
                }
            }

            FilterSettingViewModel viewModel = new FilterSettingViewModel();
            viewModel.Settings = settings;
            // IsSelectALL is assigned before the model becomes the DataContext, so the
            // data-context handlers are not attached yet and no row is rewritten.
            viewModel.IsSelectALL = syncAllVal;
            
            DataContext = viewModel;
        }

        internal bool IsCompFilter
        {
            get { return _isCompFilter; }
        }

        internal bool IsCommitted
        {
            get { return _isCommitted; }
            set { _isCommitted = value; }
        }

        /// <summary>
        /// Reads through the current DataContext and returns null when that is not a
        /// FilterSettingViewModel.
        /// </summary>
        internal ObservableCollection<SettingData> Settings
        {
            get
            {
                FilterSettingViewModel model = DataContext as FilterSettingViewModel;
                if (null != model)
                {
                    return model.Settings;
                }

                return null;
            }
        }
        #endregion // End of Public Interface

        // When not focused, start time and then close, this allows us to "flicker" check the
        // box maximum benefit
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The flag is cleared and the timer stopped before closing, so the tick fires once per
            // focus loss.
            _timerStarted = false;
            _timer.Stop();

            this.Close();
        }

        // Default behavior of Window is to close when it loses focus.
        // But we want the settings dilog can keep the focus on a clicked CheckBox,
        // so we can toggle its state easily. This will allow the user
        // to click on another CheckBox without having to reopen the window.
        //
        // For example, if user change the filter data with using the dialog without closing it. 
        // "Flicker" Check changed from True and False:
        private void Window_LostKeyboradFocus(object sender, RoutedEventArgs e)
        {
            // Ignore the first case for focus is still in sub control
            // and not lost it
            if (IsKeyboardFocusWithin)
            {
                return;
            }

            // Ignore the subsequent cases while timer is on
            if ((null != _timer) && (_timerStarted == true))
            {
                return;
            }

            // Built once and kept, so Timer_Tick is attached only one time.
            if (null == _timer)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += new EventHandler(Timer_Tick);

                // 20 ms delay is like zero to a human user
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            }

            // The close happens on the tick, not here; until then, the flag makes further
            // focus-loss events return early.
            _timerStarted = true;
            _timer.Start();
        }

        /// <summary>
        /// Event handler when the window's content has been rendered, means its size is calculated
        /// and it will be adjusted for the best size in the visible canvas area.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Util.CalculateWindowInScreenPosition(this);
        }

        /// <summary>
        /// Event handler to response to the 'OK' button
        /// </summary>
        private void Commit(object sender, RoutedEventArgs e)
        {
            // IsCommitted is set before Close, so it is already true when the caller inspects the
            // window after it closes.
            IsCommitted = true;
            Close();
        }

        /// <summary>
        /// Event handler to response to the 'Cancel' button
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Only closes; IsCommitted keeps its current value.
            Close();
        }

        #region Data Context Changed Handling

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the event's sender is this window itself.
            if (sender != this)
            {
                return;
            }

            FilterSettingViewModel viewModel = DataContext as FilterSettingViewModel;
            if (null == viewModel)
            {
                return;
            }

            // The view-model handler is attached before the null check on Settings, while the row
            // handlers need a non-null collection.
            viewModel.PropertyChanged += new PropertyChangedEventHandler(viewModel_PropertyChanged);

            if (null == viewModel.Settings)
            {
                return;
            }

            foreach (var setting in viewModel.Settings)
            {
                setting.PropertyChanged += new PropertyChangedEventHandler(setting_PropertyChanged);
            }
        }

        // Select All check box
        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ignoreDataProperyChanges)
            {
                return;
            }

            FilterSettingViewModel viewModel = sender as FilterSettingViewModel;
            // A null select-all is never pushed down; only an explicit true or false overwrites
            // every row.
            if ((null == viewModel) || (!viewModel.IsSelectALL.HasValue))
            {
                return;
            }

            // Suppresses setting_PropertyChanged while the rows are written; otherwise each row
            // change would recompute and reassign IsSelectALL in the middle of the loop.
            _ignoreDataProperyChanges = true;

            foreach (var setting in viewModel.Settings)
            {
                setting.Value = viewModel.IsSelectALL.Value;
            }

            _ignoreDataProperyChanges = false;
        }

        // Individual item check box
        private void setting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_ignoreDataProperyChanges)
            {
                return;
            }

            FilterSettingViewModel viewModel = DataContext as FilterSettingViewModel;
            if (null == viewModel)
            {
                return;
            }

            SettingData data = sender as SettingData;
            if (null == data)
            {
                return;
            }

            // Compares every row with the row that just changed. With rows true, true, false: when
            // the third turns true, all match and select-all becomes true; if the first then turns
            // false, the rows differ and select-all becomes null.
            bool isAllSame = true;
            foreach (var setting in viewModel.Settings)
            {
                if (setting.Value != data.Value)
                {
                    isAllSame = false;
                    break;
                }
            }

            // Suppresses viewModel_PropertyChanged so the new select-all value is not pushed back
            // onto the rows.
            _ignoreDataProperyChanges = true;

            if (isAllSame)
            {
                viewModel.IsSelectALL = data.Value;
            }
            else
            {
                viewModel.IsSelectALL = null;
            }

            _ignoreDataProperyChanges = false;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            FilterSettingViewModel viewModel = DataContext as FilterSettingViewModel;
            if (null == viewModel)
            {
                return;
            }

            // Handlers are removed on close so the row objects, which came from the caller, no
            // longer reference this window.
            viewModel.PropertyChanged -= viewModel_PropertyChanged;

            if (null == viewModel.Settings)
            {
                return;
            }

            foreach (var setting in viewModel.Settings)
            {
                setting.PropertyChanged -= setting_PropertyChanged;
            }
        }

        #endregion // End of Data Context Changed Handling
    }
}
