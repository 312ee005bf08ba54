/*
 * Resolves the folders the eClass import reads and writes from registry values, with file-system
 * fallbacks, and creates subfolders beneath them. The folders are the per-user Catalogs folder,
 * the shared Libs folder that holds panel footprints, and the Inventor Electrical Library.
 * GetOrCreateFolder refuses any folder name that resolves outside its base. GetBlockName turns a
 * footprint path under Libs into a slash-joined block name built from its last three segments.
 * CheckforInventorInstallation fills the shared EclassImporter Inventor fields, and
 * GetPathToInventorLib reads InventorLatestVersionInstalled from them, so it returns empty until
 * that check has found an installation.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Constants;
using Autodesk.Electrical.Eclass.Common.Enums;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using Autodesk.Electrical.Eclass.Localizable.Properties;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Helpers
{
    /// <summary>
    /// Utility class that provides methods for resolving file system paths and registry locations
    /// used during the eClass import process.
    /// </summary>
    internal static class ImportPathHelper
    {
        /// <summary>
        /// Creates a new folder within the specified base directory if it does not already exist;
        /// otherwise returns the path of the existing folder.
        /// </summary>
        internal static string GetOrCreateFolder(string baseDirectory, string folderName)
        {
            var path = Path.Combine(baseDirectory, folderName);
            // The folder name comes from import data such as a manufacturer or category, so a
            // rooted name or one containing ".." could land elsewhere. For example, base
            // C:\Libs\panel with "..\x" resolves to C:\Libs\x and is rejected. An empty name
            // resolves to the base itself and is also rejected, because the base is compared with
            // a trailing separator.
            if (!IsWithinDirectory(baseDirectory, path))
            {
                Logger.Error($"Folder name {folderName} resolves outside of {baseDirectory}");
                throw new InvalidOperationException($"Folder name '{folderName}' resolves outside of '{baseDirectory}'.");
            }

            // An existing folder is reused as is; a creation failure is logged and rethrown, so no
            // path is returned for a folder that was not made.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    Logger.Error(e, $"Unable to create directory {path}");
                    throw;
                }
            }

            return path;
        }

        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            // An empty or null base is treated as the current directory before being made
            // absolute.
            var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            // The trailing separator stops a sibling with a longer name from passing the prefix
            // test: without it, C:\Libs\panel_mm would match base C:\Libs\panel.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            // The comparison ignores case, as Windows paths do.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the path to the user-specific Catalogs folder under the user's roaming profile.
        /// The path follows the format: [AutoCAD folder location]\AeData\[Locale]\Catalogs
        /// </summary>
        internal static string GetPathToCatalogsFolder()
        {
            // Registry.GetValue returns null when the key is missing, and the "as string" cast
            // also gives null for a non-string value, so both cases fall through to the defaults
            // below.
            string autocadFolder = Registry.GetValue(FileConstants.CatalogsPathKey, "RoamingUserMyDocsAcadeFolder", null) as string;
            string locale = Registry.GetValue(FileConstants.LocaleKey, "LastLaunchedLanguage", null) as string;
            if (string.IsNullOrWhiteSpace(locale))
            {
                locale = "en-US"; // fallback (in case someone run my add-in without AutoCAD launching first)
                Logger.Error("Can't find locale key in registry.");
            }
            // Falls back both when the registry has no folder and when the folder it names does
            // not exist on disk.
            if (string.IsNullOrWhiteSpace(autocadFolder) || !Directory.Exists(autocadFolder))
            {
                autocadFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $@"{FileConstants.AeDocumentsFolderName}");
                Logger.Error("Can't find AutoCAD document folder key in registry.");
            }

            // For example, folder D:\Docs\Ae with locale en-US yields
            // D:\Docs\Ae\AeData\en-US\Catalogs.
            return Path.Combine(Path.Combine(autocadFolder, "AeData", locale), "Catalogs");
        }

        /// <summary>
        /// Retrieves the path to the public AutoCAD Electrical "Libs" folder where
        /// footprint blocks are stored.
        /// </summary>
        internal static string GetPathToPanelsFolder()
        {
            // Deal with situation where SharedSymbol can be int or string: take (int)1 as default.
            object symbolRaw = Registry.GetValue(FileConstants.PanelsPathKey, "SharedSymbol", 1);
            // The value may be stored as a DWORD or a string. A missing value (default 1), a
            // missing key (null) and any string other than "0" or "1" all map to 1. Only 0 selects
            // PublicAeFolder; every other value selects PublicAeLibsFolder.
            int? sharedSymbol = symbolRaw switch
            {
                int i          => i,
                string s when s == "0" || s == "1" => int.Parse(s),
                _              => 1
            };

            string path = Registry.GetValue(FileConstants.PanelsPathKey, sharedSymbol == 0 ? "PublicAeFolder" : "PublicAeLibsFolder", null) as string;
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), FileConstants.AePublicFoldersPath); // fallback
            }
            // "Libs" is appended to whichever folder was chosen, whether from the registry or the
            // CommonDocuments fallback.
            path = Path.Combine(path, "Libs");

            if (!Directory.Exists(path))
            {
                // This second attempt uses the PublicAeLibsFolder value as is, without appending
                // Libs. If that value is absent, Directory.Exists(null) is false and the method
                // throws.
                path = Registry.GetValue(FileConstants.PanelsPathKey, "PublicAeLibsFolder", null) as string;

                if (!Directory.Exists(path))
                {
                    Logger.Error("Unable to locate fooprints directory: " + path);
                    throw new DirectoryNotFoundException(
                        string.Format(Resources.FOOTPRINT_DIR_NOT_FOUND_ERROR_FORMAT, path));
                }
            }

            return path;
        }

        /// <summary>
        /// Attempts to locate the Inventor Electrical Library directory by reading
        /// the installed version from the registry and subsequently the project path
        /// from the Inventor Electrical Project configuration file.
        /// </summary>
        internal static string GetPathToInventorLib()
        {
            string path = string.Empty;
            try
            {
                // Without a version recorded by CheckforInventorInstallation there is no registry
                // key to read, so the result is empty.
                if (string.IsNullOrEmpty(EclassImporter.InventorLatestVersionInstalled))
                {
                    return string.Empty;
                }
                
                Logger.Info("Getting inventor electrical library path from registry");
                var inventorVersionNumberPath = Path.Combine("HKEY_LOCAL_MACHINE\\SOFTWARE\\Autodesk\\Inventor",
                    EclassImporter.InventorLatestVersionInstalled);
                var aeProjectDirectory = Registry.GetValue(inventorVersionNumberPath, "CommonAdskInvFolder",
                                          null) as string
                                      ?? string.Empty;
                if (string.IsNullOrEmpty(aeProjectDirectory))
                {
                    Logger.Error("Unable to locate Inventor Electrical Library - No value in registry found.");
                    return string.Empty;
                }
                string aeProjectFile = Path.Combine(aeProjectDirectory, "Inventor Electrical Project.ipj");
                if (File.Exists(aeProjectFile))
                {
                    XDocument projDoc = XDocument.Load(aeProjectFile);
                    // Takes the first ProjectPath element that is either marked pathtype="Library"
                    // or named "Inventor Electrical Library", then reads its Path child. A missing
                    // element or child leaves path empty.
                    path = projDoc.Descendants("ProjectPath")
                                      .FirstOrDefault(x =>
                                          (string)x.Attribute("pathtype") == "Library" ||
                                          (string)x.Element("PathName") == "Inventor Electrical Library")?
                                      .Element("Path")?.Value
                                  ?? string.Empty;

                    // An empty path also fails this check.
                    if (!Directory.Exists(path))
                    {
                        Logger.Error("Unable to locate Inventor Electrical Library directory: " + path);
                        throw new EclassImportException(
                            ImportStages.UnknownStage,
                            ImportErrorCode.LibraryDirNotExist);
                    }
                }
                else
                    Logger.Error("Unable to find the 'Inventor Electrical Project.ipj' file.");
            }
            catch (Exception ex)
            {
                // This catch covers every failure above, including the exception thrown for a
                // missing library directory. Callers therefore receive whatever path held at that
                // point rather than an exception.
                Logger.Error("Unable to locate Inventor Electrical Library due to error : " + ex.Message);
            }

            return path;
        }

        internal static string GetBlockName(string path)
        {
            //Path to footprint looks like:
            //AE_ROOT\Libs\panel_mm\<Manufacturer>\<Category>\<FootprintName>
            string[] parts = path.Split(Path.DirectorySeparatorChar);
            int partCounter = parts.Length - 3;

            // A path with fewer than three segments cannot supply manufacturer, category and file
            // name.
            if (parts.Length < 3)
            {
                Logger.Error("Unable to generate block name. Provided footprint path " + path + " is incorrect.");
                throw new InvalidOperationException(
                    string.Format(Resources.FOOTPRINT_PATH_INVALID_ERROR_FORMAT, path));
            }

            // Uses the last three segments, dropping the file extension. For example,
            // ...\Libs\panel\Maker\Relays\K1.dwg gives "Maker/Relays/K1".
            return $@"{parts[partCounter++]}/{parts[partCounter++]}/{Path.GetFileNameWithoutExtension(parts[partCounter++])}";
        }

        /// <summary>
        /// Checks for the presence of Autodesk Inventor in the registry by reading
        /// installed versions and verifying that the executable and the electrical project file exist.
        /// </summary>
        internal static bool CheckforInventorInstallation()
        {
            // get the keys
            List<string> keyNames = new List<string>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Autodesk\\Inventor"))
            {
                if (key != null)
                {
                    string[] savedKeyNames = key.GetSubKeyNames();
                    foreach (var keyName in savedKeyNames)
                    {
                        // Only subkeys containing a digit are kept as version candidates, such as
                        // RegistryVersion28.0.
                        if (keyName.Any(char.IsDigit))
                        {
                            keyNames.Add(keyName);
                        }
                    }
                }
            }
            //Order the KeyNames according to Version number.
            keyNames = keyNames.Select(v => new Version(v.Replace("RegistryVersion", string.Empty)))
                .OrderByDescending(v => v).Select(v => $@"{"RegistryVersion"}{v}").ToList();

            // By here keyNames is ordered newest first by parsing the text after "RegistryVersion"
            // as a Version, so RegistryVersion28.0 comes before RegistryVersion27.0.
            var inventorInstalled = new List<string>();
            foreach (var keyName in keyNames)
            {
                var invTestLocation =
                    Registry.GetValue(Path.Combine("HKEY_LOCAL_MACHINE\\SOFTWARE\\Autodesk\\Inventor", keyName),
                        "InventorLocation",
                        null) as string
                    ?? string.Empty;
                // A version qualifies only if Inventor.exe exists in its InventorLocation and
                // Inventor Electrical Project.ipj exists in its CommonAdskInvFolder.
                if (!string.IsNullOrEmpty(invTestLocation) && File.Exists(Path.Combine(invTestLocation, "Inventor.exe")))
                {
                    //Check for InventorElectrical project Existence.
                    var aeProjectDirectory = Registry.GetValue(
                            Path.Combine("HKEY_LOCAL_MACHINE\\SOFTWARE\\Autodesk\\Inventor", keyName),
                            "CommonAdskInvFolder",
                            null) as string
                        ?? string.Empty;
                    if (!string.IsNullOrEmpty(aeProjectDirectory) && File.Exists(Path.Combine(aeProjectDirectory, "Inventor Electrical Project.ipj")))
                    {
                        inventorInstalled.Add(keyName);
                        // Set only while still null, so the newest qualifying location wins unless
                        // an earlier call has already set it.
                        if (EclassImporter.InventorInstalledLocation == null)
                        {
                            EclassImporter.InventorInstalledLocation = invTestLocation;
                        }
                    }
                }
            }

            if (inventorInstalled.Count > 0)
            {
                // The newest qualifying version, which GetPathToInventorLib later uses to build
                // its registry key.
                EclassImporter.InventorLatestVersionInstalled = inventorInstalled.First();
                return true;
            }
            return false;
        }
    }
}
