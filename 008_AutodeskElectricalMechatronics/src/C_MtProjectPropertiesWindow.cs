/*
 * Provides the WPF dialogs and helpers for linking an electrical project to a Mechatronics project
 * file, and for viewing, unlinking and relinking that link. Each window owns a view model derived
 * from BindableBase and sets it as a data context. The properties window's write-only setters and
 * SetData fill its view model from an ACEApplication, so callers set MtApp, ACEProject and the
 * other values before showing it. Link, unlink and relink go through ClientApp, always behind a
 * file-lock check. UIUtils browses for and validates a link file, parents dialogs to the AutoCAD
 * window and reads a system variable, while the converters map bools and sync settings for
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Navigation;
using Autodesk.Electrical.Project;
using Autodesk.Mechatronics.Core.Environment;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Electrical.Mechatronics
{
	
    /// <summary>
    /// The data object that binds to the controls on the form.
    /// </summary>
    class ProjectCreateWindowViewModel : BindableBase
    {
        #region ACE Project Properties

        /// <summary>
        /// Starts as an empty string rather than null, so bindings and IsNullOrEmpty checks see a
        /// defined value before anything is assigned.
        /// </summary>
        private string _projectName = string.Empty;
        private string _projectPath = string.Empty;

        /// <summary>
        /// Property to get/set name
        /// </summary>
        public String ProjectName
        {
            get
            {
                return _projectName;
            }

            set
            {
                // The literal name passed to SetProperty is what identifies the changed property,
                // so it has to be kept equal to the property name if the property is renamed.
                SetProperty(ref _projectName, value, "ProjectName");
            }
        }

        /// <summary>
        /// Property to get/set path
        /// </summary>
        public string ProjectPath
        {
            get
            {
                return _projectPath;
            }

            set
            {
                SetProperty(ref _projectPath, value, "ProjectPath");
            }
        }



        #endregion

        #region MCAD Project Properties

        /// <summary>
        /// These Mechatronics fields are separate from the ACE fields above and follow the same
        /// empty-string default and notification pattern.
        /// </summary>
        private string _mtProjectName = string.Empty;
        private string _mtProjectPath = string.Empty;

        /// <summary>
        /// Property to get/set Mechatronics project name
        /// </summary>
        public string MtProjectName
        {
            get
            {
                return _mtProjectName;
            }

            set
            {
                SetProperty(ref _mtProjectName, value, "MtProjectName");
            }
        }

        /// <summary>
        /// Property to get/set Mechatronics project path
        /// </summary>
        public string MtProjectPath
        {
            get
            {
                return _mtProjectPath;
            }

            set
            {
                SetProperty(ref _mtProjectPath, value, "MtProjectPath");
            }

        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectCreateWindowViewModel()
        {
        }
    }

    /// <summary>
    /// ProjectProperitesWindow is a dialog for user to view and change project properties.
    /// </summary>
    public partial class ProjectPropertiesWindow : Window
    {
        /// <summary>
        /// Win32 index for the window style word, used with GetWindowLong and SetWindowLong in the
        /// Loaded handler.
        /// </summary>
        private const int GWL_STYLE = -16;

        /// <summary>
        /// Style bits for the maximize and minimize caption buttons; the Loaded handler clears both
        /// so the dialog shows neither.
        /// </summary>
        private const uint WS_MAXIMIZEBOX = 0x00010000;
        private const uint WS_MINIMIZEBOX = 0x00020000;


        /// <summary>
        /// Shared state of the dialog: it is the DataContext of _viewMtLinkWindow, and every
        /// write-only property below forwards into it, as do the command handlers and OnClosing.
        /// </summary>
        private ProjectPropertiesWindowViewModel _data;

        /// <summary>
        /// Set only through ACEProject; while it is null, the unlink and relink commands do
        /// nothing.
        /// </summary>
        private Autodesk.Electrical.Project.Project _aceProject;
        /// <summary>
        /// Window constructor.
        /// </summary>
        public ProjectPropertiesWindow()
        {
            // Must run first, because _viewMtLinkWindow is a named element that only exists once
            // the markup has been loaded.
            InitializeComponent();

            this._data = new ProjectPropertiesWindowViewModel();
            this._viewMtLinkWindow.DataContext = _data;
            // The style change waits for Loaded because the Win32 handle from WindowInteropHelper
            // is only available after the window has been created.
            this.Loaded += new RoutedEventHandler(ProjectPropertiesWindow_Loaded);
        }

        /// <summary>
        /// Write-only; assigning refills the whole view model through SetData, and assigning null
        /// clears every field and marks the link file as inaccessible.
        /// </summary>
        public Autodesk.Mechatronics.Core.ACEApplication MtApp
        {
            set
            {
                _data.SetData(value);
            }
        }

        /// <summary>
        /// Only RelinkProject sets this to true, and only when the relinked project opens, so the
        /// caller can read it after the dialog closes.
        /// </summary>
        public bool IsSucceedRelink
        {
            get
            {
                return _data.IsSucceedRelink;
            }
            set
            {
                _data.IsSucceedRelink = value;
            }
        }

        public string AceProjectName
        {
            set
            {
                _data.AceProjectName = value;
            }
        }

        public string AceProjectPath
        {
            set
            {
                _data.AceProjectPath = value;
            }
        }


        public string MtProjectName
        {
            set
            {
                _data.MtProjectName = value;
            }
        }

        public string MtProjectPath
        {
            set
            {
                _data.MtProjectPath = value;
            }
        }

        /// <summary>
        /// Without this value, both UnlinkProject and RelinkProject return without doing anything.
        /// </summary>
        public Autodesk.Electrical.Project.Project ACEProject
        {
            set
            {
                this._aceProject = value;
            }
        }

        /// <summary>
        /// Starting value for the sync radio buttons; OnClosing compares the edited value against
        /// the project's stored setting.
        /// </summary>
        public int SyncSetting
        {
            set
            {
                _data.SyncSetting = value;
            }
        }


        /// <summary>
        /// Forwarded to the view model, where it defaults to true.
        /// </summary>
        public bool IsSyncSettingInSync
        {
            set
            {
                _data.IsSyncSettingInSync = value;
            }
        }


        /// <summary>
        /// Handler for Unlink Project command. Asks for confirmation and unlinks the project.
        /// </summary>
        private void UnlinkProject(object sender, ExecutedRoutedEventArgs e)
        {
            // If the files cannot be locked, the handler stops here and shows no dialog.
            if (!ClientApp.EnsureFilesLockedBeforeLinkSetup())
            {
                return;
            }
            if (_aceProject != null)
            {
                // All four view-model strings must be non-empty; otherwise the command ends
                // silently without asking for confirmation.
                if ((!string.IsNullOrEmpty(_data.AceProjectName)) && (!string.IsNullOrEmpty(_data.AceProjectPath))
                    && (!string.IsNullOrEmpty(_data.MtProjectName)) && (!string.IsNullOrEmpty(_data.MtProjectPath)))
                {
                    // Builds the full file name shown in the dialogs from the name and the
                    // extension form that BrowseMtLinkFile compares against Path.GetExtension.
                    string strLinkedMtProjectFileName = _data.MtProjectName + ClientApp.GetMtProjectFileExtension(true);
                    // The keys are placeholders that the task dialog fills in; the same dictionary
                    // is reused for the failure dialog below.
                    Dictionary<string, string> replacementDictionary = new Dictionary<string, string>();
                    replacementDictionary.Add("mt_unlink_aceproject", _data.AceProjectName);
                    replacementDictionary.Add("mt_unlink_mtproject", strLinkedMtProjectFileName);
                    // The task dialog returns an int, which is compared against the Windows Forms
                    // Yes value; any other answer leaves the link unchanged.
                    int nRes = TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsUnlinkWarning, replacementDictionary);
                    // Unlink operation is performed when user clicks on Yes
                    if ((int)System.Windows.Forms.DialogResult.Yes == nRes)
                    {
                        ClientApp.ErrorCode unlinkRes = ClientApp.UnlinkMtProject(_data.MtProjectName, _data.MtProjectPath, _aceProject);
                        if (unlinkRes == ClientApp.ErrorCode.Success)
                        {
                            // Leaves the Mechatronics environment before the success message
                            // appears and the window closes.
                            ClientApp.ExitMtEnvironment();

                            Dictionary<string, string> replacementDictionary2 = new Dictionary<string, string>();
                            replacementDictionary2.Add("mt_unlinked_file", strLinkedMtProjectFileName);
                            TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsUnlinkSucceed, replacementDictionary2);

                            // A true DialogResult tells the caller that the link changed;
                            // OnClosing still runs on this close.
                            this.DialogResult = true;
                            Close();
                            
                            // Enter Ace Project environment
                            ClientApp.EnterAceProjectEnvironment(EMXDataUpdateCommandType.LOCALREFRESH);
                        }
                        else if (unlinkRes == ClientApp.ErrorCode.FailToUnlinkMechatronicsProject)
                        {
                            // Only this error code gets a message; any other non-success code ends
                            // the command silently.
                            TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsUnlinkFailed, replacementDictionary);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for Relink Project command. Browses for a link file and relinks the project.
        /// </summary>
        private void RelinkProject(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ClientApp.EnsureFilesLockedBeforeLinkSetup())
            {
                return;
            }
            if (_aceProject != null)
            {
                // BrowseMtLinkFile overwrites this, setting it to null when nothing valid is
                // chosen.
                string mtLinkFile= System.String.Empty;
                // The browse helper returns true only for a file with the Mechatronics extension
                // and a non-empty name and folder.
                if (UIUtils.BrowseMtLinkFile(this, ref mtLinkFile) && !string.IsNullOrEmpty(mtLinkFile))
                {
                    // For example, "C:\P\Line.ext" gives name "Line" and path "C:\P", which are
                    // recombined without the extension for GetMtProject.
                    string linkMtProjectName = Path.GetFileNameWithoutExtension(mtLinkFile);
                    string linkMtProjectPath = Path.GetDirectoryName(mtLinkFile);

                    // Relinks using the full file path, while the name and path split above are
                    // used to open the project afterwards.
                    ClientApp.ErrorCode linkRes = ClientApp.RelinkMtProject(mtLinkFile, _aceProject);
                    if (linkRes == ClientApp.ErrorCode.Success)
                    {
                        // The application object is disposed at the end of the using block, so
                        // everything read from it must happen inside this block.
                        using (Autodesk.Mechatronics.Core.ACEApplication mtApp = ClientApp.GetMtProject(System.IO.Path.Combine(linkMtProjectPath, linkMtProjectName)))
                        {
                            if (mtApp != null)
                            {
                                // Refreshes every view-model field from the relinked project
                                // through SetData while mtApp is still open.
                                this.MtApp = mtApp;

                                // note this is a workaround for MT silence update
                                if (Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication != null)
                                {
                                    // Reopens the relinked project in the active application so
                                    // that it uses the new link.
                                    Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication.OpenProject(linkMtProjectName, linkMtProjectPath);
                                }
                                // Left false when the project cannot be opened, even though the
                                // relink call itself succeeded.
                                this.IsSucceedRelink = true;
                            }
                        }

                        // Already in Ace Project environment
                        // Update ace project data
                        ClientApp.EnterAceProjectEnvironment(EMXDataUpdateCommandType.SHARESYNC);
                    }
                    else if (linkRes == ClientApp.ErrorCode.FailToRelinkMechatronicsProject)
                    {
                        // This dialog takes no placeholders, so no replacement dictionary is
                        // passed.
                        TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsRelinkFailed, null);
                    }
                }
            }
        }

        /// <summary>
        /// Handler for Help command. Display the help file at the appropriate location.
        /// </summary>
        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The default topic is replaced when SetData found no accessible link file, so help
            // can describe that case.
            String helpTopic = "MechatronicsLinkSetupDialog";
            if (!_data.IsLinkFileAccessible)
            {
                helpTopic = "MechatronicsLinkSetupDialog_InaccessibleLinkFile";
            }
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, helpTopic);
        }


        private void ProjectPropertiesWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The handle is valid here because Loaded fires after the native window exists.
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            // Read, clear both bits, write back: for example, a style containing 0x00030000 loses
            // both caption-button bits while every other bit keeps its value.
            uint unStyle = (uint)NativeMethods.GetWindowLong(handle, GWL_STYLE);
            unStyle &= ~WS_MAXIMIZEBOX;
            unStyle &= ~WS_MINIMIZEBOX;
            NativeMethods.SetWindowLong(handle, GWL_STYLE, (int) unStyle);
        }

        /// <summary>
        /// Opens the sync log for the current project, or reports that it is missing.
        /// </summary>
        private void SyncLog_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            //the string format of the log file is 'PROJECTNAME'+".log"
            string logfilepath = System.IO.Path.Combine(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"Autodesk"), _data.MtProjectName + ".log");
            // UseShellExecute lets the shell open the log with the program associated with its
            // extension.
            if (System.IO.File.Exists(logfilepath))
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(logfilepath) { UseShellExecute = true });
            else
                System.Windows.MessageBox.Show("<Placeholder for log file message> \nLog file does not exist.");
        }


        /// <summary>
        /// Before this window is closed, save any modified sync settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including the closes after an unlink or relink. Path and name
            // are recombined without an extension, as RelinkProject does; with both empty, the
            // combined path is empty.
            using (Autodesk.Mechatronics.Core.ACEApplication mtApp = ClientApp.GetMtProject(System.IO.Path.Combine(_data.MtProjectPath, _data.MtProjectName)))
            {
                if (mtApp != null)
                {
                    // save the sync settings if it's changed.
                    if (_data.SyncSetting != mtApp.GetSyncSetting())
                    {
                        mtApp.SetSyncSetting(_data.SyncSetting);
                        mtApp.SaveProject();
                    }


                    // The active application is reloaded whenever the project could be opened,
                    // whether or not a setting was saved.
                    if (Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication != null)
                    {
                        Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication.ReloadProject();
                    }
                }

            }
        }

    }

    /// <summary>
    /// Convert bool value to visibility value
    /// </summary>
    class BoolVisConverter : IValueConverter
    {
        /// <summary>
        /// Maps false to Visible and true to Collapsed, so an element bound through it shows while
        /// the flag is false.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a bool, including null, counts as false and therefore gives
            // Visible.
            bool state = false;
            if (value is bool)
            {
                state = (bool)value;
            }
            if (state == false)
            {
                return System.Windows.Visibility.Visible;
            }
            else
            {
                return System.Windows.Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a two-way binding through this converter throws when the target
            // changes.
            throw new NotSupportedException("Cannot convert back in BoolVisConverter");
        }
    }

    /// <summary>
    /// Binds an int sync setting to a group of radio buttons, with each button's parameter holding
    /// the option number it stands for.
    /// </summary>
    class SyncSettingToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {           
            // A null value or parameter gives null rather than false, which leaves the radio
            // button unset.
            if (value == null || parameter == null)
                return null;

            if (value is int)
            {
                int iRef = (int)value;
                string strOption = parameter.ToString();

                // The parameter must be integer text; anything else makes int.Parse throw a
                // FormatException.
                int iOption = int.Parse(strOption);
                // For example, SyncSetting 1 checks the button with parameter "1" and unchecks the
                // button with parameter "0"; a value that is not an int always gives false.
                if (iRef == iOption)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Maps a radio button's checked state back to the setting, producing only 0 or 1.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value == null) || (parameter == null))
                return null;

            // The cast throws if the target sends anything other than a bool.
            bool IsChecked = (bool)value;
            int syncVal;

            // Parameter "0": checked gives 0 and unchecked gives 1. Any other number, such as "1"
            // or "2", inverts this, so checked gives 1.
            if (int.Parse(parameter.ToString()) == 0)         // parameter string "0"=sync from mt to inv, "1"=syn from inv to mt
            {
                if (IsChecked)
                    syncVal = 0;       //if radio button set "sync from Mechatronics to Inventor is checked"
                else
                    syncVal = 1;
            }
            else
            {
                if (IsChecked)        //if radio button set "sync fro Inventor to Mechatronics is checked"
                    syncVal = 1;
                else
                    syncVal = 0;
            }

            return syncVal;
        }

    }

    /// <summary>
    /// The data object that binds to the controls on the form.
    /// </summary>
    class ProjectPropertiesWindowViewModel : BindableBase
    {
        #region Mechatronics Link File Properties

        /// <summary>
        /// indicating whether the mt link file exists
        /// </summary>
        private bool _bIsLinkFileAccessible = false;
        /// <summary>
        /// Set by SetData: true once an ACEApplication is given, false for null; HelpExecuted picks
        /// its topic from it.
        /// </summary>
        public bool IsLinkFileAccessible
        {
            get
            {
                return _bIsLinkFileAccessible;
            }
            set
            {
                SetProperty(ref _bIsLinkFileAccessible, value, "IsLinkFileAccessible");
            }
        }

        /// <summary>
        /// Defaults to false and is only set to true after a relink that opened the project.
        /// </summary>
        private bool _bIsSucceedRelink = false;
        /// <summary>
        /// Property to indicating whether client want to perform a relink
        /// </summary>
        public bool IsSucceedRelink
        {
            get
            {
                return _bIsSucceedRelink;
            }
            set
            {
                SetProperty(ref _bIsSucceedRelink, value, "IsSucceedRelink");
            }
        }

        private string _mtProjectName = string.Empty;
        private string _mtProjectPath = string.Empty;

        /// <summary>
        /// Property for get/set mechatronics link name
        /// </summary>
        public string MtProjectName
        {
            get
            {
                return _mtProjectName;
            }
            set
            {
                SetProperty(ref _mtProjectName, value, "MtProjectName");
            }
        }

        /// <summary>
        /// Property for get/set mechatronics link path
        /// </summary>
        public string MtProjectPath
        {
            get
            {
                return _mtProjectPath;
            }
            set
            {
                SetProperty(ref _mtProjectPath, value, "MtProjectPath");
            }
        }
        #endregion

        #region Link Targets Properties

        private string _ace_projectName = string.Empty;

        /// <summary>
        /// Property for get/set the ace project name
        /// </summary>
        public string AceProjectName
        {
            get
            {
                return _ace_projectName;
            }
            set
            {
                SetProperty(ref _ace_projectName, value, "AceProjectName");
            }
        }

        private string _ace_projectPath = string.Empty;

        /// <summary>
        /// Property for get/set the ace project path.
        /// </summary>
        public string AceProjectPath
        {
            get
            {
                return _ace_projectPath;
            }
            set
            {
                SetProperty(ref _ace_projectPath, value, "AceProjectPath");
            }
        }

        private string _inv_projectName = string.Empty;

        /// <summary>
        /// Property for get/set the inventor project name
        /// </summary>
        public string InvProjectName
        {
            get
            {
                return _inv_projectName;
            }
            set
            {
                SetProperty(ref _inv_projectName, value, "InvProjectName");
            }
        }

        private string _inv_projectPath = string.Empty;

        /// <summary>
        /// Property for get/set the inventor project path
        /// </summary>
        public string InvProjectPath
        {
            get
            {
                return _inv_projectPath;
            }
            set
            {
                SetProperty(ref _inv_projectPath, value, "InvProjectPath");
            }
        }

        /// <summary>
        /// SetData clears and refills this same instance instead of replacing it, so bound lists
        /// update through the collection's own change events.
        /// </summary>
        private ObservableCollection<InvAssemblyInfo> _inv_assemblies = new ObservableCollection<InvAssemblyInfo>();

        /// <summary>
        /// get/set the Inventor assemblies in this project.
        /// </summary>
        public ObservableCollection<InvAssemblyInfo> InvAssemblies
        {
            get
            {
                return _inv_assemblies;
            }
            set
            {
                // Replacing the collection raises a change for InvAssemblies, but SetData keeps
                // adding to the old instance held in the field only if this setter is never used.
                SetProperty(ref _inv_assemblies, value, "InvAssemblies");
            }
        }

        #endregion

        #region Link Setup Properties
        /// <summary>
        /// Defaults to 0, the same value SetData assigns when there is no application.
        /// </summary>
        private int _mtSync_Setting;
        /// <summary>
        /// Property for get/set the sync setting.
        /// </summary>
        public int SyncSetting
        {
            get
            {
                return _mtSync_Setting;
            }
            set
            {
                SetProperty(ref _mtSync_Setting, value, "SyncSetting");
            }
        }

        /// <summary>
        /// Defaults to true, so the setting counts as in sync until a caller says otherwise.
        /// </summary>
        private bool _bIsSyncSettingInSync = true;
        /// <summary>
        /// Property indicating whether sync setting are the same as inventor.
        /// </summary>
        public bool IsSyncSettingInSync
        {
            get
            {
                return _bIsSyncSettingInSync;
            }
            set
            {
                SetProperty(ref _bIsSyncSettingInSync, value, "IsSyncSettingInSync");
            }
        }

        #endregion

        /// <summary>
        /// Fills every field from the application, or resets all of them when it is null.
        /// </summary>
        public void SetData(Autodesk.Mechatronics.Core.ACEApplication mtApp)
        {
            // In this branch, each field is assigned only when its getter succeeds and returns a
            // non-empty value, so a failed getter leaves whatever value the field held before.
            if (mtApp != null)
            {
                this.IsLinkFileAccessible = true;

                string strLogicalProjectName = null;
                string strPhysicalProjectName = null;
                string strMtProjectName = null;
                string strMtProjectPath = null;

                // retrieve mechatronic project information
                if (mtApp.GetProjectName(ref strMtProjectName) && !string.IsNullOrEmpty(strMtProjectName))
                {
                    this.MtProjectName = strMtProjectName;
                }
                if (mtApp.GetProjectPath(ref strMtProjectPath) && !string.IsNullOrEmpty(strMtProjectPath))
                {
                    this.MtProjectPath = strMtProjectPath;
                }

                // retrieve logical project information
                if (mtApp.GetLogicalProjectName(ref strLogicalProjectName) && !string.IsNullOrEmpty(strLogicalProjectName))
                {
                    // GetFileName keeps any extension. For example "C:\P\Plant.wdp" gives name
                    // "Plant.wdp" and path "C:\P".
                    string strLogicalProjectFileName = Path.GetFileName(strLogicalProjectName);
                    // GetDirectoryName gives null for a root path such as "C:\", in which case
                    // neither name nor path is updated.
                    string strLogicalProjectPath = Path.GetDirectoryName(strLogicalProjectName);
                    if (!string.IsNullOrEmpty(strLogicalProjectFileName) && !string.IsNullOrEmpty(strLogicalProjectPath))
                    {
                        this.AceProjectName = strLogicalProjectFileName;
                        this.AceProjectPath = strLogicalProjectPath;
                    }
                }

                // retrieve physical project information
                if (mtApp.GetPhysicalProjectName(ref strPhysicalProjectName) && !string.IsNullOrEmpty(strPhysicalProjectName))
                {
                    // Same split as the logical project: "C:\M\Cell.ipj" gives name "Cell.ipj" and
                    // path "C:\M", and both must be non-empty to be stored.
                    string strPhysicalProjectFileName = Path.GetFileName(strPhysicalProjectName);
                    string strPhysicalProjectPath = Path.GetDirectoryName(strPhysicalProjectName);
                    if (!string.IsNullOrEmpty(strPhysicalProjectFileName) && !string.IsNullOrEmpty(strPhysicalProjectPath))
                    {
                        this.InvProjectName = strPhysicalProjectFileName;
                        this.InvProjectPath = strPhysicalProjectPath;
                    }
                }

                //retrieve assembly file information in this project
                this._inv_assemblies.Clear();
                // Filled in place by GetAllAssemblies; if that call returns false, the cleared
                // collection stays empty.
                List<String> invAssemblyFiles = new List<string>();
                if (mtApp.GetAllAssemblies(invAssemblyFiles))
                {
                    foreach (string asm in invAssemblyFiles)
                    {
                        // Empty entries are skipped, while every other entry is split into a file
                        // name and a folder the same way as the project paths.
                        if (!string.IsNullOrEmpty(asm))
                        {
                            string strAssemblyFileName = Path.GetFileName(asm);
                            string strAssemblyPath = Path.GetDirectoryName(asm);
                            this._inv_assemblies.Add(new InvAssemblyInfo(strAssemblyFileName, strAssemblyPath));
                        }
                    }
                }

                // retrive sync setting information
                this.SyncSetting = mtApp.GetSyncSetting();
            }
            else
            {
                // Resets every bound value, so no data from a previously shown project remains
                // when the application is null.
                this.IsLinkFileAccessible = false;
                this.MtProjectName = string.Empty;
                this.MtProjectPath = string.Empty;

                this.AceProjectName = string.Empty;
                this.AceProjectPath = string.Empty;

                this.InvProjectName = string.Empty;
                this.InvProjectPath = string.Empty;

                // Zero matches the field's default and selects the radio option whose parameter is
                // "0".
                this.SyncSetting = 0;

                this._inv_assemblies.Clear();
            }
        }
    }

    /// <summary>
    /// Data relevant to an assembly that belongs to the connected inventor project.
    /// </summary>
    class InvAssemblyInfo: BindableBase
    {
        /// <summary>
        /// The constructor writes the fields directly and raises no notifications; only later
        /// changes through the setters notify bindings.
        /// </summary>
        public InvAssemblyInfo(string name, string path)
        {
            _filename = name;
            _filepath = path;
        }

        private string _filename;
        private string _filepath;

        public string FileName
        {
            get
            {
                return _filename;
            }
            set
            {
                SetProperty(ref _filename, value, "FileName");
            }
        }

        public string FilePath
        {
            get
            {
                return _filepath;
            }
            set
            {
                SetProperty(ref _filepath, value, "FilePath");
            }
        }


    }

    /// <summary>
    /// ProjectSetupWindow is a dialog for allow setting up project settings.
    /// </summary>
    public partial class ProjectSetupWindow : Window
    {
        /// <summary>
        /// Required by both link commands, which do nothing while it is null.
        /// </summary>
        private Autodesk.Electrical.Project.Project _aceProject;

        /// <summary>
        /// Window constructor.
        /// </summary>
        public ProjectSetupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// setting the ace project property.
        /// </summary>
        public Autodesk.Electrical.Project.Project ACEProject
        {
            set
            {
                this._aceProject = value;
            }
        }


        /// <summary>
        /// Opens the create dialog owned by this window, and closes this window only if the create
        /// dialog reports success.
        /// </summary>
        private void CreateMtProjectLink(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ClientApp.EnsureFilesLockedBeforeLinkSetup())
            {
                return;
            }
            if ((this._aceProject != null))
            {
                ProjectCreateWindow createWindow = new ProjectCreateWindow();
                createWindow.ACEProject = this._aceProject;
                createWindow.Owner = this;
                Nullable<bool> ret = createWindow.ShowDialog();
                // A null or false result keeps this window open so the user can choose another
                // option.
                if (ret != null && (ret.GetValueOrDefault() == true))
                {
                    this.DialogResult = true;
                    this.Close();
                }
            }
        }

        private void LinkToMtProject(object sender, ExecutedRoutedEventArgs e)
        {
            if (!ClientApp.EnsureFilesLockedBeforeLinkSetup())
            {
                return;
            }
            if (_aceProject != null)
            {
                string mtLinkFile = System.String.Empty;
                if (UIUtils.BrowseMtLinkFile(this, ref mtLinkFile) && !string.IsNullOrEmpty(mtLinkFile))
                {
                    // For example, "C:\M\Line.ext" gives name "Line", path "C:\M", "Line.ext" with
                    // the extension, and ".ext" as the extension on its own.
                    string linkMtProjectName = Path.GetFileNameWithoutExtension(mtLinkFile);
                    string linkMtProjectPath = Path.GetDirectoryName(mtLinkFile);
                    string linkMtProjectNameWithExt = Path.GetFileName(mtLinkFile);
                    string linkMtProjectExt = Path.GetExtension(mtLinkFile);

                    // check whether the file could be linked to the ace project

                    if (!string.IsNullOrEmpty(linkMtProjectName) && !string.IsNullOrEmpty(linkMtProjectPath))
                    {
                        ClientApp.ErrorCode linkRes = ClientApp.LinkMtProject(linkMtProjectName, linkMtProjectPath, _aceProject);
                        if (linkRes == ClientApp.ErrorCode.Success)
                        {
                            // The window closes before the environment is entered, so the refresh
                            // runs without this dialog open.
                            this.DialogResult = true;
                            this.Close();

                            ClientApp.EnterAceProjectEnvironment(EMXDataUpdateCommandType.SHARESYNC);
                        }
                        else if (linkRes == ClientApp.ErrorCode.FailToLinkMechatronicsProject)
                        {

                            // Only the file-name part of the project ID appears in the message; an
                            // empty ID leaves the name empty.
                            string strAceProjectid = _aceProject.GetProjectID();
                            string strAceProjectName = string.Empty;
                            // Extract out the Ace project name
                            if (!string.IsNullOrEmpty(strAceProjectid))
                            {
                                strAceProjectName = Path.GetFileName(strAceProjectid);
                            }

                            Dictionary<string, string> replacementDictionary = new Dictionary<string, string>();
                            replacementDictionary.Add("mt_link_aceproject", strAceProjectName);
                            replacementDictionary.Add("mt_link_mtproject", linkMtProjectNameWithExt);
                            TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsLinkFailed, replacementDictionary);
                        }
                        else if (linkRes == ClientApp.ErrorCode.FailToLinkMechatronicsProject_FileAlreadyLinked)
                        {
                            // The already-linked case only reports the chosen file name.
                            Dictionary<string, string> replacementDictionary = new Dictionary<string, string>();
                            replacementDictionary.Add("mt_linked_filename", linkMtProjectNameWithExt);
                            TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsLinkFailed_FileAlreadyLinked, replacementDictionary);
                        }
                    }
                }
            }
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A fixed topic is used because this dialog has no accessibility state to choose
            // between.
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, "CreateLinkMechatronicsLinkDialog");
        }
    }

    #region Select Component Dialog

    /// <summary>
    /// Used for selection dialog with radio buttons
    /// </summary>
    public class RadioDataClass
    {
        /// <summary>
        /// Text shown beside one radio button.
        /// </summary>
        public string Header { get; set; }

        // Set to true to select true
        public bool CheckedProperty { get; set; }
    }

    /// <summary>
    /// SelectComponentWindow is used to select a subset of the given input to be selected by a radio button selection.
    /// </summary>
    public partial class SelectComponentWindow : Window
    {
        /// <summary>
        /// Bound as the radio buttons' source through DataContext; one entry is created per input
        /// string, in the same order.
        /// </summary>
        public Collection<RadioDataClass> RadioSelections { get; set; }

        /// <summary>
        /// Zero-based index of the checked entry, set by OnOK; it stays -1 if OK is never pressed
        /// or if nothing is checked.
        /// </summary>
        public int Selection { get; private set; }

        public SelectComponentWindow(Collection<string> selections)
        {
            RadioSelections = new Collection<RadioDataClass>();
            Selection = -1;

            InitializeComponent();
            // The window is its own data context, so the markup binds directly to RadioSelections.
            DataContext = this;

            // Create a set of radio button selections
            foreach (string selection in selections)
            {
                // Entries keep the order of the input, so Selection indexes straight into the
                // caller's collection.
                RadioSelections.Add(new RadioDataClass { Header = selection, CheckedProperty = false });
            }

            // Check the first radio button
            if (RadioSelections.Count > 0)
            {
                // The first option is preselected; with an empty input, nothing is checked and
                // Selection stays -1.
                RadioSelections[0].CheckedProperty = true;
            }
        }

        /// <summary>
        /// Event handler for OK button clicked
        /// </summary>
        private void OnOK(object sender, ExecutedRoutedEventArgs e)
        {
            // Set the selected item
            for (int i = 0; i < RadioSelections.Count; ++i)
            {
                // The first checked entry wins, so if several are checked, the lowest index is
                // returned.
                if (RadioSelections[i].CheckedProperty)
                {
                    Selection = i;
                    break;
                }
            }
            
            // OK always reports true, even when Selection is still -1.
            this.DialogResult = true;
            Close();
        }

        /// <summary>
        /// Handler for Help command
        /// </summary>
        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, "SelectConnectorTypeDialog");
        }
    }

    #endregion

    /// <summary>
	/// Private utility class used within the Autodesk.Electrical.Mechatronics namespace
	/// </summary>
	static class UIUtils
	{
		/// <summary>
		/// Shows a WPF window modally with the AutoCAD main window as its owner, centred on the
		/// screen, and returns the ShowDialog result.
		/// </summary>
		public static Nullable<bool> ShowModalDialog(System.Windows.Window wnd)
		{
			// parent the dialog to the AutoCAD window
			Autodesk.AutoCAD.Windows.Window mainWindow = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow;
			System.Windows.Interop.WindowInteropHelper interopHelper = new System.Windows.Interop.WindowInteropHelper(wnd);
			// The owner is set through the native handle because the AutoCAD main window is not a
			// WPF Window.
			interopHelper.Owner = mainWindow.Handle;
			wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			// show the modal dialog
			return wnd.ShowDialog();
		}

        /// <summary>
        /// Name of the system variable that indicates whether to show the drawing flat or isometric
        /// based on the placement of the drawing relative to the WCS plane
        /// </summary>
        private const string AELOCATIONVIEW_SYSVAR = "AELOCATIONVIEW";


        /// <summary>
        /// Used to browse a Mt file.
        /// Validates the existence of the file.
        /// </summary>
        /// <param name="mtLinkFile">An empty string is returned if the user cancels the dialog</param>
        /// <returns>returns true if the browsing is successful, false otherwise</returns>
        public static bool BrowseMtLinkFile(System.Windows.Window parentWnd, ref string mtLinkFile)
        {
            // Starts as null and stays null on every false return, including cancel, so callers
            // check it with IsNullOrEmpty.
            mtLinkFile = null;
			// The dialog filters by the extension form returned for false, and the chosen file is
			// checked against the form returned for true below.
			Autodesk.AutoCAD.Windows.OpenFileDialog dlg = new Autodesk.AutoCAD.Windows.OpenFileDialog(Autodesk.Electrical.Mechatronics.Resources.StringResource.SelectMtFileCaption, null, ClientApp.GetMtProjectFileExtension(false), null, Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.SearchPath);
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            // Cancel or an empty file name returns false without any message.
            if ((result == System.Windows.Forms.DialogResult.OK) && !string.IsNullOrEmpty(dlg.Filename))
            {
                string filename = System.IO.Path.GetFileNameWithoutExtension(dlg.Filename);
                string directory = System.IO.Path.GetDirectoryName(dlg.Filename);
                string ext = System.IO.Path.GetExtension(dlg.Filename);
                // The extension comparison ignores case, so ".EXT" and ".ext" both match; the name
                // and the folder must also be non-empty.
                if (!string.IsNullOrEmpty(filename) && !string.IsNullOrEmpty(directory) && (string.Compare(ext, ClientApp.GetMtProjectFileExtension(true), StringComparison.OrdinalIgnoreCase) == 0))
                {
                    mtLinkFile = dlg.Filename;
                    return true;
                }
                else if (parentWnd != null)
                {
                    // The invalid-file message is shown only when a parent window is supplied;
                    // otherwise the method just returns false.
                    TaskDialogUtils.ShowTaskDialog(parentWnd, TaskDialogUtils.TaskDialogType.MechatronicsInvalidLinkFile, null);
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if the AE Drawing View Orientation feature is enabled or disabled
        /// </summary>
        /// <returns>Returns true when the AELOCATIONVIEW system variable is set to 1 indicating the feature is enabled.  
        /// Returns false when it is set to 0 indicating the feaure is disabled or
        /// has not been initialized</returns>
        public static bool IsAeLocationViewEnabled()
        {
            // A null result means the system variable is not defined, which is treated as
            // disabled.
            object obj = Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(AELOCATIONVIEW_SYSVAR);
            if (obj == null)
                return false;	// not defined

            // The value is converted through its text, so "1" gives true, any other number gives
            // false, and non-numeric text makes Convert.ToInt32 throw.
            return Convert.ToInt32(obj.ToString()) == 1;
        }
    }
}
