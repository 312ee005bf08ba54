/*
 * Runs the validation stage of an ECLASS import as a background task. It checks AutoCAD Electrical
 * directories and catalogs, and the Inventor library when Inventor is installed. It then unpacks
 * zip archives under the chosen folder, optionally preprocesses STP/DWG content, pre-validates DWG
 * files on the UI thread, and validates every XML file found, writing one report per file. Phase,
 * status text and a 0–100 Progress are updated partly through posts to the captured UI
 * SynchronizationContext and partly straight from the worker thread. A per-run
 * CancellationTokenSource links the Cancel command to checks between steps. A run ends with
 * IsValidationCompleted, which raises OnStageFinished, or with OnStageAborted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Constants;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Common.Helpers;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Models.Preprocessor;
using Autodesk.Electrical.Eclass.Importer.Utils;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using Microsoft.Win32;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Autodesk.Electrical.Eclass.UI.ViewModels
{
    /// <summary>
    /// ImportValidationProgress Page view model
    /// </summary>
    internal class ImportValidationProgressViewModel : StageViewModelBase
    {
        /// <summary>
        /// Static, so every instance shares it. Each constructor call refreshes it from
        /// EclassImporter, and ValidateTargetDirectories and ImportValidation.ValidateXMLData read
        /// it.
        /// </summary>
        private static bool isInventorInstalled;
        private string _validationStatus;
        private string _validationProgressTitle;
        private string _currentPhase;
        private DelegateCommand cancelCommand;
        /// <summary>
        /// Replaced by a new source on each ValidateData call. Stays null until the first run,
        /// which is why the Cancel command uses a null-conditional call.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Gets the path of each catalog database found by ValidatePathToCatalogDB and
        /// ValidatePathToFootprintDB. OnStageStarted does not clear it, so repeated runs append
        /// again.
        /// </summary>
        private readonly List<string> catlogPaths = new List<string>();
        /// <summary>
        /// Backing value for Progress, kept between 0 and 100 by its setter.
        /// </summary>
        private double _validationProgress = 0;
        private bool isValidationCompleted = false;
        private bool isCancelInProgress = false;
        /// <summary>
        /// Holds the writer for the file currently being validated. It is a field so that
        /// FillSuccessReport and the catch block in ValidateComponetXML can write to the same
        /// report.
        /// </summary>
        private ReportWriter _reportWriter = null;

        /// <summary>
        /// StringBuilder for errors
        /// </summary>
        public StringBuilder Errors { get; set; } = new StringBuilder();

        /// <summary>
        /// Constructor
        /// </summary>
        public ImportValidationProgressViewModel(ImportSettings settings)
        {
            EclassFiles = new List<EclassFileInfo>();

            Settings = settings;
            // Progress<double> captures the SynchronizationContext current at construction, so
            // reports made through it are raised there and relayed into Progress by
            // OnProgressChanged.
            ProgressReporter = new Progress<double>();
            ProgressReporter.ProgressChanged += OnProgressChanged;
            isInventorInstalled = EclassImporter.IsInventorInstalled;
            catlogPaths = new List<string>();
        }

        /// <summary>
        /// Validation progress
        /// </summary>
        public double Progress
        {
            get => _validationProgress;
            private set
            {
                // A change notification fires only when the whole-number part rises. For example,
                // 5.4 to 5.9 is silent and 5.9 to 6.1 notifies. A lower value, such as resetting
                // to 0 after 3, is stored but raises no notification.
                int old = (int)_validationProgress;
                if (value < 100)
                {
                    _validationProgress = value;
                    if (((int)_validationProgress) - old > 0) OnPropertyChanged(nameof(Progress));
                }
                else
                {
                    // Any value of 100 or more is clamped to 100 and always notifies, so the bar
                    // ends exactly full.
                    _validationProgress = 100;
                    // This class overrides only the getter, so this assignment goes to the
                    // inherited setter. Reading Completed here still returns
                    // IsValidationCompleted.
                    Completed = true;
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        /// <summary>
        /// Current validation status
        /// </summary>
        public string ValidationStatus
        {
            get => _validationStatus;
            private set => SetProperty(ref _validationStatus, value);
        }

        /// <summary>
        /// gets the current phase, Validation or Preprocessing
        /// </summary>
        public string CurrentPhase
        {
            get => _currentPhase;
            private set => SetProperty(ref _currentPhase, value);
        }

        public string ValidationProgressTitle
        {
            get => _validationProgressTitle;
            set => SetProperty(ref _validationProgressTitle, value);
        }

        public List<EclassFileInfo> EclassFiles { get; }

        /// <summary>The stage's cancellation, which its Cancel command sets.</summary>
        public CancellationToken CancellationToken => cancellationTokenSource.Token;
        public Progress<double> ProgressReporter { get; private set; }

        /// <summary>
        /// Stage completed status
        /// </summary>
        public override bool Completed
        {
            get
            {
                // The stage is complete exactly when IsValidationCompleted is true. If reading it
                // throws, the error is logged and the stage is reported as not complete.
                try
                {
                    return IsValidationCompleted;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Completed is modified when IsValidationCompleted is updated
        /// </summary>
        public bool IsValidationCompleted
        {
            get => isValidationCompleted;
            set
            {
                // SetProperty's result gates the extra work, so assigning the same value twice
                // neither re-notifies Completed nor raises OnStageFinished a second time. Only a
                // change to true finishes the stage.
                if (SetProperty(ref isValidationCompleted, value))
                {
                    OnPropertyChanged(nameof(Completed));
                    if (value)
                    {
                        OnStageFinished();
                    }
                }
            }
        }

        /// <summary>
        /// Import settings
        /// </summary>
        public ImportSettings Settings { get; }

        /// <summary>
        /// Created once and cached. Cancelling needs a Yes in the confirmation dialog; answering No
        /// leaves the running validation untouched.
        /// </summary>
        public DelegateCommand CancelCommand =>
            cancelCommand ?? (cancelCommand = new DelegateCommand(() =>
            {
                Logger.Info("Cancel command initiated during validation.");
                // True only while the confirmation dialog is open, and reset after it closes
                // whatever the answer.
                isCancelInProgress = true;
                var result = DialogProvider.ShowWarningMessage(Resources.CONFIRM_VALIDATION_CANCEL_MESSAGE, Resources.VALIDATION_CANCEL_TITLE, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    Logger.Info("Validation process was canceled by user.");
                    // Cancelling does not stop the worker at once. It stops at its next token
                    // check, and because the abort is raised here, the worker's cancel paths leave
                    // IsValidationCompleted false.
                    cancellationTokenSource?.Cancel();
                    OnStageAborted();
                }
                isCancelInProgress = false;
            }));

        /// <summary>
        /// Invoked when stage started
        /// </summary>
        public override bool OnStageStarted()
        {
            Logger.Info("Import validation stage started.");
            // Clears the results of any earlier run, and sets IsValidationCompleted to false
            // before the worker starts, so a completion left from a previous run cannot show
            // through.
            Errors = new StringBuilder();
            EclassFiles.Clear();
            Progress = 0;
            IsValidationCompleted = false;
            // ValidateData only schedules the background task, so this method returns true while
            // validation is still running.
            ValidateData();
            return true;
        }

        /// <summary>
        /// Extracts path to catalog folders from the registry
        /// </summary>
        private static string GetPathToCatalogsFolder()
        {
            // Builds the AutoCAD Electrical catalogs folder from the registry. A missing or
            // nonexistent documents folder falls back to the user's Documents plus
            // FileConstants.AeDocumentsFolderName.
            string documentsFolderPath = Registry.GetValue(
                                          FileConstants.CatalogsPathKey,
                                          "RoamingUserMyDocsAcadeFolder", null) as string;

            string locale = Registry.GetValue(FileConstants.LocaleKey, "LastLaunchedLanguage", null) as string;
            if (string.IsNullOrWhiteSpace(locale))
            {
                // With no last-launched language recorded, the locale subfolder defaults to en-US.
                locale = "en-US";
            }

            if (string.IsNullOrWhiteSpace(documentsFolderPath) || !Directory.Exists(documentsFolderPath))
            {
                documentsFolderPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    FileConstants.AeDocumentsFolderName);
            }

            // For example, documents folder D and locale en-US give D\AeData\en-US\Catalogs.
            return Path.Combine(Path.Combine(documentsFolderPath, "AeData", locale), "Catalogs");
        }

        /// <summary>
        /// Validates that the folder is present
        /// </summary>
        private static bool ValidatePathToInventorLib()
        {
            try
            {
                // Without a detected Inventor version there is no registry key to read, so the
                // check fails at once.
                if (string.IsNullOrEmpty(EclassImporter.InventorLatestVersionInstalled))
                {
                    return false;
                }

                // The version string becomes the last segment of the Inventor registry key under
                // HKEY_LOCAL_MACHINE.
                string keyPath = Path.Combine("HKEY_LOCAL_MACHINE\\SOFTWARE\\Autodesk\\Inventor", EclassImporter.InventorLatestVersionInstalled);
                string sharedFolderPath = Registry.GetValue(keyPath, "CommonAdskInvFolder", null) as string ?? string.Empty;
                if (string.IsNullOrEmpty(sharedFolderPath))
                {
                    Logger.Error("Unable to locate Inventor Electrical Library - No value in registry found.");
                    return false;
                }

                var ipjPath = Path.Combine(sharedFolderPath, "Inventor Electrical Project.ipj");
                if (File.Exists(ipjPath))
                {
                    XDocument doc = XDocument.Load(ipjPath);
                    // Takes the first ProjectPath element in the .ipj XML that has the attribute
                    // pathtype="Library" or a PathName child equal to "Inventor Electrical
                    // Library". Its Path child is the library folder.
                    XElement elementFound = doc.Descendants("ProjectPath")
                        .FirstOrDefault(x => (string)x.Attribute("pathtype") == "Library"
                                        || (string)x.Element("PathName") == "Inventor Electrical Library");
                    string inventorLibraryPath = elementFound?.Element("Path")?.Value ?? string.Empty;

                    // A missing element or Path child yields an empty string, which
                    // Directory.Exists rejects, so it is logged as not found.
                    if (!Directory.Exists(inventorLibraryPath))
                    {
                        Logger.Error($"Unable to locate Inventor Electrical Library directory: {inventorLibraryPath}");
                        return false;
                    }
                    else
                    {
                        Logger.Info($"Inventor Electrical Library found at: {inventorLibraryPath}");
                    }
                }
                else
                {
                    Logger.Error("No value in registry found. Unable to locate Inventor Electrical Library");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Unable to locate Inventor Electrical Library due to error : {ex.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unzips all Eclass downloaded archieves
        /// </summary>
        private static void UnZipArchives(string path)
        {
            // Extracts each zip in the folder into a sibling folder named after the archive, then
            // descends into every subfolder.
            if (!Directory.Exists(path))
                return;

            string[] zipFiles = Directory.GetFiles(path, "*.zip");

            foreach (string zipFile in zipFiles)
            {
                // For example, C:\pkg\parts.zip extracts into C:\pkg\parts.
                string extractPath = Path.Combine(path, Path.GetFileNameWithoutExtension(zipFile));
                try
                {
                    ZipFileHelper.ExtractToDirectory(zipFile, extractPath, true);
                }
                catch (Exception ex)
                {
                    // A failed archive is logged and skipped, so the remaining archives are still
                    // extracted.
                    Logger.Error($"An error occurred during unziping: {ex.Message}");
                }
            }

            // Recursively go through all directories:
            string[] subDirs = Directory.GetDirectories(path);
            // Subfolders are listed only after extraction, so folders just created from archives
            // are searched too, and zips nested inside archives are unpacked as well.
            foreach (string subDir in subDirs)
            {
                UnZipArchives(subDir);
            }
        }

        /// <summary>
        /// Returns the list of Eclass files
        /// </summary>
        private static IEnumerable<EclassFileInfo> ProcessFolder(string folder)
        {
            // Gathers .xml files depth-first, putting a folder's own files before those of its
            // subfolders. The order of the result is the order in which files are validated and
            // reported.
            List<EclassFileInfo> files = new List<EclassFileInfo>();
            string[] xmlFilesFound = Directory.GetFiles(folder, "*.xml");
            foreach (var xmlfile in xmlFilesFound)
                files.Add(new EclassFileInfo(xmlfile));

            string[] subFolders = Directory.GetDirectories(folder);
            foreach (string subFolder in subFolders)
                files.AddRange(ProcessFolder(subFolder));

            return files;
        }

        /// <summary>
        /// Checks if the file is accessible
        /// </summary>
        private static bool CheckforAccessbilityofDatabase(string filePath)
        {
            // Check for read-only attribute
            FileInfo fileInfo = new FileInfo(filePath);
            // Treats a database as inaccessible if it is read-only, or if a lock file with the
            // same base name and an .ldb extension sits beside it.
            if (fileInfo.IsReadOnly)
            {
                //Read-Only
                return false;
            }
            else
            {
                // Check for the LDB file
                string directory = Path.GetDirectoryName(filePath) ?? throw new NullReferenceException();

                // For example, C:\cat\default_cat.mdb is checked against C:\cat\default_cat.ldb.
                string ldbFile = Path.Combine(directory, Path.GetFileNameWithoutExtension(filePath) + ".ldb");

                return !File.Exists(ldbFile);
            }
        }

        /// <summary>
        /// Checks if the default catalog exsist and is not exclusivly locked
        /// </summary>
        private bool ValidatePathToCatalogDB()
        {
            // Only checks that the file exists. A missing catalog adds a user-facing line to
            // Errors, and a found one is recorded in catlogPaths.
            string catalogPath = Path.Combine(GetPathToCatalogsFolder(), "default_cat.mdb");

            if (!File.Exists(catalogPath))
            {
                Errors.AppendLine(string.Format(Resources.VALIDATION_ERRORS_PATH_NOT_FOUND_FORMAT, catalogPath));
                Logger.Error($"Default catalog could not be located. {catalogPath}");
                return false;
            }
            else
            {
                catlogPaths.Add(catalogPath);
                Logger.Info($"Default catalog located at {catalogPath}");
            }
            return true;
        }

        /// <summary>
        /// Checks if the footrpint catalog exsist, that is required for the validation of 2D drawing files
        /// </summary>
        private bool ValidatePathToFootprintDB()
        {
            // Same check as ValidatePathToCatalogDB, for footprint_lookup.mdb in the same catalogs
            // folder.
            string catalogPath = Path.Combine(GetPathToCatalogsFolder(), "footprint_lookup.mdb");

            if (!File.Exists(catalogPath))
            {
                Errors.AppendLine(string.Format(Resources.VALIDATION_ERRORS_PATH_NOT_FOUND_FORMAT, catalogPath));
                Logger.Error($"Footprint catalog could not be located. {catalogPath}");
                return false;
            }
            else
            {
                catlogPaths.Add(catalogPath);
                Logger.Info($"Footprint catalog located at: {catalogPath}");
            }
            return true;
        }

        /// <summary>
        /// Checks if the footprits folder is accessible
        /// </summary>
        private bool ValidatePathToPanelsFolder()
        {
            //get sharedSymbolValue object
            object sharedSymbolValue = Registry.GetValue(FileConstants.PanelsPathKey, "SharedSymbol", null);

            // SharedSymbol may be stored as a DWORD or as the string "0" or "1". Any other form
            // leaves this null.
            int? sharedSymbol = null;

            // Handle RegistryValueKind.DWord directly
            if (sharedSymbolValue is int dwordValue)
            {
                sharedSymbol = dwordValue;
            }
            else if (sharedSymbolValue is string strValue && (strValue == "0" || strValue == "1"))
            {
                sharedSymbol = int.Parse(strValue);
            }

            // Only a value of 0 selects PublicAeFolder. A value of 1, a missing value or an
            // unrecognised value all select PublicAeLibsFolder.
            string? footprintsPath = Registry.GetValue(FileConstants.PanelsPathKey,
                                                       sharedSymbol == 0 ? "PublicAeFolder" : "PublicAeLibsFolder",
                                                       null) as string;

            if (string.IsNullOrWhiteSpace(footprintsPath) || !Directory.Exists(footprintsPath))
            {
                footprintsPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                    FileConstants.AePublicFoldersPath);
            }

            // For example, with SharedSymbol 1 and PublicAeLibsFolder set to P, the folder checked
            // first is P\Libs.
            footprintsPath = Path.Combine(footprintsPath, "Libs");

            if (!Directory.Exists(footprintsPath))
            {
                // Second attempt: the raw PublicAeLibsFolder value without the Libs suffix. If
                // that value is missing too, Directory.Exists returns false and the check fails.
                footprintsPath = Registry.GetValue(FileConstants.PanelsPathKey, "PublicAeLibsFolder", null) as string;

                if (!Directory.Exists(footprintsPath))
                {
                    Errors.AppendLine(string.Format(Resources.VALIDATION_ERRORS_PATH_NOT_FOUND_FORMAT, footprintsPath));
                    Logger.Error($"Unable to locate fooprints directory: {footprintsPath}");
                    return false;
                }
            }

            Logger.Info($"Fooprints directory located at: {footprintsPath}");

            return true;
        }

        /// <summary>
        /// Validates if the databases in AutoCAD Electrical are accessible
        /// </summary>
        private bool ValidateTargetDirectories()
        {
            try
            {
                if (isInventorInstalled)
                {
                    // The return value is discarded, so a missing Inventor library is only logged
                    // and does not fail directory validation.
                    ValidatePathToInventorLib();                   
                }
                else
                {
                    Logger.Warning("Inventor is not installed on the system.");
                }

                // The && stops at the first failure, so only the first missing item reaches
                // Errors. Mapping files are initialised only after all three checks pass.
                if (ValidatePathToCatalogDB() && ValidatePathToFootprintDB() && ValidatePathToPanelsFolder())
                {
                    EclassImporter.InitializeMappingFiles();
                    return true;
                }

                // This runs on the worker thread started by ValidateData, so the dialog is raised
                // from that thread.
                DialogProvider.ShowErrorMessage(Resources.VALIDATION_ERROR_VITAL_DIRECTORIES,
                    Resources.ERROR_MESSAGE_CAPTION);
                return false;

            }
            catch (EclassImportException ex)
            {
                var userMessage = ex.GetUserMessage();
                DialogProvider.ShowErrorMessage(userMessage.Message, userMessage.Caption);
                return false;
            }
            catch (Exception ex)
            {
                // Unlike an EclassImportException, any other exception is only logged with no
                // dialog, and the method falls through to return false.
                Logger.Error(ex, "Unable to validate target AutoCAD directories.");
            }
            return false;
        }


        /// <summary>
        /// Validates the unzipped Eclass data.
        /// </summary>
        private void ValidateData()
        {
            // Captured before Task.Run because the pool thread has no UI context. Every later UI
            // update in this method is posted back through it.
            var uiContext = SynchronizationContext.Current;

            // A fresh source per run, so a cancellation from an earlier run does not affect this
            // one.
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;

            // Passing the token to Task.Run means the work never starts if cancellation is already
            // requested.
            Task.Run(async () =>
            {
                try
                {
                    uiContext?.Post(_ =>
                    {
                        CurrentPhase = Resources.VALIDATION_PHASE_VALIDATION;
                        ValidationStatus = Resources.VALIDATION_STATUS_VALIDATING_DIRECTORIES;
                        Progress = 1;
                    }, null);

                    // A failure here aborts the stage instead of completing it, so no report is
                    // produced.
                    if (!ValidateTargetDirectories())
                    {
                        uiContext?.Post(_ => OnStageAborted(), null);
                        return;
                    }

                    // Check cancellation after directory validation
                    if (token.IsCancellationRequested)
                    {
                        // Returns without setting a completion state, because the Cancel command
                        // has already raised OnStageAborted.
                        Logger.Info("Import validation canceled during directory validation.");
                        return;
                    }

                    uiContext?.Post(_ =>
                    {
                        ValidationStatus = Resources.VALIDATION_STATUS_EXTRACTING_ARCHIVES;
                        Progress = 3;
                    }, null);

                    // Unpacks in place under the chosen folder, so later searches see the
                    // extracted content.
                    UnZipArchives(Settings.EclassFilePath);

                    // Check cancellation after archive extraction
                    if (token.IsCancellationRequested)
                    {
                        Logger.Info("Import validation canceled during archive extraction.");
                        return;
                    }

                    // Check if preprocessing is needed (if any preprocessing options are selected)
                    bool needsPreprocessing = Settings.ContainsStp || Settings.ContainsDwgMm || Settings.ContainsDwgInch;

                    // Preprocessing runs only when at least one STP or DWG option is set, which
                    // also guarantees RunPreprocessingAsync at least one step.
                    if (needsPreprocessing)
                    {
                        uiContext.Post(_ =>
                        {
                            CurrentPhase = Resources.VALIDATION_PHASE_PREPROCESSING;
                        }, null);
                        
                        // ConfigureAwait(false) keeps the rest of this method on pool threads, so
                        // all later UI work still has to go through uiContext.
                        bool preprocessingSuccess = await RunPreprocessingAsync(token, uiContext).ConfigureAwait(false);
                        
                        // Check if preprocessing failed or was canceled
                        if (!preprocessingSuccess || token.IsCancellationRequested)
                        {
                            // Only a real failure adds the generic preprocessing error; a
                            // cancellation adds none.
                            if (!token.IsCancellationRequested)
                            {
                                Errors.AppendLine(Resources.ERROR_PREPROCESSING_FAILED);
                            }
                            uiContext.Post(_ => CurrentPhase = null, null);
                            // The lambda reads the token when it runs on the UI thread, not when
                            // it is posted. A failure then completes the stage so the errors can
                            // be shown, while a cancel leaves it incomplete.
                            uiContext.Post(_ => IsValidationCompleted = !token.IsCancellationRequested, null);
                            return;
                        }
                    }

                    // Pre-validate .dwg files on the UI thread.
                    Dictionary<string, (bool IsValid, string Warnings)>? dwgValidationCache = null;
                    // Lets the worker block until the posted DWG pre-validation has finished on
                    // the UI thread and receive its outcome.
                    var prevalidateCompleted = new TaskCompletionSource<bool>();
                    uiContext.Post(_ =>
                    {
                        // If cancellation arrives before this runs, the worker is released at once
                        // and the cache stays null.
                        if (token.IsCancellationRequested) { prevalidateCompleted.SetResult(false); return; }

                        ValidationStatus = Resources.VALIDATION_STATUS_PREVALIDATING_DWG;
                        OnPropertyChanged(nameof(ValidationStatus));

                        try
                        {
                            // The cache is a captured local shared with the worker. It is written
                            // here on the UI thread and read by the worker after the wait, keyed
                            // by path with a validity flag and warning text.
                            dwgValidationCache = ImportValidation.PreValidateDWGFiles(
                                Settings.EclassFilePath,
                                progressMessage => { ValidationStatus = progressMessage; OnPropertyChanged(nameof(ValidationStatus)); });
                        }
                        catch (Exception ex)
                        {
                            // If PreValidateDWGFiles throws, the exception is handed to the worker,
                            // which rethrows it from the wait below.
                            prevalidateCompleted.TrySetException(ex);
                            return;
                        }

                        prevalidateCompleted.SetResult(true);
                    }, null);
                    // Blocking is possible because this is a pool thread. A failure passed to
                    // TrySetException is thrown here and handled by the outer catch.
                    prevalidateCompleted.Task.GetAwaiter().GetResult();

                    // A null cache without cancellation, for example when pre-validation returns
                    // null, still completes the stage with IsValidationCompleted set to true.
                    if (token.IsCancellationRequested || dwgValidationCache == null)
                    {
                        uiContext.Post(_ => CurrentPhase = null, null);
                        uiContext.Post(_ => IsValidationCompleted = !token.IsCancellationRequested, null);
                        return;
                    }

                    uiContext?.Post(_ =>
                    {
                        CurrentPhase = Resources.VALIDATION_PHASE_VALIDATION;
                        ValidationStatus = Resources.VALIDATION_STATUS_SEARCHING_FILES;
                        Progress = 5;
                    }, null);

                    // Search for and process ECLASS files
                    SearchForEclassFiles();

                    // Finding no XML files is a reportable result rather than an abort: the stage
                    // completes with this message in Errors.
                    if (EclassFiles.Count == 0)
                    {
                        Errors.AppendLine(Resources.VALIDATION_ERRORS_NO_XML_FOUND);
                        uiContext.Post(_ => CurrentPhase = null, null);
                        uiContext.Post(_ => IsValidationCompleted = true, null);
                        return;
                    }

                    // Validate found files with progress tracking
                    // Progress placement: 50-100% after preprocessing, 5-100% otherwise.
                    int validationProgressStart = needsPreprocessing ? 50 : 5;
                    double validationProgressEnd = needsPreprocessing ? 50.0 : 95.0;
                    int totalFiles = EclassFiles.Count;
                    // Each file advances the bar by an equal share. With preprocessing and 10
                    // files the bar goes from 50 by 5 per file to 100; without it, 10 files go
                    // from 5 by 9.5 per file to 100. The zero-file case has already returned
                    // above.
                    double progressPerValidationStep = totalFiles > 0 ? validationProgressEnd / totalFiles : 0;
                    int validationStepsDone = 0;

                    Logger.Info($"Starting validation for {totalFiles} files");

                    var progressReporter = new Action(() =>
                    {
                        if (token.IsCancellationRequested) return;
                        // Runs on the worker thread after each file. Math.Min caps rounding
                        // overshoot at 100, and reaching 100 takes the Progress setter's clamped
                        // path.
                        Progress = Math.Min(100, validationProgressStart + (++validationStepsDone) * progressPerValidationStep);
                        OnPropertyChanged(nameof(Progress));
                    });

                    // A false result means cancellation or an EclassImportException that has
                    // already been reported. Any other exception propagates to the catch below.
                    var validationResult = ValidateComponetXML(progressReporter, token, dwgValidationCache, uiContext);

                    if (!validationResult || token.IsCancellationRequested)
                    {
                        uiContext.Post(_ => CurrentPhase = null, null);
                        uiContext.Post(_ => IsValidationCompleted = !token.IsCancellationRequested, null);
                        return;
                    }

                    if (token.IsCancellationRequested)
                    {
                        Logger.Info("Import validation canceled.");
                        uiContext.Post(_ => CurrentPhase = null, null);
                        uiContext.Post(_ => IsValidationCompleted = false, null);
                        return;
                    }

                    // The DWG cache is released only on full success; the early returns above
                    // leave it in place.
                    ImportValidation.ClearDwgValidationCache();
                    uiContext.Post(_ => CurrentPhase = null, null);
                    uiContext.Post(_ => IsValidationCompleted = true, null);
                    Logger.Info("Import validation completed.");
                }
                catch (Exception ex)
                {
                    // Any unexpected error still completes the stage, not aborts it, so the
                    // message added to Errors reaches the user.
                    Logger.Error(ex, "Error during validation process");
                    Errors.AppendLine(string.Format(Resources.ERROR_VALIDATION_FAILED_FORMAT, ex.Message));
                    uiContext.Post(_ => CurrentPhase = null, null);
                    uiContext.Post(_ => IsValidationCompleted = true, null);
                }
            }, token);
        }

        /// <summary>
        /// Validates the downloaded Eclass data.
        /// </summary>
        private bool ValidateComponetXML(Action progressReporter, CancellationToken cancelToken, Dictionary<string, (bool IsValid, string Warnings)> dwgCache, SynchronizationContext? uiContext = null)
        {
            // Validates the files one at a time. Each file gets its own report opened through a
            // using block, and progressReporter is called once per file that finishes.
            try
            {
                Logger.Info($"Validating {EclassFiles.Count} Eclass files");

                foreach (var file in EclassFiles)
                {
                    // The report location is derived from the package root, the XML file's path
                    // and the validation reports subfolder.
                    file.ValidationReportPath = ReportWriter.GetReportFilePathForFile(Settings.EclassFilePath, file.FilePath, FileConstants.PathToValidationReports);

                    // Note: The Validation Report will be WAY more detailed than the Import Report
                    // because users won't have the option to review and edit part templates
                    // or descriptions at the validation stage of the import process.
                    using (var writer =_reportWriter = new ReportWriter(file.ValidationReportPath))
                    {
                        // Checked after the report is opened, so the file being processed gets a
                        // cancellation line in its report.
                        if (cancelToken.IsCancellationRequested)
                        {
                            _reportWriter?.WriteText(Resources.VALIDATION_REPORT_VALIDATION_CANCELED);
                            Logger.Info("Import validation canceled.");
                            return false;
                        }

                        _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_FILE_VALIDATION_STARTED_FORMAT, file.FilePath));
                        _reportWriter?.WriteText(string.Empty);

                        Logger.Info($"Validating XML for eclass file {file.FilePath}");
                        // display the eclass file name
                        ValidationStatus = string.Format(Resources.VALIDATE_PROGRESS_STRING, Path.GetFileName(file.FilePath));

                        // validate eclass file
                        bool validXML = ImportValidation.ValidateXMLData(file, cancelToken, isInventorInstalled, dwgCache, uiContext);

                        // Invalid files are reported and counted toward progress but do not stop
                        // the loop; only an EclassImportException or cancellation ends it early.
                        if (validXML)
                        {
                            FillSuccessReport(file);
                            Logger.Info($"Validation completed for file {Path.GetFileName(file.FilePath)}");
                        }
                        else
                        {
                            // File-level errors are written only when present, followed by the
                            // invalid marker and the log file location.
                            if (!string.IsNullOrEmpty(file.Errors)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_ERROR_FORMAT, file.Errors));
                            _reportWriter?.WriteText(Resources.VALIDATION_REPORT_XML_INVALID);
                            _reportWriter?.WriteText(string.Format(Resources.REPORT_SEE_LOG_FORMAT, Logger.LogFile));
                            Logger.Info($"Validation failed for file {Path.GetFileName(file.FilePath)}");
                        }
                    }

                    // Called after the using block has disposed the writer, so progress advances
                    // only once a file's report is closed.
                    progressReporter();
                }

                return true;
            }
            catch (EclassImportException ex)
            {
                // The exception's user message feeds both the report lines below and the dialog.
                var userMessage = ex.GetUserMessage();

                Logger.Error(ex);
                
                // Write error to validation report if it's still open
                try
                {
                    // The raw exception message is added as detail only when it is non-blank and
                    // differs from the user message. Any exception from these writes is swallowed
                    // so that the dialog is still shown.
                    _reportWriter?.WriteText($"{userMessage.Caption}: {userMessage.Message}");
                    if (!string.IsNullOrWhiteSpace(ex.Message) && !string.Equals(ex.Message, userMessage.Message, StringComparison.Ordinal))
                    {
                        _reportWriter?.WriteText(string.Format(Resources.REPORT_DETAILS_FORMAT, ex.Message));
                    }
                    _reportWriter?.WriteText(string.Format(Resources.REPORT_SEE_LOG_FORMAT, Logger.LogFile));
                }
                catch { }
                
                // Shown from the worker thread. Returning false leads ValidateData to complete the
                // stage, or leave it incomplete if cancellation was requested.
                DialogProvider.ShowErrorMessage(userMessage.Message, userMessage.Caption);
                return false;
            }
        }

        /// <summary>
        /// Writes the validation success report.
        /// </summary>
        private void FillSuccessReport(EclassFileInfo file)
        {
            // Writes one block per component, then file totals, all into the writer currently held
            // in _reportWriter.
            foreach (var component in file.Components)
            {
                // DbPIDNumber identifies the component when set; otherwise UniquePIDNumber is
                // used.
                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_COMPONENT_FORMAT, component.DbPIDNumber ?? component.UniquePIDNumber));
                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_ECLASS_VERSION_FORMAT, component.EclassVersion));

                // Each file kind (2D, 2D metric, 3D) writes its path and errors only when
                // non-empty, but always writes its state line.
                if (!string.IsNullOrEmpty(component.FootprintPath)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_PATH_FORMAT, component.FootprintPath));
                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_STATE_FORMAT, EnumHelper.ToString(component.FootprintValidationStatus)));
                if (!string.IsNullOrEmpty(component.FootprintFileErrors)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_ERRORS_FORMAT, component.FootprintFileErrors));

                if (!string.IsNullOrEmpty(component.FootprintPath_mm)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_METRIC_PATH_FORMAT, component.FootprintPath_mm));
                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_METRIC_STATE_FORMAT, EnumHelper.ToString(component.FootprintMmValidationStatus)));
                if (!string.IsNullOrEmpty(component.FootprintMmFileErrors)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_2D_FILE_METRIC_ERRORS_FORMAT, component.FootprintMmFileErrors));

                if (!string.IsNullOrEmpty(component.PartFilePath)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_3D_FILE_PATH_FORMAT, component.PartFilePath));
                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_3D_FILE_STATE_FORMAT, EnumHelper.ToString(component.PartValidationStatus)));
                if (!string.IsNullOrEmpty(component.PartFileErrors)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_3D_FILE_ERRORS_FORMAT, component.PartFileErrors));

                _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_COMPONENT_STATE_FORMAT, EnumHelper.ToString(component.Status)));
                if (!string.IsNullOrEmpty(component.Errors)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_COMPONENT_ERROS_FORMAT, component.Errors));
                if (!string.IsNullOrEmpty(component.Warnings)) _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_COMPONENT_WARNINGS_FORMAT, component.Warnings));

                _reportWriter?.WriteText(string.Empty);
            }

            _reportWriter?.WriteText(Resources.VALIDATION_REPORT_XML_VALID);
            _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_FILE_COMPONENTS_COUNT, file.Components.Count));
            // Counts only components whose status is Success. For example, 4 components with 3
            // successes report 4 and 3.
            _reportWriter?.WriteText(string.Format(Resources.VALIDATION_REPORT_FILE_VALID_COMPONENTS_COUNT, file.Components.Where(m => m.Status == Autodesk.Electrical.Eclass.Common.Enums.ValidationStatus.Success).Count()));
            _reportWriter?.WriteText(string.Empty);
        }

        /// <summary>
        /// Adds all eclass files to the ImportSettings.EclassFileInfo collection.
        /// </summary>
        private void SearchForEclassFiles()
        {
            // With no folder set, nothing is added, and ValidateData then reports that no XML was
            // found.
            if (string.IsNullOrEmpty(Settings.EclassFilePath)) return;

            Logger.Info("Searching for ECLASS files in folder: " + Settings.EclassFilePath);
            // ProcessFolder throws if the folder does not exist; ValidateData's catch turns that
            // into an error entry.
            EclassFiles.AddRange(ProcessFolder(Settings.EclassFilePath));
        }


        /// <summary>
        /// Handler for progress change
        /// </summary>
        private void OnProgressChanged(object sender, double e)
        {
            // Relays reports from ProgressReporter into Progress, so they follow the same clamp
            // and notification rules.
            Progress = e;
        }


        /// <summary>
        /// Runs preprocessing operations (stp file generation, dwg area calculations) before validation
        /// </summary>
        private async Task<bool> RunPreprocessingAsync(CancellationToken cancellationToken, SynchronizationContext uiContext)
        {
            try
            {
                Logger.Info($"Starting preprocessing for folder: {Settings.EclassFilePath}");
                // Runs on the worker thread, so these assignments raise change notifications from
                // there. Resetting Progress to 0 from 1 or 3 stores the value without notifying.
                ValidationStatus = Resources.VALIDATION_STATUS_PREPROCESSING_STARTING;
                Progress = 0;

                // Create preprocessor instance
                var preprocessor = new EclassPreprocessor();

                // Subscribe to progress updates
                preprocessor.ProgressUpdated += (message) =>
                {
                    // Messages that arrive after cancellation are ignored, so a cancel status is
                    // not overwritten.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        ValidationStatus = message;
                        Logger.Info($"Preprocessor: {message}");
                    }
                };

                // Step 1: Validate AutoCAD installation (2% progress)
                ValidationStatus = Resources.VALIDATION_STATUS_VALIDATING_AUTOCAD;
                Progress = 2;
                // The delay takes the token, so a cancellation here throws
                // OperationCanceledException and ends in the cancel catch below.
                await Task.Delay(100, cancellationToken).ConfigureAwait(false);

                if (cancellationToken.IsCancellationRequested)
                    return false;

                // An AutoCAD installation that fails validation stops preprocessing with a
                // specific error added to Errors.
                bool isAutocadValid = preprocessor.ValidateAutocadInstallation();
                if (!isAutocadValid)
                {
                    string errorMsg = Resources.ERROR_AUTOCAD_VALIDATION_FAILED;
                    Errors.AppendLine(errorMsg);
                    Logger.Error(errorMsg);
                    return false;
                }

                // Step 2: Process the eclass package (copy to root package folder) (10% progress)
                Progress = 5;
                ValidationStatus = Resources.VALIDATION_STATUS_PROCESSING_ECLASS_PACKAGE;
                Progress = 7;
                await Task.Delay(100, cancellationToken).ConfigureAwait(false);

                if (cancellationToken.IsCancellationRequested)
                    return false;

                // The processed path is used only by the steps in this method. ValidateData's
                // later stages keep using Settings.EclassFilePath.
                string? processedPath = preprocessor.ProcessEclassPackagePath(Settings.EclassFilePath, true, cancellationToken);

                if (string.IsNullOrEmpty(processedPath))
                {
                    string errorMsg = Resources.ERROR_ECLASS_PACKAGE_PROCESSING_FAILED;
                    Errors.AppendLine(errorMsg);
                    Logger.Error(errorMsg);
                    return false;
                }

                // Preprocessing fills 0–50 of the overall bar: 10 after package processing, 40
                // shared among the selected steps, then 50 when done.
                Progress = 10;

                // Use the processed path for all subsequent preprocessing operations
                string workingPath = processedPath;

                // Calculate progress increments based on number of operations (40% total for all preprocessing)
                // Since we have stp, dwg-mm, and dwg-inch, each can take up to 1/3 of the preprocessing progress
                double stepProgress = 40;
                int totalSteps = 0;
                if (Settings.ContainsStp) totalSteps++;
                if (Settings.ContainsDwgMm) totalSteps++;
                if (Settings.ContainsDwgInch) totalSteps++;

                // For example, with all three options set each step gets 40/3 ≈ 13.33. The STP
                // step starts at about 12.67 and ends at 23.33, and the inch step ends at 50. A
                // single option starts at 18 and ends at 50.
                double progressPerStep = totalSteps > 0 ? stepProgress / totalSteps : 0;
                double currentProgress = 10;

                // Step 3: Process stp files if any were found (up to 1/3 of preprocessing progress)
                if (Settings.ContainsStp)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return false;

                    ValidationStatus = Resources.VALIDATION_STATUS_PROCESSING_STP_FILES;
                    Logger.Info("Processing .stp files...");

                    // Start of STP processing
                    Progress = currentProgress + (progressPerStep * 0.2);
                    // A step is first marked started at 20% of its share; a false result from the
                    // preprocessor stops all remaining steps.
                    bool stpResult = await preprocessor.ProcessStpFilesAsync(workingPath, cancellationToken, true, uiContext).ConfigureAwait(false);

                    if (!stpResult)
                    {
                        string errorMsg = Resources.ERROR_STP_PROCESSING_FAILED;
                        Errors.AppendLine(errorMsg);
                        Logger.Error(errorMsg);
                        return false;
                    }

                    currentProgress += progressPerStep;
                    Progress = currentProgress;
                }

                // Step 4: Process dwg mm files if any were found (up to 1/3 of preprocessing progress)
                if (Settings.ContainsDwgMm)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return false;

                    ValidationStatus = Resources.VALIDATION_STATUS_PROCESSING_DWG_MM_FILES;
                    Logger.Info("Processing dwg (mm) files...");

                    // Start of DWG MM processing
                    Progress = currentProgress + (progressPerStep * 0.2);
                    bool dwgResult = await preprocessor.CreateInchDwgFromMmDwgAsync(workingPath, cancellationToken, true).ConfigureAwait(false);

                    if (!dwgResult)
                    {
                        string errorMsg = Resources.ERROR_DWG_MM_CONVERSION_FAILED;
                        Errors.AppendLine(errorMsg);
                        Logger.Error(errorMsg);
                        return false;
                    }

                    currentProgress += progressPerStep;
                    Progress = currentProgress;
                }

                // Step 5: Process dwg inch files if any were found (up to 1/3 of preprocessing progress)
                if (Settings.ContainsDwgInch)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return false;

                    ValidationStatus = Resources.VALIDATION_STATUS_PROCESSING_DWG_INCH_FILES;
                    Logger.Info("Processing dwg (inch) files...");

                    // Start of DWG Inch processing
                    Progress = currentProgress + (progressPerStep * 0.2);
                    bool dwgResult = await preprocessor.CreateMmDwgFromInchDwgAsync(workingPath, cancellationToken, true).ConfigureAwait(false);

                    if (!dwgResult)
                    {
                        string errorMsg = Resources.ERROR_DWG_INCH_CONVERSION_FAILED;
                        Errors.AppendLine(errorMsg);
                        Logger.Error(errorMsg);
                        return false;
                    }

                    currentProgress += progressPerStep;
                    Progress = currentProgress;
                }

                ValidationStatus = Resources.VALIDATION_STATUS_PREPROCESSING_COMPLETED;
                // Sets 50 explicitly, so the validation phase in ValidateData starts from the same
                // point whatever steps ran.
                Progress = 50;
                Logger.Info("Preprocessing completed successfully");
                // Holds the completed status for half a second. A cancellation during this wait
                // still returns false through the cancel catch.
                await Task.Delay(500, cancellationToken).ConfigureAwait(false);

                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation adds nothing to Errors and only updates the status text, matching
                // how ValidateData leaves a canceled stage incomplete.
                Logger.Info("Preprocessing was canceled by user");
                ValidationStatus = Resources.VALIDATION_STATUS_PREPROCESSING_CANCELED;
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure is added to Errors with its message and returns false, so
                // ValidateData completes the stage and the errors are shown.
                string errorMsg = string.Format(Resources.ERROR_PREPROCESSING_FAILED_WITH_DETAILS_FORMAT, ex.Message);
                Errors.AppendLine(errorMsg);
                Logger.Error(ex, "Error during preprocessing");
                return false;
            }
        }
    }
}
