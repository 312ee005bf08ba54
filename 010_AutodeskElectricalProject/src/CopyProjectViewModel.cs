/*
 * Holds the copy-project dialog's three text fields and the template option, and validates them
 * through IDataErrorInfo. Reading the indexer for a field runs that field's checks in order, stops
 * at the first failure, stores the field's pass/fail flag and raises a change for IsValidData.
 * IsValidData is true only when all three stored flags are. GetNewProjectFullPath combines
 * NewProjectName and NewProjectLocation into the target path that the name, location, self-copy
 * and LISP duplicate-name checks all share. The template option lives in a configuration object
 * from the shared configuration manager, so saving the manager persists it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.ACE.LispUtil;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.Electrical.Project
{
    public class CopyProjectViewModel : ObservableObjectBase, IDataErrorInfo
    {
        /// <summary>
        /// Property-name strings passed to Notify and compared against by both the indexer and the
        /// dialog.
        /// </summary>
        public class PropertyKey
        {
            public const string ExistingProjectPath = "ExistingProjectPath";
            public const string NewProjectName = "NewProjectName";
            public const string NewProjectLocation = "NewProjectLocation";
            public const string UseSelectedProjectAsTemplate = "UseSelectedProjectAsTemplate";
            public const string IsValidData = "IsValidData";
        }

        ConfigurationManager _configManager = ConfigurationManager.Instance;
        public const String PROJECT_EXT = ".wdp";
        /// <summary>
        /// Longest directory part that IsValidSystemPath accepts, so a 248-character folder portion
        /// is rejected.
        /// </summary>
        public const Int32 MAX_DIR = 247; // From http://social.msdn.microsoft.com/Forums/en/vbgeneral/thread/c7b1e6ca-81b1-4fab-aecc-a0aed8db3365

        CopyProjectConfig _configs;
        string _existingProjectPath;
        string _newProjectName;
        string _newProjectLocation;
        /// <summary>
        /// Set only by the indexer. All three start false, so IsValidData stays false until each
        /// field has been validated once.
        /// </summary>
        bool _existingProjectPathValid = false;
        bool _newProjectNameValid = false;
        bool _newProjectLocationValid = false;

        internal CopyProjectViewModel()
        {
            // Looks up the stored setting under the key Copy Project, passing a fresh instance
            // with the template option on as the default.
            _configs =
                _configManager.GetConfigObject("Copy Project",
                    new CopyProjectConfig()) as CopyProjectConfig;
        }

        /// <summary>
        /// Returns an empty string when no name is set, the bare name with its extension when no
        /// location is set, and null when a location is set but a part or their combination fails
        /// IsValidSystemPath. Otherwise it returns the absolute path.
        /// </summary>
        public string GetNewProjectFullPath()
        {
            if (null == NewProjectName)
            {
                return String.Empty;
            }

            string newProjectName = NewProjectName;
            // The extension test lowercases first, so Demo.WDP is kept as is while Demo gets .wdp
            // appended.
            if (!newProjectName.ToLower().EndsWith(PROJECT_EXT, StringComparison.Ordinal))
            {
                newProjectName += PROJECT_EXT;
            }

            // New project location has precedence over project name
            if (null != NewProjectLocation)
            {
                if (!IsValidSystemPath(NewProjectLocation) || !IsValidSystemPath(newProjectName))
                {
                    return null;
                }

                if (IsValidSystemPath(Path.Combine(NewProjectLocation, newProjectName)))
                {
                    // Example: location C:\Work\Demo_copy and name Demo_copy give
                    // C:\Work\Demo_copy\Demo_copy.wdp. A relative location resolves against the
                    // current directory.
                    return Path.GetFullPath(Path.Combine(NewProjectLocation, newProjectName));
                }

                return null;
            }

            return newProjectName;
        }

        public bool SaveConfigurations()
        {
            return _configManager.SaveControlConfig();
        }

        /// <summary>
        /// Compares normalized, lowercased full paths, so C:\P\A.wdp and c:/p/a.WDP count as the
        /// same project. Any path that cannot be resolved counts as different.
        /// </summary>
        bool IsSourceAndTargetProjectIdentical()
        {
            if (null == ExistingProjectPath)
            {
                return false;
            }

            string existingTargetFullPath;

            if (IsValidSystemPath(ExistingProjectPath))
            {
                existingTargetFullPath = Path.GetFullPath(ExistingProjectPath).ToLower();
            }
            else
            {
                return false;
            }

            string newProjectFullPath = GetNewProjectFullPath();
            if (null == newProjectFullPath)
            {
                return false;
            }

            newProjectFullPath = newProjectFullPath.ToLower();

            return existingTargetFullPath == newProjectFullPath;
        }

        /// <summary>
        /// To verify whether target project is having same name as existing project
        /// </summary>
        bool IsProjectSameNameAsExisting()
        {
            ResultBuffer rb = new ResultBuffer();
            string final_path = GetNewProjectFullPath();

            if (null == final_path)
            {
                return false;
            }

            // Asks the LISP function about the final target path. A missing or empty result, or a
            // first value of 0, means no conflict.
            rb.Add(new TypedValue((int)LispDataType.Text, "ace_isProjectSameNameAsExisting"));
            rb.Add(new TypedValue((int)LispDataType.Text, final_path));

            ResultBuffer out_rb = Application.Invoke(rb);
            TypedValue[] res = (out_rb == null) ? null : out_rb.AsArray();
            if (res == null ||
                res.Length == 0 ||
                res[0].Value.ToString() == "0")
            {
                return false;
            }

            return true;
        }

        bool IsValidProjectPath(string projectPath)
        {
            // A valid source is an existing file whose name ends in the project extension, in any
            // case.
            if (null != projectPath && File.Exists(projectPath) && projectPath.ToLower().EndsWith(PROJECT_EXT, StringComparison.Ordinal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false for null, malformed, over-long or invalid-character paths. Exceptions
        /// other than the three path-related kinds propagate.
        /// </summary>
        bool IsValidSystemPath(string projectPath)
        {
            try
            {
                // As long as the projectPath is not malicious to throw the exceptions below, it's considered as valid for AutoCAD SDK
                string fullProjectPath = Path.GetFullPath(projectPath);     // full path can convert slash into back slash, and resolve relative path
                // Path.Combine throws on characters it rejects, and the catch below turns that
                // into false.
                Path.Combine(projectPath, "test");        // This is used to check whether the direct path is combindable or not

                if (string.IsNullOrEmpty(fullProjectPath))
                {
                    return false;
                }

                // MAX_PATH is 260. Should be MAX_DIR + MAX_FILE_NAME to protect
                // http://msdn.microsoft.com/en-us/library/aa364980.aspx
                string strippedPath = Path.GetDirectoryName(fullProjectPath);
                // Only the directory part is measured. A root path has no directory part and
                // passes.
                if (strippedPath != null &&
                    strippedPath.Length > MAX_DIR)
                {
                    return false;
                }

                char[] invalidchars = Path.GetInvalidPathChars();
                if (fullProjectPath.IndexOfAny(invalidchars) != -1)
                {
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                if (ex is PathTooLongException ||
                    ex is System.ArgumentException ||
                    ex is NotSupportedException)
                    return false;
                throw;
            }

            return true;
        }

        /// <summary>
        /// Shares GetNewProjectFullPath's null result, so an invalid name or location fails both
        /// the name field and the location field.
        /// </summary>
        bool IsValidSystemPathTargetProject()
        {
            if (null == GetNewProjectFullPath())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Project path of the project which will be copied
        /// </summary>
        public string ExistingProjectPath
        {
            get
            {
                return _existingProjectPath;
            }

            set
            {
                // Notifies only on a real change, which keeps the dialog's derive-and-sync
                // handlers from looping.
                if (_existingProjectPath != value)
                {
                    _existingProjectPath = value;
                    Notify(PropertyKey.ExistingProjectPath);
                }
            }
        }

        /// <summary>
        /// Enter the name of the new project which will be created by copying the existing project
        /// </summary>
        public string NewProjectName
        {
            get
            {
                return _newProjectName;
            }
            set
            {
                if (_newProjectName != value)
                {
                    _newProjectName = value;
                    Notify(PropertyKey.NewProjectName);
                }
            }
        }

        /// <summary>
        /// Select the folder where the new project will be created
        /// </summary>
        public string NewProjectLocation
        {
            get
            {
                return _newProjectLocation;
            }
            set
            {
                if (_newProjectLocation != value)
                {
                    _newProjectLocation = value;
                    Notify(PropertyKey.NewProjectLocation);
                }
            }
        }

        /// <summary>
        /// If true, then use the selected project as template
        /// </summary>
        public bool UseSelectedProjectAsTemplate
        {
            get
            {
                // Stored directly in the configuration object, so a later SaveConfigurations
                // persists it.
                return _configs.UseSelectedProjectAsTemplate;
            }

            set
            {
                if (_configs.UseSelectedProjectAsTemplate != value)
                {
                    _configs.UseSelectedProjectAsTemplate = value;
                    Notify(PropertyKey.UseSelectedProjectAsTemplate);
                }
            }
        }

        public bool IsValidData
        {
            get
            {
                return _existingProjectPathValid && _newProjectNameValid && _newProjectLocationValid;
            }
        }

        public string this[string name]
        {
            get
            {
                string errMessage = null;

                if (PropertyKey.ExistingProjectPath == name)
                {
                    if (string.IsNullOrEmpty(ExistingProjectPath))
                    {
                        errMessage = Resources.StringResource.FieldEmptyError;
                    }
                    else if (!IsValidSystemPath(ExistingProjectPath))
                    {
                        errMessage = Resources.StringResource.InvalidSystemPathError;
                    }
                    else if (!IsValidProjectPath(ExistingProjectPath))
                    {
                        errMessage = Resources.StringResource.SourceProjectNotExistError;
                    }

                    _existingProjectPathValid = (null == errMessage);
                }
                else if (PropertyKey.NewProjectName == name)
                {
                    // The name's checks use the combined target path, so a bad location can also
                    // fail the name. The LISP duplicate-name call runs only after the cheaper
                    // checks pass.
                    if (string.IsNullOrEmpty(NewProjectName))
                    {
                        errMessage = Resources.StringResource.FieldEmptyError;
                    }
                    else if (!IsValidSystemPathTargetProject())
                    {
                        errMessage = Resources.StringResource.InvalidSystemPathError;
                    }
                    else if (IsSourceAndTargetProjectIdentical())
                    {
                        errMessage = Resources.StringResource.CopyItselfError;
                    }
                    else if (IsProjectSameNameAsExisting())
                    {
                        errMessage = Resources.StringResource.ExistingProjectNameError;
                    }

                    _newProjectNameValid = (null == errMessage);
                }
                else if (PropertyKey.NewProjectLocation == name)
                {
                    // The location skips the duplicate-name LISP check, which runs only for the
                    // name field.
                    if (string.IsNullOrEmpty(NewProjectLocation))
                    {
                        errMessage = Resources.StringResource.FieldEmptyError;
                    }
                    else if (!IsValidSystemPathTargetProject())
                    {
                        errMessage = Resources.StringResource.InvalidSystemPathError;
                    }
                    else if (IsSourceAndTargetProjectIdentical())
                    {
                        errMessage = Resources.StringResource.CopyItselfError;
                    }

                    _newProjectLocationValid = (null == errMessage);
                }

                // Raised on every validation read, so anything bound to IsValidData re-reads it
                // after each field's flag changes.
                Notify(PropertyKey.IsValidData);
                return errMessage;
            }
        }

        /// <summary>
        /// No object-level error exists; every message is reported per field.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Persisted settings for the dialog. Only the template option is stored, and it defaults
        /// to true.
        /// </summary>
        public class CopyProjectConfig : PersistentObjectBase
        {
            bool _useSelectedProjectAsTemplate = true;

            public bool UseSelectedProjectAsTemplate
            {
                get
                {
                    return _useSelectedProjectAsTemplate;
                }

                set
                {
                    _useSelectedProjectAsTemplate = value;
                }
            }

            protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
            {
                // ReadElementString reads the element's text and moves past it. Convert.ToBoolean
                // accepts True or False in any case and throws on other text.
                _useSelectedProjectAsTemplate = Convert.ToBoolean(reader.ReadElementString("UseSelectedProjectAsTemplate"));
                reader.Read();
                return true;
            }

            protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
            {
                // Convert.ToString writes True or False, the form that OnXmlIn reads back.
                writer.WriteElementString("UseSelectedProjectAsTemplate", Convert.ToString(_useSelectedProjectAsTemplate));

                return true;
            }
        }
    }
}
