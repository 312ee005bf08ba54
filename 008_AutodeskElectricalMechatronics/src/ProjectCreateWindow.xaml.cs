/*
 * Code-behind for a dialog that collects a name and folder for a new link file tied to the current
 * electrical project, then has ClientApp create it. The view model _data is the binding source
 * both for the project name and folder derived from ACEProject and for the link name and folder
 * the user edits. The create command normalizes the folder, calls ClientApp.CreateMtProject and
 * reports success or a specific error in a task dialog. ACEProject must be set before creating, or
 * the command returns without doing anything. ValidPathEnableCreateConverter reduces the bound
 * name and folder to a bool.
 */
using Autodesk.Electrical.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Interaction logic for ProjectCreateWindow.xaml
    /// </summary>
    public partial class ProjectCreateWindow : Window
    {
        /// <summary>
        /// These are the Win32 window-style index and the maximize and minimize box bits, which are
        /// cleared from the window once it has loaded.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const uint WS_MAXIMIZEBOX = 0x10000;
        private const uint WS_MINIMIZEBOX = 0x20000;

        private ProjectCreateWindowViewModel _data;
        private Project.Project _aceProject;
        /// <summary>
        /// Caches the printable invalid file-name characters; the value is built once, on first
        /// use, and shared by every instance.
        /// </summary>
        private static string _invalid_filename_chars;

        public ProjectCreateWindow()
        {
            InitializeComponent();

            this._data = new ProjectCreateWindowViewModel();
            this._createMtLinkWindow.DataContext = this._data;
            // The style change needs a native window handle, which exists once Loaded fires, so
            // the work is deferred to that handler.
            Loaded += ProjectCreateWindow_Loaded;
        }

        /// <summary>
        /// The ACE Project.
        /// </summary>
        public Project.Project ACEProject
        {
            // The property is write-only, and setting it also fills the project name and folder
            // shown in the view model.
            set
            {
                SetACEProject(value);
            }
        }

        /// <summary>
        /// The old/new Mechatronics Project Name.
        /// </summary>
        public string MtProjectName
        {
            get
            {
                return this._data.MtProjectName;
            }
            set
            {
                this._data.MtProjectName = value;
            }
        }

        /// <summary>
        /// The old/new Mechatronics Project Path.
        /// </summary>
        public string MtProjectPath
        {
            get
            {
                return this._data.MtProjectPath;
            }
            set
            {
                this._data.MtProjectPath = value;
            }
        }

        #region Create MtProject Link File

        /// <summary>
        /// Create a Mechatronics Project Link File.
        /// </summary>
        private void CreateMtProjectLinkFile(object sender, ExecutedRoutedEventArgs e)
        {
            // Returns silently without a project, or when
            // ClientApp.EnsureFilesLockedBeforeLinkSetup fails. On success it closes with
            // DialogResult true. Errors other than the three handled cases show nothing and leave
            // the dialog open.
            if (_aceProject == null)
            {
                return;
            }

            if (!ClientApp.EnsureFilesLockedBeforeLinkSetup())
            {
                return;
            }

            string mtProjPath = this._data.MtProjectPath;
            // Forward slashes become backslashes and a bare drive gains a trailing separator, so
            // "D:" is passed on as "D:\".
            mtProjPath = mtProjPath.Replace("/", "\\");
            mtProjPath = AdjustPath(mtProjPath);
            ClientApp.ErrorCode error = ClientApp.CreateMtProject(this._data.MtProjectName,
                                                                  mtProjPath,
                                                                  this._aceProject);
            if (error == ClientApp.ErrorCode.NoError)
            {
                Dictionary<string, string> stringReplace = new Dictionary<string, string>();
                // Builds the path reported to the user; for example, folder "D:\Work" and name
                // "Line1" give "D:\Work\Line1" followed by the extension returned by
                // GetMtProjectFileExtension(true).
                string pathValue = Path.Combine(mtProjPath, this._data.MtProjectName) + ClientApp.GetMtProjectFileExtension(true);

                stringReplace.Add("mt_linkfilepath", pathValue);
                TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsLinkFileCreateSucceed, stringReplace);
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                Dictionary<string, string> stringReplace = new Dictionary<string, string>();
                switch (error)
                {
                    case ClientApp.ErrorCode.InvalidFileName:
                        // The message placeholder is filled with the printable characters that a
                        // file name cannot contain.
                        stringReplace.Add("mt_invalid_filename_characters", GetInvalidFileNameChars());
                        TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.InvalidFileName, stringReplace);
                        break;
                    case ClientApp.ErrorCode.InvalidFolderName:
                        TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.InvalidFolderName, null);
                        break;
                    case ClientApp.ErrorCode.FailToCreateMechatronicsProjectLink:
                        TaskDialogUtils.ShowTaskDialog(this, TaskDialogUtils.TaskDialogType.MechatronicsLinkFileNotCreated, null);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Browse Shared Folder
        private void BrowseSharedFolder(object sender, ExecutedRoutedEventArgs e)
        {
            // A null folder is treated as empty. The folder is written back only when the user
            // picks OK, through the view model so bound controls update; cancelling leaves it
            // unchanged.
            string sharedPath = MtProjectPath == null ? string.Empty : MtProjectPath;
            sharedPath = sharedPath.Replace("/", "\\");
            System.Windows.Forms.FolderBrowserDialog fileDlg = new System.Windows.Forms.FolderBrowserDialog();

            fileDlg.Description = Autodesk.Electrical.Mechatronics.Resources.StringResource.PromptFolderSelect;
            fileDlg.ShowNewFolderButton = true;
            fileDlg.SelectedPath = sharedPath;
            System.Windows.Forms.DialogResult result = fileDlg.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                this._data.MtProjectPath = fileDlg.SelectedPath;
            }

        }

        #endregion

        #region Help

        /// <summary>
        /// Open the specified help topic.
        /// </summary>
        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, "CreateMechatronicsLinkDialog");
        }
        #endregion

        /// <summary>
        /// Clears just the two box bits and writes the style back, so all other style bits are
        /// kept.
        /// </summary>
        void ProjectCreateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr thisHandle = new WindowInteropHelper(this).Handle;
            uint style = (uint)NativeMethods.GetWindowLong(thisHandle, GWL_STYLE);
            style &= ~WS_MAXIMIZEBOX;
            style &= ~WS_MINIMIZEBOX;
            NativeMethods.SetWindowLong(thisHandle, GWL_STYLE, (int)style);
        }

        /// <summary>
        /// A null project is stored, but the project name and folder shown keep their earlier
        /// values because they are not reset.
        /// </summary>
        void SetACEProject(Project.Project aceProject)
        {
            this._aceProject = aceProject;
            if (this._aceProject != null)
            {
                string aceFullPath = this._aceProject.GetProjectID();
                this.SetProjectFullPath(aceFullPath);
            }
        }

        /// <summary>
        /// Treats the project ID as a full file path. For example, "C:\Proj\Demo.proj" gives the
        /// name "Demo.proj" and the folder "C:\Proj", while a null or empty ID clears both.
        /// </summary>
        void SetProjectFullPath(string projectFullPath)
        {
            if (!string.IsNullOrEmpty(projectFullPath))
            {
                this._data.ProjectName = Path.GetFileName(projectFullPath);
                this._data.ProjectPath = Path.GetDirectoryName(projectFullPath);
            }
            else
            {
                this._data.ProjectName = string.Empty;
                this._data.ProjectPath = string.Empty;
            }
        }

        /// <summary>
        /// Appends a directory separator only when the path has exactly one volume separator, that
        /// separator is the last character, and the text before it is non-empty and free of invalid
        /// path characters. So "D:" becomes "D:\", while "D:\Work" and ":" are returned unchanged.
        /// Under Windows path rules a bare "D:" means the current folder on that drive.
        /// </summary>
        private string AdjustPath(string origPath)
        {
            if (!string.IsNullOrEmpty(origPath))
            {
                if (origPath.Count(x => x == Path.VolumeSeparatorChar) == 1 && origPath.Last() == Path.VolumeSeparatorChar)
                {
                    string adjustedPath = origPath.Substring(0, origPath.Length - 1);
                    if (!string.IsNullOrEmpty(adjustedPath) && adjustedPath.IndexOfAny(Path.GetInvalidPathChars()) < 0)
                        return origPath + Path.DirectorySeparatorChar;
                }
            }
            return origPath;
        }

        private static string GetInvalidFileNameChars()
        {
            if (string.IsNullOrEmpty(_invalid_filename_chars))
                _invalid_filename_chars = new string(Path.GetInvalidFileNameChars().Where(c => !char.IsControl(c)).ToArray());

            return _invalid_filename_chars;
        }
    }

    class ValidPathEnableCreateConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects exactly two bound values, with the file name first and the folder second. It
        /// returns UnsetValue when the count differs or either binding is unresolved. It returns
        /// false when either value is null, empty or not a string, and true otherwise, so
        /// whitespace-only text counts as present.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 2 && (DependencyProperty.UnsetValue != values[0]) && (DependencyProperty.UnsetValue != values[1]))
            {
                string filePath = values[0] as string;
                string folderPath = values[1] as string;
                if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(folderPath))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter supports only one-way binding, so converting back always throws.
            throw new NotSupportedException("Cannot convert back in ValidPathEnableCreateConverter");
        }
    }
}
