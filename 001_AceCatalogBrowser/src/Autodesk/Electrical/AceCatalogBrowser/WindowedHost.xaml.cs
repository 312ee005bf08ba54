using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Interaction logic for WindowedHost.xaml
    /// </summary>
    public partial class WindowedHost : Window, ICatalogControlHost
    {
        #region Constructors

        public WindowedHost()
            : this(Mode.Browser)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Static, so every WindowedHost shares it. Building a new window replaces the control that
        /// earlier instances use.
        /// </summary>
        private static CatalogControl m_lookupBrowser = null;
        private DispatcherTimer _timer;

        private const int DefaultWidth = 700;
        private const int DefaultHeight = 370;

        // Indicates if there was a problem with the Project or Global mdb files.
        public bool DbInitInvalid
        {
            // Always false.
            get { return false; }
        }

        #endregion
        #region Constructors

        // Constructs a lookup control used for catalog browsing only
        public WindowedHost(Mode modeType)
        {
            // Required to initialize variables
            InitializeComponent();
            const int setMinWidth = 680;
            const int setMinHeight = 300;

            // Set the default size of the  window, because previously the windowsFormsHost control was intialized with a size of 700x370
            this.MinHeight = setMinHeight;
            this.MinWidth = setMinWidth;
            this.Height = DefaultHeight;
            this.Width = DefaultWidth;

            // The control is told its size explicitly so the hosted Forms control starts at the
            // same 700x370 as the window.
            m_lookupBrowser = new CatalogControl(this, modeType);
            m_lookupBrowser.Height = DefaultHeight;
            m_lookupBrowser.Width = DefaultWidth;
            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = m_lookupBrowser;

            Grid.SetRow(host, 0);
            Grid.SetColumn(host, 0);
            grid_WindowedHost.Children.Add(host);

            // Set AutoCAD MainWindow as parent to this window
            Autodesk.AutoCAD.Windows.Window autocad = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow;
            WindowInteropHelper ownerWindow = new WindowInteropHelper(this);
            // Makes the AutoCAD main window the owner so this window stays in front of it and
            // follows it.
            ownerWindow.Owner = autocad.Handle;

            this.Loaded += Lookup_Loaded;

        }

        #endregion
        #region Methods

        // Returns one of the selected items
        public RowInfo GetSelectedCatalogItem()
        {
            return m_lookupBrowser.GetSelectedCatalogItem();
        }

        public bool ValidateDatabase()
        {
            if (m_lookupBrowser != null)
            {
                return m_lookupBrowser.ValidateDatabase();
            }
            return false;
        }

        public CatalogControl GetCatalogControl()
        {
            if (m_lookupBrowser != null)
            {
                return m_lookupBrowser;
            }
            else
            {
                return null;
            }
        }

        public bool SetCatalogData(CatLkupData catalogData)
        {
            //First check if the catalog db being used is valid/compatible with the AceEEOption database being
            //used ow, otherwise return false so the appropriate message can be shown
            if (!ValidateCatalogDatabase())
            {
                // The reason has already been shown to the user by ValidateCatalogDatabase, so
                // callers only need to check the result.
                return false;
            }

            m_lookupBrowser.SetCatalogData(catalogData);

            return true;
        }

        #region Event Handlers

        private void Lookup_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Strips the minimize and maximize buttons. This has to wait until Loaded because the
            // window handle does not exist before then.
            uint value = (uint)GetWindowLong(hwnd, GWL_STYLE);
            value = value & ~WS_MINIMIZEBOX;
            value = value & ~WS_MAXIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, (int)value);

            // A 30 ms one-shot timer defers the auto search until after the window has finished
            // loading and rendering.
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            _timer.Tick += new EventHandler(OnTimedEvent);
            _timer.Start();
        }

        // Timer acts as invoke
        private void OnTimedEvent(Object sender, EventArgs e)
        {
            // Stopped first so the search runs only once.
            _timer.Stop();
            m_lookupBrowser.executeAutoSearch();
            return;
        }

        #endregion

        #region ICatalogControlHost Members

        public void CloseWindow(bool bCancel)
        {
            // Setting DialogResult also ends the modal loop, and the Close call follows it.
            DialogResult = !bCancel;
            Close();
        }


        public void UpdateTitle(bool bEditMode)
        {
            if (bEditMode)
            {
                this.Title = string.Format(SharedStringResource.catalogBrowserTitleEditFmt, SharedStringResource.catalogBrowserTitle, SharedStringResource.catalogBrowserTitleEditModeSuffix);
            }
            else
            {
                this.Title = SharedStringResource.catalogBrowserTitle;

            }
        }

        #endregion

        #region Private Methods

        // Previously managed in CatalogControl, moved here
        // and necessary calls within CatalogControl redirect here.
        // Done to better attach help to browser only.
        private bool ValidateCatalogDatabase()
        {
            // Stays false when the data-access exception is caught, so a connection error counts
            // as invalid after its own popup has been shown.
            bool isValid = false;
            try
            {
                isValid = this.ValidateDatabase();
                if (!isValid)
                {
                    string wndMessage = SharedStringResource.taskDlgInvalidCatDbHeader + TaskDialogHost.DialogMessageSeparator +
                        SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;


                    TaskDialogHost.Popup(IntPtr.Zero, wndMessage, TaskDialogHost.TaskDialogType.BlankCloseDialog);
                }
            }
            catch
                (Autodesk.Electrical.AceDataStore.Common.AceDataAccessException ex)
            {
                CatalogGrid.DatabaseConnectionErrorPopup(ex, null, Database.AceDbType.AceCatalog);
            }
            return isValid;
        }

        // Shows the lookup window.
        public new bool? ShowDialog()
        {
            // An uninitialized control, or no control at all, shows the missing database dialog
            // and returns false without opening the window.
            if (null != m_lookupBrowser && m_lookupBrowser.GetInitializationStatus())
            {
                // Resets the shared view-model modes so each opening starts in plain browse mode.
                CatalogGridViewModel cgvm = CatalogGridViewModel.GetInstance(true);
                cgvm.CachingComplete = false;
                cgvm.EditMode = false;
                cgvm.FavoriteMode = false;

                // more special treat for lookup window
                // owner defined in ctor won't react to F1 press, OnHelpRequest always return main window
                // use "ShowModalWindow" to make help system aware to the lookup window.
                bool? res = AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(this);
                // Runs after the modal window closes, whatever the result was.
                m_lookupBrowser.OnClosing();

                return res;
            }
            else
            {
                string wndMessage = SharedStringResource.taskDlgMissingDBCatDbHeader + TaskDialogHost.DialogMessageSeparator +
                    SharedStringResource.taskDlgMissingDBCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;

                TaskDialogHost.Popup(IntPtr.Zero, wndMessage, TaskDialogHost.TaskDialogType.BlankCloseDialog);

                return false;
            }
        }

        // Change the style of the Lookup window - no minimize/maximize boxes
        const int GWL_STYLE = -16;
        const UInt32 WS_MAXIMIZEBOX = 0x00010000;
        const UInt32 WS_MINIMIZEBOX = 0x00020000;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        #endregion
        #endregion
    }
}
