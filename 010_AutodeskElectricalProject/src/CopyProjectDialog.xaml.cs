/*
 * Code-behind for the WPF copy-project dialog, which wraps a lazily created CopyProjectViewModel
 * that also serves as its data context. Text boxes and browse buttons write into the view model.
 * Its change notifications flow back into OnViewModelPropertyChanged, which derives a default new
 * name from the source project and a default target folder from that name. Two flags record
 * whether the target folder was last changed by that automatic step or by the user; once the user
 * changes it, name edits stop moving it. OK closes the dialog only when the view model reports
 * valid data, and every close saves the persisted settings.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Interop;
using Microsoft.Win32;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using AceMgdUtils;
using AceCommonWrapper;

#pragma warning disable CS1591

namespace Autodesk.Electrical.Project
{
    /// <summary>
    /// Minimal user32 imports for reading and rewriting a window's style bits. The constants are
    /// the standard Win32 style index and the minimize and maximize box flags.
    /// </summary>
    internal static class Win32Interop
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);


        public const int GWL_STYLE = -16;
        public const int WS_MAXIMIZEBOX = 0x00010000;
        public const int WS_MINIMIZEBOX = 0x00020000;
    }

    public partial class CopyProjectDialog : System.Windows.Window
    {
        public string ExistingProjectPath { get { return ViewModel.ExistingProjectPath; } }
        public string NewProjectPath { get { return ViewModel.GetNewProjectFullPath(); } }
        public bool UseSelectedProjectAsTemplate { get { return ViewModel.UseSelectedProjectAsTemplate; } }

        /// <summary>
        /// The order matters. The data context is set before InitializeFields, so the view model
        /// exists with its change handler attached when the active project path is filled in, and
        /// that cascades into the default name and location.
        /// </summary>
        public CopyProjectDialog()
        {
            InitializeComponent();
            this.DataContext = ViewModel;

            InitializeFields();
        }

        /// <summary>
        /// Makes the AutoCAD main window the owner, so the modal dialog stays in front of it.
        /// </summary>
        public void SetParentWindow(IntPtr parent)
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            wih.Owner = parent;
        }

        private void InitializeFields()
        {
            CopyActiveProjectPath();
        }

        /// <summary>
        /// The window handle exists from SourceInitialized onward, so the style change is made here
        /// rather than in the constructor.
        /// </summary>
        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            HideMinimizeAndMaximizeButtons();
        }

        private void HideMinimizeAndMaximizeButtons()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            var currentStyle = Win32Interop.GetWindowLong(hwnd, Win32Interop.GWL_STYLE);

            // Clears only the two box bits and keeps every other style flag.
            Win32Interop.SetWindowLong(hwnd, Win32Interop.GWL_STYLE, (currentStyle & ~Win32Interop.WS_MAXIMIZEBOX & ~Win32Interop.WS_MINIMIZEBOX));
        }

        private void CopyActiveProjectPath()
        {
            ViewModel.ExistingProjectPath = ProjectUtil.GetActiveProjectFileName();
        }

        /// <summary>
        /// Runs on every close, including cancel, so the template option is written to the
        /// configuration even when no copy happens.
        /// </summary>
        private void Dialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ViewModel.PropertyChanged -= new PropertyChangedEventHandler(OnViewModelPropertyChanged);
            ViewModel.SaveConfigurations();
        }

        private void UseActiveProjectButton_Click(object sender, RoutedEventArgs e)
        {
            CopyActiveProjectPath();
        }

        private void BrowseExistingProjectPathButton_Click(object sender, RoutedEventArgs e)
        {
            string curExistingProjectPath = ViewModel.ExistingProjectPath;

            // If the typed path is not an existing file, the picker starts from the active project
            // instead, and that file's folder becomes the initial directory.
            if (!File.Exists(curExistingProjectPath))
            {
                curExistingProjectPath = ProjectUtil.GetActiveProjectFileName();
            }

            var openfiledlg = new Microsoft.Win32.OpenFileDialog();
            openfiledlg.FileName = curExistingProjectPath; // Default file name
            openfiledlg.DefaultExt = CopyProjectViewModel.PROJECT_EXT; // project file is the only wanted one
            openfiledlg.Filter = Autodesk.Electrical.Project.Resources.StringResource.ElectricalProjectFile + "|*" + CopyProjectViewModel.PROJECT_EXT;
            openfiledlg.InitialDirectory = Path.GetDirectoryName(openfiledlg.FileName);
            var result = openfiledlg.ShowDialog();
            if (result == true)
            {
                ViewModel.ExistingProjectPath = openfiledlg.FileName;
            }
        }

        private void BrowseNewProjectLocationButton_Click(object sender, RoutedEventArgs e)
        {
            // Find the nearest folder that exists
            string currentPath = ViewModel.NewProjectLocation;

            // Walks up parent folders until one exists. For example, C:\Work\New\Sub with only
            // C:\Work present starts the browser at C:\Work. Reaching a root, or a path GetParent
            // rejects, leaves the start folder null.
            while (!String.IsNullOrEmpty(currentPath) && !Directory.Exists(currentPath))
            {
                try
                {
                    currentPath = Directory.GetParent(currentPath)?.ToString();
                }
                catch (Exception)
                {
                    currentPath = null;
                }
            }

            var folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = Autodesk.Electrical.Project.Resources.StringResource.SelectFolderDialogTitle;
            folderBrowserDialog.ShowNewFolderButton = true;
            folderBrowserDialog.SelectedPath = currentPath;

            var result = folderBrowserDialog.ShowDialog();

            if (System.Windows.Forms.DialogResult.OK == result)
            {
                ViewModel.NewProjectLocation = folderBrowserDialog.SelectedPath;
            }
        }

        private void ExistingProjectPathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The view model setter ignores an unchanged value, so syncing from the box does not
            // start another round of notifications.
            ViewModel.ExistingProjectPath = ExistingProjectPathTextBox.Text;
        }

        private void NewProjectNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ViewModel.NewProjectName = NewProjectNameTextBox.Text;
        }

        /// <summary>
        /// Raised just before the code itself sets the target folder, so the next change of the
        /// location box is not counted as a user edit.
        /// </summary>
        private bool _internalAutomaticUpdateNewProjectLocationFlag = false;
        /// <summary>
        /// Once true, this stays true for the dialog's lifetime, because the only step that could
        /// clear it is the automatic update it blocks.
        /// </summary>
        private bool _hasUserManuallyEditedNewProjectLocation = false;
        private void NewProjectLocationTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A change that arrives while the flag is raised counts as automatic. Any other
            // change, from typing or the folder browser, counts as manual. The flag is consumed
            // either way.
            _hasUserManuallyEditedNewProjectLocation = !_internalAutomaticUpdateNewProjectLocationFlag;
            _internalAutomaticUpdateNewProjectLocationFlag = false;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // IsValidData reflects the per-field checks last run by the view model's validation
            // indexer. While it is false, OK leaves the dialog open.
            if (ViewModel.IsValidData)
            {
                // Setting DialogResult on a window shown with ShowDialog closes it and makes
                // ShowDialog return true.
                DialogResult = true;
            }
        }

        private void OnHelpButton_Click(object sender, RoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(Common.ACE_HELPFILENAME, "CopyProjectDialog");
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A source path change proposes a new name. The resulting NewProjectName notification
            // re-enters this handler and proposes a location.
            if (CopyProjectViewModel.PropertyKey.ExistingProjectPath == e.PropertyName)
            {
                string existingProjectFullPath = ViewModel.ExistingProjectPath;
                // Only an existing file with the project extension, in any case, drives the
                // defaults. Other text leaves the name unchanged.
                if (File.Exists(existingProjectFullPath)
                    && Path.GetExtension(existingProjectFullPath).ToLower() == CopyProjectViewModel.PROJECT_EXT)
                {
                    try
                    {
                        // When Existing Project is manually changed, keep the new name in parallel.
                        string existingProjectName = Path.GetFileNameWithoutExtension(existingProjectFullPath);
                        // Example: the source C:\Proj\Demo\Demo.wdp gives the name Demo, followed
                        // by the copy suffix, then .wdp.
                        ViewModel.NewProjectName = existingProjectName + Autodesk.Electrical.Project.Resources.StringResource.CopySuffix + CopyProjectViewModel.PROJECT_EXT;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else if (CopyProjectViewModel.PropertyKey.NewProjectName == e.PropertyName)
            {
                // Only sync the location with New Name if there is no user input on it.
                if (_hasUserManuallyEditedNewProjectLocation)
                {
                    return;
                }

                string existingProjectFullPath = ViewModel.ExistingProjectPath;
                if (File.Exists(existingProjectFullPath)
                    && Path.GetExtension(existingProjectFullPath).ToLower() == CopyProjectViewModel.PROJECT_EXT)
                {
                    try
                    {
                        // When Name is manually changed, keep the new path in parallel.
                        string existingProjectName = Path.GetFileNameWithoutExtension(existingProjectFullPath);
                        string newProjectName = Path.GetFileNameWithoutExtension(ViewModel.NewProjectName);
                        // The target folder is a sibling of the source project's folder, named
                        // after the new project. With source C:\Proj\Demo\Demo.wdp and name X.wdp,
                        // this yields C:\Proj\X.
                        string newProjectPath = Path.Combine(Directory.GetParent(Path.GetDirectoryName(existingProjectFullPath))?.ToString(), newProjectName);
                        // Example: the name Demo.wdp for source C:\Proj\Demo\Demo.wdp matches
                        // ignoring case, so the folder becomes C:\Proj\Demo followed by the copy
                        // suffix.
                        if (existingProjectName.ToLower() == newProjectName.ToLower())
                        {
                            // For the dialog initiated name and path, always add the copy suffix.
                            newProjectPath += Autodesk.Electrical.Project.Resources.StringResource.CopySuffix;
                        }

                        // Raised immediately before the assignment, so the location box's change
                        // handler treats it as automatic.
                        _internalAutomaticUpdateNewProjectLocationFlag = true;
                        ViewModel.NewProjectLocation = newProjectPath;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        CopyProjectViewModel _viewModel;
        /// <summary>
        /// Created on first access with the change handler attached. The constructor's DataContext
        /// assignment is normally that first access.
        /// </summary>
        public CopyProjectViewModel ViewModel
        {
            get
            {
                if (null == _viewModel)
                {
                    _viewModel = new CopyProjectViewModel();
                    _viewModel.PropertyChanged += new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                }
                return _viewModel;
            }

            set { _viewModel = value; }
        }
    }
}
