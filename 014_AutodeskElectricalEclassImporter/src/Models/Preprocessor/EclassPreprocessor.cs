using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Autodesk.Electrical.Eclass.Importer.Models.Preprocessor
{
    /// <summary>
    /// Provides methods for preprocessing Eclass packages by converting and processing file formats.
    /// </summary>
    public class EclassPreprocessor
    {
        private static readonly string AcadDwgVersion = "R26.0";
        private static readonly string ReleaseName = "2027";

        /// <summary>
        /// Character encoding used when writing AutoCAD script (.scr) files (UTF-16 LE with BOM).
        /// </summary>
        private static readonly Encoding ScriptFileEncoding = new UnicodeEncoding(bigEndian: false, byteOrderMark: true);

        /// <summary>
        /// Event triggered when progress is updated
        /// </summary>
        public event Action<string>? ProgressUpdated;

        /// <summary>
        /// Invokes DWG preprocessing on UI thread using AutoCAD based approach
        /// </summary>
        private static async Task<bool> InvokeEclassPreprocessDbx(string dwgFilePath, SynchronizationContext uiContext)
        {
            // Without a UI context there is no thread to post to, so the call fails at once
            // instead of calling the AutoCAD API from a worker thread.
            if (uiContext == null)
            {
                Logger.Error("UI context is required for AutoCAD API calls");
                return false;
            }

            try
            {
                // Post the DWG processing to the UI thread
                var tcs = new TaskCompletionSource<bool>();

                // Queues the DWG work on the UI thread, because ProcessDwg is only ever called
                // there. Every path inside the callback sets the result, so the awaiting caller
                // always gets true or false and never an exception from ProcessDwg.
                uiContext.Post(_ =>
                {
                    try
                    {
                        bool success = AceEclassPreprocessMgd.AceEclassPreprocessor.ProcessDwg(dwgFilePath);
                        tcs.TrySetResult(success);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error in UI thread DWG preprocessing for {dwgFilePath}: {ex.Message}");
                        tcs.TrySetResult(false);
                    }
                }, null);

                // The continuation does not need the UI thread; only the posted callback touches
                // the AutoCAD API.
                return await tcs.Task.ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error invoking DWG preprocessing for {dwgFilePath}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Invokes the progress updated event
        /// </summary>
        /// <param name="message">Progress message</param>
        protected virtual void OnProgressUpdated(string message)
        {
            Logger.Info($"[PROGRESS] {message}");
            ProgressUpdated?.Invoke(message);
        }

        /// <summary>
        /// Gets the AutoCAD installation directory from the Windows registry
        /// </summary>
        /// <returns>Directory path if found, empty string if not found</returns>
        private static string GetAcadInstallDir()
        {
            try
            {
                // The registry key path comes from the running host application, so the
                // installation found is the one this plug-in is loaded into.
                string keyName = HostApplicationServices.Current.MachineRegistryProductRootKey;

                using (RegistryKey? key = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (key != null)
                    {
                        string? acadLocation = key.GetValue("AcadLocation") as string;
                        // Only an existing folder is returned; any registry or IO error ends in an
                        // empty string.
                        if (acadLocation != null && !string.IsNullOrEmpty(acadLocation) && Directory.Exists(acadLocation))
                        {
                            return acadLocation;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error accessing registry: {ex.Message}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the path to the latest compatible AutoCAD executable (acad.exe) from the installation directory
        /// </summary>
        /// <returns>Full path to acad.exe if found, empty string if not found</returns>
        private static string GetLatestAcadPath()
        {
            string installDir = GetAcadInstallDir();
            if (string.IsNullOrEmpty(installDir))
            {
                return string.Empty;
            }

            string acadPath = Path.Combine(installDir, "acad.exe");
            
            if (File.Exists(acadPath))
            {
                return acadPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the path to the latest compatible AutoCAD Core Console executable (accoreconsole.exe) from the installation directory
        /// </summary>
        /// <returns>Full path to accoreconsole.exe if found, empty string if not found</returns>
        private static string GetAccoreconsoleExePath()
        {
            string installDir = GetAcadInstallDir();
            if (string.IsNullOrEmpty(installDir))
            {
                return string.Empty;
            }

            string corePath = Path.Combine(installDir, "accoreconsole.exe");

            if (File.Exists(corePath))
            {
                return corePath;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Validates AutoCAD installation and reports detection
        /// </summary>
        public bool ValidateAutocadInstallation()
        {

            // Both executables are required. A missing acad.exe is shown to the user, but a
            // missing accoreconsole.exe is only logged.
            string acadPath = GetLatestAcadPath();
            string accorePath = GetAccoreconsoleExePath();

            if (string.IsNullOrEmpty(acadPath))
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.ERROR_AUTOCAD_NOT_FOUND_FORMAT, ReleaseName));
                return false;
            }

            if (string.IsNullOrEmpty(accorePath))
            {
                Logger.Error("AutoCAD Core Console (accoreconsole.exe) is not found.");
                return false;
            }

            OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_AUTOCAD_FOUND_FORMAT, ReleaseName, acadPath));

            return true;
        }

        /// <summary>
        /// Recursively finds all files matching the specified pattern in the given root folder and all its subfolders
        /// </summary>
        /// <param name="rootFolder">The root folder to search in</param>
        /// <param name="searchPattern">The file pattern to match (e.g., "*.stp", "*.dwg")</param>
        /// <returns>List of full paths to files that match the pattern</returns>
        private List<string> GetAllFilesMatchingPattern(string rootFolder, string searchPattern)
        {
            var matchingFiles = new List<string>();
            
            try
            {
                if (!Directory.Exists(rootFolder))
                {
                    Logger.Warning($"Directory does not exist: {rootFolder}");
                    return matchingFiles;
                }

                // Get files in current directory
                try
                {
                    // Listing files and listing subfolders are guarded separately, so a denied
                    // file listing still lets the recursion into subfolders go ahead, and the
                    // reverse.
                    string[] filesInCurrentDir = Directory.GetFiles(rootFolder, searchPattern, SearchOption.TopDirectoryOnly);
                    matchingFiles.AddRange(filesInCurrentDir);
                }
                catch (UnauthorizedAccessException ex)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_ACCESS_DENIED_FORMAT, rootFolder, ex.Message));
                }
                catch (DirectoryNotFoundException ex)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_DIRECTORY_NOT_FOUND_FORMAT, rootFolder, ex.Message));
                }

                // Recursively search subdirectories
                try
                {
                    string[] subDirectories = Directory.GetDirectories(rootFolder);
                    foreach (string subDirectory in subDirectories)
                    {
                        // Results are collected depth-first: files in a folder come before those
                        // in its subfolders.
                        var filesInSubDir = GetAllFilesMatchingPattern(subDirectory, searchPattern);
                        matchingFiles.AddRange(filesInSubDir);
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    Logger.Warning($"Access denied to subdirectories in: {rootFolder} - {ex.Message}");
                }
                catch (DirectoryNotFoundException ex)
                {
                    Logger.Warning($"Directory not found during subdirectory search: {rootFolder} - {ex.Message}");
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Unexpected error searching {rootFolder}: {ex.Message}");
            }

            return matchingFiles;
        }

        /// <summary>
        /// Recursively finds all .stp files in the given root folder and all its subfolders
        /// </summary>
        /// <param name="rootFolder">The root folder to search in</param>
        /// <returns>List of full paths to .stp files</returns>
        public List<string> GetAllStpFiles(string rootFolder)
        {
            Logger.Info($"Searching for .stp files in: {rootFolder}");
            
            var stpFiles = GetAllFilesMatchingPattern(rootFolder, "*.stp");

            OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_FOUND_STP_FILES_FORMAT, stpFiles.Count));
            
            return stpFiles;
        }

        /// <summary>
        /// Recursively finds all .dwg files in the given root folder and all its subfolders
        /// </summary>
        /// <param name="rootFolder">The root folder to search in</param>
        /// <returns>List of full paths to .dwg files</returns>
        public List<string> GetAllDwgFiles(string rootFolder)
        {
            Logger.Info($"Searching for .dwg files in: {rootFolder}");
            
            var dwgFiles = GetAllFilesMatchingPattern(rootFolder, "*.dwg");

            OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_FOUND_DWG_FILES_FORMAT, dwgFiles.Count));
            
            return dwgFiles;
        }

        /// <summary>
        /// Unzips a zip file to a specified extraction path using .NET's native ZipFile functionality
        /// </summary>
        /// <param name="zipPath">Path to the zip file to extract</param>
        /// <param name="extractPath">Directory where the contents should be extracted</param>
        /// <param name="overwrite">Whether to overwrite existing files</param>
        /// <param name="deleteZip">Whether to delete the zip file after extraction</param>
        /// <returns>True if extraction was successful, false otherwise</returns>
        private bool UnZip(string zipPath, string extractPath, bool overwrite = false, bool deleteZip = false)
        {
            try
            {
                // Validate input parameters
                if (!File.Exists(zipPath))
                {
                    Logger.Error($"ZIP file not found: {zipPath}");
                    return false;
                }

                // Create extraction directory if it doesn't exist
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }

                // This only logs. The overwrite flag itself is passed to ExtractToDirectory, which
                // fails on existing files when it is false.
                if (overwrite && Directory.Exists(extractPath))
                {
                    Logger.Info($"Overwriting contents in: {extractPath}");
                }

                Logger.Info($"Extracting {Path.GetFileName(zipPath)}...");

                // Extract the zip file with overwrite capability
                Common.Helpers.ZipFileHelper.ExtractToDirectory(zipPath, extractPath, overwrite);

                Logger.Info($"Successfully extracted to: {extractPath}");

                // Delete the zip file if requested
                if (deleteZip)
                {
                    // A failed delete returns false even though extraction already completed.
                    try
                    {
                        File.Delete(zipPath);
                        Logger.Info($"Deleted ZIP file: {zipPath}");
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Failed to delete ZIP file: {zipPath} - {ex.Message}");
                        return false;
                    }
                }

                return true;
            }
            catch (InvalidDataException ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_INVALID_ZIP_FORMAT, zipPath, ex.Message));
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_ACCESS_DENIED_EXTRACT_FORMAT, zipPath, ex.Message));
                return false;
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_EXTRACT_FAILED_FORMAT, zipPath, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Recursively extracts all nested .zip files within a directory
        /// </summary>
        /// <param name="extractPath">Directory path to search for nested zip files</param>
        /// <param name="overwrite">Whether to overwrite existing files</param>
        private void UnzipRecursive(string extractPath, bool overwrite = true)
        {
            try
            {
                if (!Directory.Exists(extractPath))
                {
                    Logger.Warning($"Directory does not exist for recursive unzip: {extractPath}");
                    return;
                }

                // Find and extract any .zip files in the current directory
                string[] zipFiles = Directory.GetFiles(extractPath, "*.zip", SearchOption.TopDirectoryOnly);

                foreach (string zipFile in zipFiles)
                {
                    string zipFileName = Path.GetFileNameWithoutExtension(zipFile);
                    // Each nested archive is extracted into a sibling folder named after it. For
                    // example, a\b.zip goes to a\b.
                    string subExtractPath = Path.Combine(Path.GetDirectoryName(zipFile)!, zipFileName);

                    // Update progress
                    string messageZip = string.Format(Localizable.Properties.Resources.PROGRESS_PROCESSING_ZIP_FORMAT, Path.GetFileName(zipFile));
                    OnProgressUpdated(messageZip);

                    // Extract the nested zip file
                    if (UnZip(zipFile, subExtractPath, overwrite: overwrite, deleteZip: false))
                    {
                        // Recursively process the extracted contents
                        UnzipRecursive(subExtractPath, overwrite);
                    }
                }

                // Also process any subdirectories that might contain zip files
                string[] subDirectories = Directory.GetDirectories(extractPath);
                foreach (string subDir in subDirectories)
                {
                    UnzipRecursive(subDir, overwrite);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Warning($"Access denied during recursive unzip in: {extractPath} - {ex.Message}");
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error during recursive unzip in: {extractPath} - {ex.Message}");
            }
        }

        /// <summary>
        /// Unzips a downloaded Eclass package and extracts its contents
        /// </summary>
        /// <param name="zipPath">Path to the downloaded zip file</param>
        /// <param name="overwrite">Whether to overwrite existing files</param>
        /// <returns>Path to the extraction directory if successful, empty string if failed</returns>
        public string UnzipEclassPackage(string zipPath, bool overwrite = true)
        {
            if (!File.Exists(zipPath))
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.ERROR_PACKAGE_FILE_NOT_FOUND_FORMAT, zipPath));
                return string.Empty;
            }

            // Only process .zip files
            if (Path.GetExtension(zipPath).ToLowerInvariant() != ".zip")
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_NOT_ZIP_PACKAGE_FORMAT, zipPath));
                return zipPath; // Return original path if not a zip
            }

            try
            {
                // Create extraction directory name based on zip filename
                string zipFileName = Path.GetFileNameWithoutExtension(zipPath);
                string extractPath = Path.Combine(Path.GetDirectoryName(zipPath)!, zipFileName);

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_EXTRACTING_PACKAGE_FORMAT, Path.GetFileName(zipPath)));

                // Extract the zip file using .NET's built-in functionality
                if (UnZip(zipPath, extractPath, overwrite, false))
                {
                    // Automatically extract any nested .zip files using recursive approach
                    UnzipRecursive(extractPath, overwrite);

                    Logger.Info("ECLASS package extracted to: " + extractPath);
                    return extractPath;
                }
                else
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_EXTRACT_PACKAGE_FAILED_FORMAT, zipPath));
                    return string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_EXTRACT_ERROR_FORMAT, zipPath, ex.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Streamlined method that handles downloaded packages and direct directory paths
        /// </summary>
        /// <param name="inputPath">Path to ECLASS package (zip file) or directory (already extracted package)</param>
        /// <returns>Path to the processed package directory if successful, empty string if failed</returns>
        public string ProcessEclassPackagePath(string inputPath, bool overwrite = true, CancellationToken cancellationToken = default)
        {
            try
            {
                // Check if the input path exists (can be either a file or directory)
                if (!File.Exists(inputPath) && !Directory.Exists(inputPath))
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_INPUT_PATH_NOT_EXIST_FORMAT, inputPath));
                    return string.Empty;
                }

                // Check if it's a file (potentially a zip package)
                if (File.Exists(inputPath) && Path.GetExtension(inputPath).ToLowerInvariant() == ".zip")
                {
                    // Check for cancellation before extraction
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Logger.Info("Package processing cancelled before ZIP extraction");
                        return string.Empty;
                    }

                    // It's a zip file, need to extract it
                    Logger.Info("Input is a ZIP file, extracting...");
                    // inputPath is replaced by the extraction folder. An empty result means
                    // extraction failed and stops here.
                    inputPath = UnzipEclassPackage(inputPath, overwrite);

                    if (string.IsNullOrEmpty(inputPath))
                    {
                        return string.Empty; // Extraction failed
                    }
                }

                // At this point, inputPath should be a directory (either original or extracted)
                // Process any nested zip files within the directory
                if (Directory.Exists(inputPath))
                {
                    Logger.Info("Processing directory for nested ZIP files...");
                    // UnzipEclassPackage has already run this recursion for a freshly extracted
                    // package, so nested archives are visited a second time.
                    UnzipRecursive(inputPath, overwrite: overwrite);
                }
                else
                {
                    Logger.Error("Final path is not a valid directory: " + inputPath);
                    return string.Empty;
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PACKAGE_PROCESSING_COMPLETE_FORMAT, inputPath));
                return inputPath;
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PROCESS_PATH_ERROR_FORMAT, inputPath, ex.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the directory where the current executable is located
        /// </summary>
        /// <returns>Directory path of the executable</returns>
        private static string GetExecutableDirectory()
        {
            string? exePath = Assembly.GetExecutingAssembly().Location;
            // An empty result, when the assembly has no file location, yields an empty string
            // instead of null.
            return Path.GetDirectoryName(exePath) ?? string.Empty;
        }

        /// <summary>
        /// Generates an AutoCAD script file that converts an STP file to DWG format
        /// </summary>
        /// <param name="stpFile">STP file path to convert</param>
        /// <param name="outputFilePath">Complete path where the script should be saved</param>
        /// <returns>True if successful, false if failed</returns>
        private static bool GenerateStpToDwgScr(string stpFile, string outputFilePath, bool overwrite)
        {
            try
            {
                // Delete existing script file if it exists
                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error deleting existing script file {outputFilePath}: {ex.Message}");
                        return false;
                    }
                }
                // Get the cleaned filename (without extension) - STP filenames are already clean
                string cleanedFilename = Path.GetFileNameWithoutExtension(stpFile);
                // Get the target directory for DWG files
                string targetDirectory = Path.GetDirectoryName(stpFile) ?? string.Empty;

                string dwgName = Path.Combine(targetDirectory, cleanedFilename + ".dwg");
                string mmName = Path.Combine(targetDirectory, cleanedFilename + "-mm.dwg");

                // With overwrite off, a file is skipped only when both the plain and "-mm"
                // drawings exist. A skip returns true without writing a script, and
                // ProcessStpFilesAsync moves on to the next file.
                if (!overwrite)
                {
                    if (File.Exists(dwgName) && File.Exists(mmName))
                    {
                        Logger.Info($"Processed {stpFile} before, skipping it.");

                        return true;
                    }
                }

                // Generate the script content
                string scriptContent = "; ========================================\n" +
"; General setup\n" +
"(command \"_NETLOAD\" \"AcLayerTools.dll\")\n" +
"; Turn off the backup .bak file\n" +
"ISAVEBAK\n" +
"0\n" +
"(command \"INSUNITS\" \"1\")\n" +
"(command \"MEASUREINIT\" \"0\")\n" +
"(defun removelayer (layername)\n" +
"  (if (tblsearch \"LAYER\" layername)\n" +
"    (progn\n" +
"      (command \"_-LAYMRG\" \"_name\" layername \"\" \"_name\" \"0\" \"_Yes\")\n" +
"      (princ (strcat \"\\nLayer \\\"\" layername \"\\\" removed.\"))\n" +
"    )\n" +
"    ;else\n" +
"    (princ (strcat \"\\nLayer \\\"\" layername \"\\\" not found.\"))\n" +
"  )\n" +
")\n" +
"(defun remove_extra_layers ()\n" +
"  (setq layer_data (tblnext \"LAYER\" t))  ; Get first layer\n" +
"  (while layer_data\n" +
"    (setq layer_name (cdr (assoc 2 layer_data)))  ; Get layer name\n" +
"    (if (and (not (equal layer_name \"0\")) (not (equal layer_name \"Defpoints\")))\n" +
"      (progn\n" +
"        (princ (strcat \"\\nRemoving layer: \" layer_name \"\\n\"))\n" +
"        (removelayer layer_name)\n" +
"      )\n" +
"    )\n" +
"    (setq layer_data (tblnext \"LAYER\"))  ; Get next layer\n" +
"  )\n" +
"  (princ \"\\nAll layers except '0' and 'Defpoints' have been removed.\")\n" +
")\n" +
"; ========================================\n" +
"; Process stp file by converting it to DWG\n" +
"_IMPORT \"" + stpFile + "\"\n" +
";=========================================\n" +
"(remove_extra_layers)\n" +
";=========================================\n" +
"(command \"_-PURGE\" \"_All\" \"*\" \"_No\")\n" +
";=========================================\n" +
"_ZOOM\n" +
"_E\n" +
"_SAVEAS\n" +
"\n" +
"\"" + dwgName + "\"\n" +
"; ========================================\n" +
"QUIT\n";

                // Write the script content to file
                File.WriteAllText(outputFilePath, scriptContent, ScriptFileEncoding);
                Logger.Info($"Generated AutoCAD script for {Path.GetFileName(stpFile)}: {outputFilePath}");
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error generating AutoCAD script for {stpFile}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Deletes DWG files with "-inch.dwg" and "-mm.dwg" suffixes that were generated during processing
        /// </summary>
        /// <param name="dwgFile">The original DWG file path</param>
        private static void DeleteInchAndMmOutputDwgs(string dwgFile)
        {
            string directory = Path.GetDirectoryName(dwgFile) ?? string.Empty;
            string fileNameWithoutExtension = GetCleanBaseFileName(dwgFile);

            // Define potential file names to delete
            string[] filesToDelete = new[]
            {
                Path.Combine(directory, fileNameWithoutExtension + "-inch.dwg"),
                Path.Combine(directory, fileNameWithoutExtension + "-mm.dwg"),
                Path.Combine(directory, fileNameWithoutExtension + "-inch.dwl"),
                Path.Combine(directory, fileNameWithoutExtension + "-inch.dwl2"),
                Path.Combine(directory, fileNameWithoutExtension + "-mm.dwl"),
                Path.Combine(directory, fileNameWithoutExtension + "-mm.dwl2")
            };

            try
            {
                // Delete any existing output files
                foreach (string file in filesToDelete)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }

                }
            }
            catch (System.Exception ex)
            {
                Logger.Warning($"Warning: Could not delete existing files: {ex.Message}");
                // Continue processing even if deletion fails
            }
        }

        /// <summary>
        /// Gets the clean base filename without any suffixes like "-inch" or "-mm"
        /// </summary>
        /// <param name="filePath">File path to process</param>
        /// <returns>Clean filename without suffixes and extension</returns>
        private static string GetCleanBaseFileName(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string baseFileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

            // Remove "-inch" suffix if present
            if (fileName.EndsWith("-inch.dwg", StringComparison.OrdinalIgnoreCase))
            {
                // "-inch" is 5 characters. For example, "part-inch.dwg" gives "part-inch", and
                // removing 5 characters leaves "part". The check ignores case, so "PART-INCH.DWG"
                // works too.
                return baseFileNameWithoutExtension.Substring(0, baseFileNameWithoutExtension.Length - 5); // Remove "-inch"
            }
            // Remove "-mm" suffix if present
            else if (fileName.EndsWith("-mm.dwg", StringComparison.OrdinalIgnoreCase))
            {
                // "-mm" is 3 characters. For example, "part-mm.dwg" gives "part-mm", and removing
                // 3 characters leaves "part". Any other name, such as "part.dwg", falls through
                // unchanged.
                return baseFileNameWithoutExtension.Substring(0, baseFileNameWithoutExtension.Length - 3); // Remove "-mm"
            }
            else
            {
                return baseFileNameWithoutExtension; // Return as-is
            }
        }

        /// <summary>
        /// Generates an AutoCAD script file that converts inch-based DWG files to mm-based DWG files.
        /// The script scales all content from inch to mm units and saves new files with appropriate naming.
        /// </summary>
        /// <param name="dwgFiles">List of inch-based DWG file paths</param>
        /// <param name="outputFilePath">Complete path where the script should be saved</param>
        /// <param name="overwrite">Whether to overwrite existing DWG files or skip if they exist</param>
        /// <returns>True if successful, false if failed</returns>
        private static bool GenerateInchToMmConversionScr(List<string> dwgFiles, string outputFilePath, bool overwrite)
        {
            try
            {
                // Delete existing script file if it exists
                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error deleting existing script file {outputFilePath}: {ex.Message}");
                        return false;
                    }
                }

                // Track whether any file needs conversion
                bool anyConversionScriptGenerated = false;
                
                string header = "; ========================================\n; Inch to MM DWG Conversion Script\n; Turn off the backup .bak file\n" +
                    "ISAVEBAK\n" +
                    "0\n" +
                    "; ========================================";

                // Initialize script lines with header
                List<string> scriptLines = new List<string> { header };

                foreach (string dwgFile in dwgFiles)
                {
                    string directory = Path.GetDirectoryName(dwgFile) ?? string.Empty;
                    string cleanBaseFileName = GetCleanBaseFileName(dwgFile);
                    string mmName = Path.Combine(directory, cleanBaseFileName + "-mm.dwg");

                    // With overwrite off, a drawing whose "-mm" file already exists is skipped. If
                    // every file is skipped, no script file is written, yet the method still
                    // returns true.
                    bool shouldConvert = overwrite || !File.Exists(mmName);
                    if (!shouldConvert)
                    {
                        continue;
                    }

                    // Mark that we have at least one file to process
                    anyConversionScriptGenerated = true;

                    string inchName = Path.Combine(directory, cleanBaseFileName + "-inch.dwg");

                    scriptLines.Add($"; Converting {Path.GetFileName(dwgFile)} to mm-based DWG");
                    // INSUNITS 0 (unitless) is set before each open, on whichever drawing is
                    // current, so that later inserts are not rescaled by unit conversion.
                    scriptLines.Add($"INSUNITS 0");
                    scriptLines.Add($"MEASUREINIT 0");
                    
                    // Open DWG file
                    scriptLines.Add($"(command \"_OPEN\" \"_Yes\" \"{dwgFile.Replace("\\", "\\\\")}\")");
                    // EXPLODE all INSERT (blocks) entities so that they are not scaled individually (which would break positioning)
                    scriptLines.Add($"(setq ss (ssget \"X\" '((0 . \"INSERT\"))))");
                    scriptLines.Add($"(if ss");
                    scriptLines.Add($"  (command \"_EXPLODE\" ss)");
                    scriptLines.Add($")");
                    scriptLines.Add($"_ZOOM");
                    scriptLines.Add($"_E");

                    // The exploded, unscaled drawing is saved as the "-inch" copy before SCALE
                    // runs. Moving this after the scale step would store millimetre geometry under
                    // the inch name. The empty line accepts the default file format before the
                    // name is given.
                    scriptLines.Add($"_SAVEAS");
                    scriptLines.Add("");
                    scriptLines.Add($"\"{inchName}\"");
                    
                    // SCALE takes all objects, ends selection with the empty line, uses the origin
                    // as the base point, and multiplies by 25.4 millimetres per inch. For example,
                    // a 2-unit edge becomes 50.8.
                    scriptLines.Add($"_SCALE");
                    scriptLines.Add($"_ALL");
                    scriptLines.Add("");
                    scriptLines.Add($"0,0,0");
                    scriptLines.Add($"25.4");
                    scriptLines.Add($"(command \"_-PURGE\" \"_All\" \"*\" \"_No\")");
                    scriptLines.Add($"_ZOOM");

                    // Save as mm file
                    scriptLines.Add($"_E");
                    // After scaling, SAVEAS writes the "-mm" copy. The source file stays unchanged
                    // on disk because both results go to new names.
                    scriptLines.Add($"_SAVEAS");
                    scriptLines.Add("");
                    scriptLines.Add($"\"{mmName}\"");
                    scriptLines.Add($"; ========================================");
                }

                // If no files to process, return success without creating script file
                if (!anyConversionScriptGenerated)
                {
                    return true;
                }

                scriptLines.Add("; ========================================");
                scriptLines.Add("; Conversion completed");


                // QUIT ends the console session after the last drawing. Without it, accoreconsole
                // would wait for more input until the 30-minute timeout kills it.
                scriptLines.Add("QUIT");

                // Write the script to file
                File.WriteAllLines(outputFilePath, scriptLines, ScriptFileEncoding);

                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error generating inch-to-mm conversion script: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Generates an AutoCAD script file that converts mm-based DWG files to inch-based DWG files.
        /// The script scales all content from mm to inch units and saves new files with appropriate naming.
        /// </summary>
        /// <param name="dwgFiles">List of mm-based DWG file paths</param>
        /// <param name="outputFilePath">Complete path where the script should be saved</param>
        /// <param name="overwrite">Whether to overwrite existing DWG files or skip if they exist</param>
        /// <returns>True if successful, false if failed</returns>
        private static bool GenerateMmToInchConversionScr(List<string> dwgFiles, string outputFilePath, bool overwrite)
        {
            try
            {
                // Delete existing script file if it exists
                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error deleting existing script file {outputFilePath}: {ex.Message}");
                        return false;
                    }
                }

                string header = "; ========================================\n; MM to Inch DWG Conversion Script\n; Turn off the backup .bak file\n" +
                    "ISAVEBAK\n" +
                    "0\n" +
                    "; ========================================";

                // Initialize script lines with header
                List<string> scriptLines = new List<string> { header };

                bool anyConversionScriptGenerated = false; // Track whether any file needs conversion

                foreach (string dwgFile in dwgFiles)
                {

                    string directory = Path.GetDirectoryName(dwgFile) ?? string.Empty;
                    string cleanBaseFileName = GetCleanBaseFileName(dwgFile);
                    string inchName = Path.Combine(directory, cleanBaseFileName + "-inch.dwg");

                    bool shouldConvert = overwrite || !File.Exists(inchName);
                    if (!shouldConvert)
                    {
                        continue;
                    }

                    // Mark that we have at least one file to process
                    anyConversionScriptGenerated = true;

                    string mmName = Path.Combine(directory, cleanBaseFileName + "-mm.dwg");

                    scriptLines.Add($"; Converting {Path.GetFileName(dwgFile)} to inch-based DWG");
                    scriptLines.Add($"INSUNITS 0");
                    scriptLines.Add($"MEASUREINIT 0");

                    // Open DWG file
                    scriptLines.Add($"(command \"_OPEN\" \"Yes\" \"{dwgFile.Replace("\\", "\\\\")}\")");
                    // EXPLODE all INSERT (blocks) entities so that they are not scaled individually (which would break positioning)
                    scriptLines.Add($"(setq ss (ssget \"X\" '((0 . \"INSERT\"))))");
                    scriptLines.Add($"(if ss");
                    scriptLines.Add($"  (command \"_EXPLODE\" ss)");
                    scriptLines.Add($")");
                    scriptLines.Add($"_ZOOM");
                    scriptLines.Add($"_E");

                    // Here the exploded drawing is first saved as the "-mm" copy, and only then
                    // scaled and saved as "-inch". This is the mirror of the inch-to-mm order.
                    scriptLines.Add($"_SAVEAS");
                    scriptLines.Add("");
                    scriptLines.Add($"\"{mmName}\"");

                    scriptLines.Add($"_SCALE");
                    scriptLines.Add($"_ALL");
                    scriptLines.Add("");
                    scriptLines.Add($"0,0,0");
                    // 0.03937 is about 1/25.4, so 25.4 becomes 0.99999 rather than exactly 1.
                    // Values converted this way carry a small rounding error.
                    scriptLines.Add($"0.03937");
                    scriptLines.Add($"(command \"_-PURGE\" \"_All\" \"*\" \"_No\")");
                    scriptLines.Add($"_ZOOM");

                    // Save as inch file
                    scriptLines.Add($"_E");
                    scriptLines.Add($"_SAVEAS");
                    scriptLines.Add("");
                    scriptLines.Add($"\"{inchName}\"");
                    scriptLines.Add($"; ========================================");
                }

                // If no DWG files need conversion, return success without creating script file
                if (!anyConversionScriptGenerated)
                {
                    return true;
                }

                scriptLines.Add("; ========================================");
                scriptLines.Add("; Conversion completed");


                scriptLines.Add("QUIT");

                // Write the script to file
                File.WriteAllLines(outputFilePath, scriptLines, ScriptFileEncoding);
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error generating mm-to-inch conversion script: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Executes an AutoCAD script file (.scr) using accoreconsole
        /// </summary>
        /// <param name="scriptPath">Path to .scr file to execute</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>True if execution successful, false if failed</returns>
        private async Task<bool> RunAccoreconsoleScr(string scriptPath, CancellationToken cancellationToken = default)
        {
            try
            {
                string accoreconsolePath = GetAccoreconsoleExePath();

                if (string.IsNullOrEmpty(accoreconsolePath))
                {
                    Logger.Error("accoreconsole.exe not found");
                    return false;
                }

                // Build the command line for executing the script in accoreconsole
                string arguments = $"/s \"{scriptPath}\"";


                Logger.Info($"Running command: \"{accoreconsolePath}\" {arguments}");

                // Execute AutoCAD with the script file
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = accoreconsolePath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (Process? process = Process.Start(startInfo))
                {
                    if (process == null)
                    {
                        Logger.Error("Failed to start accoreconsole.exe process");
                        return false;
                    }

                    // Timeout after 30 minutes
                    using var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(30));
                    using var combinedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);

                    // Register callback to kill process on cancellation
                    combinedCts.Token.Register(() =>
                    {
                        if (!process.HasExited)
                        {
                            try
                            {
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_USER_CANCELLED);
                                }
                                else if (timeoutCts.Token.IsCancellationRequested)
                                {
                                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PROCESS_TIMED_OUT_FORMAT, 30));
                                }

                                process.Kill();
                            }
                            catch (System.Exception ex)
                            {
                                Logger.Error($"Failed to kill process: {ex.Message}");
                            }
                        }
                    });

                    try
                    {
                        // Wait for the process to exit, honouring cancellation
                        await Task.Run(() => { while (!process.WaitForExit(100)) combinedCts.Token.ThrowIfCancellationRequested(); }).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // Brief pause before returning; CancellationToken.None ensures the delay is never itself cancelled.
                        await Task.Delay(2000, CancellationToken.None).ConfigureAwait(false);

                        // Check if cancellation was user-initiated or due to timeout
                        if (cancellationToken.IsCancellationRequested)
                        {
                            OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_PROCESS_CANCELLED);
                        }
                        else
                        {
                            OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PROCESS_TIMED_OUT_FORMAT, 30));
                        }
                        return false;
                    }

                    // Process completed normally
                    string errors = process.StandardError.ReadToEnd();

                    // A zero exit code is the only success signal. Whether the script produced its
                    // drawings is checked separately by the callers.
                    if (process.ExitCode == 0)
                    {
                        Logger.Info("accoreconsole executed successfully");
                        return true;
                    }
                    else
                    {
                        Logger.Error($"accoreconsole execution failed with exit code: {process.ExitCode}");
                        if (!string.IsNullOrEmpty(errors))
                        {
                            Logger.Error($"Error output: {errors}");
                        }
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"Error running accoreconsole: {ex.Message}");
                return false;
            }
        }



        /// <summary>
        /// Deletes all generated .dwg, .dwl, .dwl2, -inch.dwg, and -mm.dwg files associated with STP files
        /// that are about to be regenerated
        /// </summary>
        /// <param name="stpFiles">List of STP file paths that are about to be processed</param>
        private static void DeleteGeneratedFiles(List<string> stpFiles, CancellationToken cancellationToken = default)
        {
            Logger.Info(string.Format(Localizable.Properties.Resources.PROGRESS_STARTING_DELETION_FORMAT, stpFiles.Count));
            
            // Cancellation is checked between STP entries, so files already deleted stay deleted.
            // The method returns without any error signal.
            for (int i = 0; i < stpFiles.Count; i++)
            {
                // Check for cancellation periodically
                if (cancellationToken.IsCancellationRequested)
                {
                    Logger.Info("File deletion cancelled by user");
                    return;
                }
                
                string stpFile = stpFiles[i];
                Logger.Info($"Processing STP file {i + 1}/{stpFiles.Count}: {Path.GetFileName(stpFile)}");
                
                try
                {


                    // Get the cleaned filename (without extension) - STP filenames are already clean
                    string cleanedFilename = Path.GetFileNameWithoutExtension(stpFile);

                    // Get the target directory for DWG files (same as STP file directory)
                    string targetDirectory = Path.GetDirectoryName(stpFile) ?? string.Empty;
                    
                    Logger.Info($"  Base filename: {cleanedFilename}, Directory: {targetDirectory}");

                    // Define the file extensions that should be deleted
                    string[] filesToDelete = new[]
                    {
                        Path.Combine(targetDirectory, cleanedFilename + ".dwg"),
                        Path.Combine(targetDirectory, cleanedFilename + "-mm.dwg"),
                        Path.Combine(targetDirectory, cleanedFilename + "-inch.dwg"),
                        Path.Combine(targetDirectory, cleanedFilename + ".dwl"),
                        Path.Combine(targetDirectory, cleanedFilename + ".dwl2"),
                        Path.Combine(targetDirectory, cleanedFilename + "-mm.dwl"),
                        Path.Combine(targetDirectory, cleanedFilename + "-mm.dwl2"),
                        Path.Combine(targetDirectory, cleanedFilename + "-inch.dwl"),
                        Path.Combine(targetDirectory, cleanedFilename + "-inch.dwl2")
                    };
                    
                    Logger.Info($"  Checking {filesToDelete.Length} potential files to delete...");

                    // Delete each file if it exists
                    for (int j = 0; j < filesToDelete.Length; j++)
                    {
                        string file = filesToDelete[j];
                        try
                        {
                                // Each file has its own try, so one locked or denied file does not
                                // stop the rest of that STP's set from being deleted.
                                if (File.Exists(file))
                                {
                                    File.Delete(file);
                                }
                        }
                            catch (System.Exception deleteEx)
                        {
                            Logger.Error($"    Error deleting file {file}: {deleteEx.Message}");
                            Logger.Error($"    Exception type: {deleteEx.GetType().Name}");
                        }
                    }
                    
                    Logger.Info($"  Completed processing STP file: {Path.GetFileName(stpFile)}");
                        
                    }
                    catch (System.Exception ex)
                    {
                    Logger.Error($"Error processing STP file {stpFile}: {ex.Message}");
                    Logger.Error($"Exception type: {ex.GetType().Name}");
                    }
            }
            
            Logger.Info("Completed deletion of previously generated files.");
        }

        /// <summary>
        /// Generates and executes an AutoCAD script that post-processes all DWG files in the package.
        /// </summary>
        /// <param name="eclassPackagePath">Path to the extracted ECLASS package directory</param>
        /// <param name="cancellationToken">Cancellation token for user-initiated cancellation</param>
        /// <returns>True if all operations successful, false if failed</returns>
        public async Task<bool> PostProcessDwgFilesAsync(string eclassPackagePath, CancellationToken cancellationToken = default)
        {
            // CRITICAL: Wrap entire method in try-catch to catch any crashes
            try
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_DWG_POSTPROCESS_START);
                Logger.Info($"Package path: {eclassPackagePath}");

                // Discover all DWG files in the package
                Logger.Info("Discovering DWG files...");
                var dwgFiles = GetAllDwgFiles(eclassPackagePath);
                
                if (dwgFiles.Count == 0)
                {
                    Logger.Info("No DWG files found to post-process");
                    return true;
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_FOUND_DWG_COUNT_FORMAT, dwgFiles.Count));

                Logger.Info("Preparing post-processing script...");

                // Create script file paths
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // The timestamp and process id keep scripts from separate runs or instances from
                // sharing one temp file name.
                string scriptFileName = $"DwgPostProcess_{timestamp}_{Process.GetCurrentProcess().Id}.scr";
                string scriptFilePath = Path.Combine(Path.GetTempPath(), scriptFileName);

                Logger.Info($"Script will be saved to: {scriptFilePath}");

                // Generate AutoCAD script
                Logger.Info("Generating AutoCAD post-processing script...");
                if (!GenerateDwgPostProcessScr(dwgFiles, scriptFilePath))
                {
                    Logger.Error("Failed to generate AutoCAD post-processing script");
                    return false;
                }

                Logger.Info("AutoCAD post-processing script generated successfully");

                // Check if script file exists before execution
                if (!File.Exists(scriptFilePath))
                {
                    Logger.Error($"Script file was not created: {scriptFilePath}");
                    return false;
                }

                Logger.Info("Script file exists");

                // Check for cancellation before script execution
                if (cancellationToken.IsCancellationRequested)
                {
                    Logger.Info("DWG post-processing cancelled before AutoCAD script execution");
                    return false;
                }

                // Execute AutoCAD script
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_RUNNING_DWG_POSTPROCESS);

                if (!await RunAccoreconsoleScr(scriptFilePath, cancellationToken).ConfigureAwait(false))
                {
                    Logger.Error("Error when running accoreconsole.exe for post-processing");
                    return false;
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_ACAD_SCRIPT_SUCCESS);
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_POSTPROCESS_SUCCESS_FORMAT, dwgFiles.Count));

                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"FATAL ERROR in PostProcessDwgFilesAsync: {ex.Message}");
                Logger.Error($"Exception type: {ex.GetType().Name}");
                Logger.Error($"Stack trace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Processes STP files in the ECLASS package by converting them to DWG format
        /// </summary>
        /// <param name="eclassPackagePath">Path to the extracted ECLASS package directory</param>
        /// <returns>True if all STP files processed successfully, false if failed</returns>
        public async Task<bool> ProcessStpFilesAsync(string eclassPackagePath, CancellationToken cancellationToken = default, bool overwrite = true, SynchronizationContext uiContext = null)
        {
            // CRITICAL: Wrap entire method in try-catch to catch any crashes
            try
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_STP_CONVERSION_START);
                Logger.Info($"Package path: {eclassPackagePath}");
                Logger.Info($"Overwrite mode: {overwrite}");

                // Discover all STP files in the package
                Logger.Info("Discovering STP files...");
                List<string> stpFiles = GetAllStpFiles(eclassPackagePath);
                
                // An empty package counts as failure here, unlike the DWG steps, which return true
                // when nothing is found.
                if (stpFiles.Count == 0)
                {
                    Logger.Info("No STP files found to process");
                    return false;
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_FOUND_STP_COUNT_FORMAT, stpFiles.Count));

                // FIRST: Delete all previously generated files for the STP files we're about to process
                if (overwrite)
                {
                Logger.Info("Deleting existing generated files...");
                    DeleteGeneratedFiles(stpFiles, cancellationToken);
                Logger.Info("Existing files deleted");

                    // Add a small delay to allow the UI to update and user to see the completion
                    Logger.Info("Brief pause for UI update...");
                    try
                    {
                        using var pauseCts = new CancellationTokenSource(TimeSpan.FromSeconds(2)); // Max 2 second wait
                        // The 2-second token can never fire within a 100 ms delay, so this wait
                        // always runs to completion.
                        await Task.Delay(100, pauseCts.Token).ConfigureAwait(false); // 0.1 second wait
                        Logger.Info("UI pause complete");
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Warning($"Error during UI pause: {ex.Message} - continuing anyway");
                    }
                }
                else
                {
                    Logger.Info("Overwrite disabled, keeping existing files");
                }

                // Process each STP file
                for (int i = 0; i < stpFiles.Count; i++)
                {
                    string stpFile = stpFiles[i];
                    string stpFileName = Path.GetFileName(stpFile);

                    // Check for cancellation before processing each file
                    if (cancellationToken.IsCancellationRequested)
                    {
                        Logger.Info("STP processing cancelled");
                        return false;
                    }

                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTING_STP_TO_DWG, i + 1, stpFiles.Count, stpFileName));
                    Logger.Info($"Processing STP file {i + 1}/{stpFiles.Count}: {stpFileName}");

                    // Create script file paths - one script per file for better error isolation
                    string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                    // The index is added because several files can be handled within the same
                    // second, which would otherwise give identical names.
                    string scriptFileName = $"StpToFootprint_{timestamp}_{Process.GetCurrentProcess().Id}_{i}.scr";
                    string scriptFilePath = Path.Combine(Path.GetTempPath(), scriptFileName);

                    try
                    {
                        // Generate AutoCAD script for this single file
                        if (!GenerateStpToDwgScr(stpFile, scriptFilePath, overwrite))
                        {
                            Logger.Error($"Failed to generate AutoCAD script for: {stpFileName}");
                            return false;
                        }

                        // Check if script file exists before execution
                        if (!File.Exists(scriptFilePath))
                        {
                            Logger.Info($"No script was created, skipping: {stpFileName}");
                            continue;
                        }

                        // Execute AutoCAD script for this single file
                        bool acadSuccess = await RunAccoreconsoleScr(scriptFilePath, cancellationToken).ConfigureAwait(false);
                        if (!acadSuccess)
                        {
                            Logger.Warning($"Error when running accoreconsole.exe for: {stpFileName}");
                            return false;
                        }

                        // Check if the corresponding file exists (should be created by the script)
                        string stpFileNameWithoutExt = Path.GetFileNameWithoutExtension(stpFile);
                        string correspondingDwgFile = Path.Combine(Path.GetDirectoryName(stpFile) ?? string.Empty, stpFileNameWithoutExt + ".dwg");
                        
                        // A missing DWG is only logged here. ProcessDwgFiles later skips any STP
                        // without a matching drawing.
                        if (!File.Exists(correspondingDwgFile))
                        {
                            Logger.Warning($"STP file conversion unsuccessful for {stpFileName}");
                        }


                    }
                    finally
                    {
                        // Clean up the temporary script file
                        try
                        {
                            if (File.Exists(scriptFilePath))
                            {
                                File.Delete(scriptFilePath);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Logger.Warning($"Could not delete script file {scriptFilePath}: {ex.Message}");
                        }
                    }
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_ACAD_SCRIPT_EXECUTED);

                // Check for cancellation before DWG processing
                if (cancellationToken.IsCancellationRequested)
                {
                    Logger.Info("STP processing cancelled before ARX post-processing");
                    return false;
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_PROCESSING_DWG_ARX);
                // This runs only on drawings named exactly after their STP files. The later
                // post-process step covers every DWG in the package.
                if (!await ProcessDwgFiles(stpFiles, cancellationToken, uiContext))
                {
                    Logger.Error("Failed to process DWG files");
                    return false;
                }
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_ARX_COMPLETE);

                // FINALLY: Post-process ALL DWG files in the package
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_POSTPROCESSING_DWG);
                // This step discovers DWGs again from the package folder. It therefore also
                // touches drawings that did not come from STP conversion in this run.
                if (!await PostProcessDwgFilesAsync(eclassPackagePath, cancellationToken))
                {
                    Logger.Error("DWG post-processing failed");
                    return false;
                }
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_DWG_POSTPROCESS_COMPLETE);

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_STP_COMPLETE_FORMAT, stpFiles.Count));
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.Error($"FATAL ERROR in ProcessStpFilesAsync: {ex.Message}");
                Logger.Error($"Exception type: {ex.GetType().Name}");
                Logger.Error($"Stack trace: {ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// Creates mm-based DWG files from inch-based DWG files by scaling all content from inch to mm units.
        /// This method discovers all DWG files in the package and converts them using AutoCAD.
        /// </summary>
        /// <param name="eclassPackagePath">Path to the ECLASS package containing DWG files</param>
        /// <param name="cancellationToken">Cancellation token for cooperative cancellation</param>
        /// <param name="overwrite">Whether to overwrite existing DWG files or skip if they exist</param>
        /// <returns>True if all files processed successfully, false if failed or cancelled</returns>
        public async Task<bool> CreateMmDwgFromInchDwgAsync(string eclassPackagePath, CancellationToken cancellationToken = default, bool overwrite = true)
        {
            try
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_START);

                // Check for cancellation before starting
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_CANCELLED_START);
                    return false;
                }

                // Discover all DWG files in the package
                Logger.Info("Discovering DWG files for conversion...");
                var dwgFiles = GetAllDwgFiles(eclassPackagePath);
                
                if (dwgFiles.Count == 0)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_NO_DWG_FOUND_COMPLETE);
                    return true;
                }

                // Delete any existing output files before processing
                var filesToProcess = new List<string>();
                foreach (var dwgFile in dwgFiles)
                {
                    if (File.Exists(dwgFile))
                    {
                        DeleteInchAndMmOutputDwgs(dwgFile);
                        // The existence check is repeated because deleting outputs can remove the
                        // listed file itself. For example, for "part-mm.dwg" the base name is
                        // "part", so "part-mm.dwg" is deleted and drops out. Only base drawings
                        // reach the script.
                        if (File.Exists(dwgFile))
                        {
                            filesToProcess.Add(dwgFile);
                        }                        
                    }
                }
                if (filesToProcess.Count == 0)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_ALL_DWG_CONVERTED);
                    return true;
                }


                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTING_INCH_TO_MM_FORMAT, filesToProcess.Count));

                // Create script for inch to mm conversion
                Logger.Info("Generating conversion script...");
                
                // Check for cancellation before script generation
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_CANCELLED_SCRIPT);
                    return false;
                }
                
                string scriptDirectory = Path.GetTempPath();
                // This name has only second resolution. Two conversions started within the same
                // second would delete and rewrite the same temp script.
                string scriptFileName = $"InchToMmConversion_{DateTime.Now:yyyyMMdd_HHmmss}.scr";
                string scriptFilePath = Path.Combine(scriptDirectory, scriptFileName);

                if (!GenerateInchToMmConversionScr(filesToProcess, scriptFilePath, overwrite))
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_SCRIPT_GENERATION_FAILED);
                    return false;
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_CREATING_FOOTPRINTS_MM);

                // Check for cancellation before script execution
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_CANCELLED_EXECUTION);
                    return false;
                }

                // Execute AutoCAD script
                if (!await RunAccoreconsoleScr(scriptFilePath, cancellationToken).ConfigureAwait(false))
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_SCRIPT_EXECUTION_ERROR);
                    return false;
                }

                // Verify that conversion created the expected files
                Logger.Info("Verifying conversion results...");
                
                // Check for cancellation before verification
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_CANCELLED_VERIFY);
                    return false;
                }
                
                int convertedCount = 0;
                foreach (string dwgFile in filesToProcess)
                {
                    string directory = Path.GetDirectoryName(dwgFile) ?? string.Empty;
                    string cleanBaseFileName = GetCleanBaseFileName(dwgFile);
                    string mmName = Path.Combine(directory, cleanBaseFileName + "-mm.dwg");

                    if (File.Exists(mmName))
                    {
                        convertedCount++;
                    }
                    else
                    {
                        OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_WARNING_OUTPUT_NOT_FOUND_FORMAT, Path.GetFileName(mmName)));
                    }
                }

                // Partial success still returns true. Only zero outputs counts as failure, and the
                // missing files are reported one by one above.
                if (convertedCount == filesToProcess.Count)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTED_SUCCESS_MM_FORMAT, convertedCount));
                }
                else if (convertedCount > 0)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTED_PARTIAL_MM_FORMAT, convertedCount, filesToProcess.Count));
                }
                else
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_NO_DWG_CONVERTED);
                    return false;
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_CANCELLED);
                return false;
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_INCH_TO_MM_ERROR_FORMAT, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Creates inch-based DWG files from mm-based DWG files by scaling all content from mm to inch units.
        /// This method discovers all DWG files in the package and converts them using AutoCAD.
        /// </summary>
        /// <param name="eclassPackagePath">Path to the ECLASS package containing DWG files</param>
        /// <param name="cancellationToken">Cancellation token for cooperative cancellation</param>
        /// <param name="overwrite">Whether to overwrite existing DWG files or skip if they exist</param>
        /// <returns>True if all files processed successfully, false if failed or cancelled</returns>
        public async Task<bool> CreateInchDwgFromMmDwgAsync(string eclassPackagePath, CancellationToken cancellationToken = default, bool overwrite = true)
        {
            try
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_START);

                // Check for cancellation before starting
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_CANCELLED_START);
                    return false;
                }

                // Discover all DWG files in the package
                Logger.Info("Discovering DWG files for conversion...");
                var dwgFiles = GetAllDwgFiles(eclassPackagePath);
                
                if (dwgFiles.Count == 0)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_NO_DWG_FOUND_COMPLETE);
                    return true;
                }

                // Delete any existing output files before processing
                var filesToProcess = new List<string>();
                foreach (var dwgFile in dwgFiles)
                {
                    if (File.Exists(dwgFile))
                    {
                        // Same rule as the inch-to-mm path: deleting derived files may delete the
                        // entry itself, so only files that survive are converted.
                        DeleteInchAndMmOutputDwgs(dwgFile);
                        if (File.Exists(dwgFile))
                        {
                            filesToProcess.Add(dwgFile);
                        }                            
                    }
                }
                if (filesToProcess.Count == 0)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_ALL_DWG_CONVERTED);
                    return true;
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTING_MM_TO_INCH_FORMAT, filesToProcess.Count));

                // Create script for mm to inch conversion
                Logger.Info("Generating conversion script...");
                
                // Check for cancellation before script generation
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_CANCELLED_SCRIPT);
                    return false;
                }
                
                string scriptDirectory = Path.GetTempPath();
                string scriptFileName = $"MmToInchConversion_{DateTime.Now:yyyyMMdd_HHmmss}.scr";
                string scriptFilePath = Path.Combine(scriptDirectory, scriptFileName);

                if (!GenerateMmToInchConversionScr(filesToProcess, scriptFilePath, overwrite))
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_SCRIPT_GENERATION_FAILED);
                    return false;
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_CREATING_FOOTPRINTS_INCH);

                // Check for cancellation before script execution
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_CANCELLED_EXECUTION);
                    return false;
                }

                // Execute AutoCAD script
                if (!await RunAccoreconsoleScr(scriptFilePath, cancellationToken).ConfigureAwait(false))
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_SCRIPT_EXECUTION_ERROR);
                    return false;
                }

                // Verify that conversion created the expected files
                Logger.Info("Verifying conversion results...");
                
                // Check for cancellation before verification
                if (cancellationToken.IsCancellationRequested)
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_CANCELLED_VERIFY);
                    return false;
                }
                
                int convertedCount = 0;
                foreach (string dwgFile in filesToProcess)
                {
                    string directory = Path.GetDirectoryName(dwgFile) ?? string.Empty;
                    string cleanBaseFileName = GetCleanBaseFileName(dwgFile);
                    string inchName = Path.Combine(directory, cleanBaseFileName + "-inch.dwg");

                    if (File.Exists(inchName))
                    {
                        convertedCount++;
                    }
                    else
                    {
                        OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_WARNING_OUTPUT_NOT_FOUND_FORMAT, Path.GetFileName(inchName)));
                    }
                }

                // Partial success returns true here as well; false means not a single "-inch" file
                // appeared.
                if (convertedCount == filesToProcess.Count)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTED_SUCCESS_INCH_FORMAT, convertedCount));
                }
                else if (convertedCount > 0)
                {
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_CONVERTED_PARTIAL_INCH_FORMAT, convertedCount, filesToProcess.Count));
                }
                else
                {
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_NO_DWG_CONVERTED);
                    return false;
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_CANCELLED);
                return false;
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_MM_TO_INCH_ERROR_FORMAT, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Generates AutoCAD script for post-processing existing DWG files
        /// </summary>
        /// <param name="dwgFiles">List of DWG file paths to post-process</param>
        /// <param name="outputFilePath">Path where script file will be saved</param>
        /// <returns>True if script created successfully</returns>
        private bool GenerateDwgPostProcessScr(List<string> dwgFiles, string outputFilePath)
        {
            // Attempt to generate the AutoCAD script that will post-process all discovered DWG files
            try
            {

                // Delete if exists
                if (File.Exists(outputFilePath))
                {
                    try
                    {
                        File.Delete(outputFilePath);
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error deleting existing script file {outputFilePath}: {ex.Message}");
                        return false;
                    }
                }
                
                // If there are no DWG files, nothing to do
                if (dwgFiles.Count == 0)
                {
                    // This guard returns false on an empty list. PostProcessDwgFilesAsync already
                    // returns before calling here in that case.
                    OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_NO_DWG_TO_POSTPROCESS);
                    return false;
                }

                // Build the script content
                var scriptHeader = "; ========================================\n; DWG Post-Processing Script\n; Turn off the backup .bak file\n" +
"ISAVEBAK\n" +
"0\n" +
"; ========================================";

                List<string> scriptLines = new List<string> { scriptHeader };

                // Process each DWG file
                foreach (string dwgFile in dwgFiles)
                {
                    // The path is wrapped in quotes but not escaped, because _OPEN at the command
                    // prompt takes it as plain text rather than as an AutoLISP string.
                    string dwgContent = "; Process DWG file for post-processing\n" +
"_OPEN \"" + dwgFile + "\"\n" +
"INSUNITS 0\n" +
";=========================================\n" +
"(command \"_-PURGE\" \"_All\" \"*\" \"_No\")\n" +
"_ZOOM\n" +
"_E\n" +
"(command \"_SAVE\" \"\")\n" +
"; ========================================";

                    scriptLines.Add(dwgContent);
                }

                // Finalize script
                scriptLines.Add("; ========================================");
                scriptLines.Add("; Post-processing completed");
                scriptLines.Add("QUIT");

                // Write script to file using same encoding used elsewhere
                File.WriteAllLines(outputFilePath, scriptLines, ScriptFileEncoding);

                // Inform callers of progress and signal success
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_DWG_SCRIPT_GENERATED_FORMAT, outputFilePath));
                return true;
            }
            catch (System.Exception ex)
            {
                // Any exceptions during script generation are logged and returned as failure
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_DWG_SCRIPT_ERROR_FORMAT, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Processes all DWG files generated from STP files using DBX preprocessing on the UI thread
        /// </summary>
        /// <param name="stpFiles">List of STP files that were converted to DWG</param>
        /// <returns>True if processing succeeded, false if failed</returns>
        private async Task<bool> ProcessDwgFiles(List<string> stpFiles, CancellationToken cancellationToken = default, SynchronizationContext uiContext = null)
        {
            try
            {
                // The UI context is needed for every InvokeEclassPreprocessDbx call, so its
                // absence fails the whole step up front.
                if (uiContext == null)
                {
                    Logger.Error("UI context is required for DWG processing with AutoCAD APIs");
                    return false;
                }

                OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_DWG_PROCESSING_START);

                // Generate expected DWG file paths from STP files
                List<string> generatedDwgFiles = new List<string>();
                foreach (string stpFile in stpFiles)
                {
                    string stpFileNameWithoutExt = Path.GetFileNameWithoutExtension(stpFile);
                    string correspondingDwgFile = Path.Combine(Path.GetDirectoryName(stpFile) ?? string.Empty, stpFileNameWithoutExt + ".dwg");

                    if (File.Exists(correspondingDwgFile))
                    {
                        generatedDwgFiles.Add(correspondingDwgFile);
                        Logger.Info($"Found generated DWG: {Path.GetFileName(correspondingDwgFile)}");
                    }
                    else
                    {
                        Logger.Warning($"Expected DWG not found: {Path.GetFileName(correspondingDwgFile)}");
                    }
                }

                // No generated drawings is treated as success, not as an error.
                if (generatedDwgFiles.Count == 0)
                {
                    return true;
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PROCESSING_DWG_COUNT_FORMAT, generatedDwgFiles.Count));

                int successCount = 0;
                int totalFiles = generatedDwgFiles.Count;

                for (int i = 0; i < generatedDwgFiles.Count; i++)
                {
                    // Check for cancellation before processing each DWG file
                    if (cancellationToken.IsCancellationRequested)
                    {
                        OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_DWG_CANCELLED_USER);
                        return false;
                    }

                    string dwgFile = generatedDwgFiles[i];
                    OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_PROCESSING_DWG_FILE_FORMAT, i + 1, totalFiles, Path.GetFileName(dwgFile)));
                    try
                    {
                        // Use AutoCAD based DBX preprocessing
                        bool success = await InvokeEclassPreprocessDbx(dwgFile, uiContext).ConfigureAwait(false);
                        if (success)
                        {
                            successCount++;
                            Logger.Info($"Successfully processed: {Path.GetFileName(dwgFile)}");

                            // Delete the original DWG file after successful processing to keep only the final version
                            try
                            {
                                // The original is removed only after ProcessDwg reports success. A
                                // failed file keeps its source drawing.
                                if (File.Exists(dwgFile))
                                {
                                    File.Delete(dwgFile);
                                    Logger.Info($"Deleted original file: {Path.GetFileName(dwgFile)}");
                                }
                            }
                            catch (System.Exception deleteEx)
                            {
                                Logger.Warning($"Could not delete original file {dwgFile}: {deleteEx.Message}");
                                // Don't fail the operation if deletion fails - preprocessing was successful
                            }
                        }
                        else
                        {
                            Logger.Error($"Failed to process: {Path.GetFileName(dwgFile)}");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        OnProgressUpdated(Localizable.Properties.Resources.PROGRESS_DWG_PROCESSING_CANCELLED);
                        return false;
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Error($"Error processing DWG file {dwgFile}: {ex.Message}");
                    }
                }

                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_DWG_PROCESSING_COMPLETE_FORMAT, successCount, totalFiles));
                // The step succeeds if at least one drawing was processed, so individual failures
                // that were logged do not fail the run.
                return successCount > 0;
            }
            catch (System.Exception ex)
            {
                OnProgressUpdated(string.Format(Localizable.Properties.Resources.PROGRESS_DWG_PROCESSING_ERROR_FORMAT, ex.Message));
                return false;
            }
        }
    }
}
