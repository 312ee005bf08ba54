/*
 * Wraps the Electrical catalog and footprint database API, and checks the importer's databases and
 * target folders before an import runs. Every store lookup goes through the shared
 * CatalogStoreFactory singleton: each Get*Store call first rewrites the factory's connection
 * string and then reads its active store, so the factory stays pointed at whichever DB was opened
 * last. Column checks and max-length lookups build on those getters. Max lengths are kept per
 * table name in a static cache that nothing here clears. The writability checks repeat a warning
 * dialog until the target is writable or the user cancels. ToUpperCase separately uppercases text
 * but leaves paths, web addresses and unit symbols as they are.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static Autodesk.Electrical.Eclass.Importer.ImporterCommands;
using DbLib = Autodesk.Electrical.Database;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Helpers
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Maps a table name to its column-name-to-max-length map. Only GetLenghtsFromDb fills it
        /// and SetDBTableColumnMaxLenght reads it. The key is the bare table name, so a name that
        /// exists in both DBs is cached from the catalog DB, which is queried first.
        /// </summary>
        private static Dictionary<string, Dictionary<string, long>> _dbMaxLenghtCache = new Dictionary<string, Dictionary<string, long>>();

        /// <summary>
        /// Built on first use inside ToUpperCase.
        /// </summary>
        private static Regex _regexUpperCase = null;
        /// <summary>
        /// Accepts an optional drive prefix such as "C:\", any backslash-terminated folders, and a
        /// final name with a letter extension. For example, "C:\lib\part.dwg" and plain "part.dwg"
        /// both match in full.
        /// </summary>
        private static Regex _pathRegex = new Regex(@"^([a-zA-Z]+:\\)?(.+\\)*(.+\.[a-zA-z]+)$");

        public static ICatalogStore GetCatalogStore(string pathToDB)
        {
            Logger.Info($"Connecting to catalog DB: {pathToDB}");
            // A missing file raises ArgumentException before the shared factory is changed.
            if (!File.Exists(pathToDB))
                throw new ArgumentException(string.Format(Resources.DATABASE_FILE_NOT_FOUND_ERROR_FORMAT, pathToDB));

            // Setting the connection string before reading ActiveCatStore is what makes the
            // returned store point at this file. It also redirects every other user of the
            // singleton factory.
            CatalogStoreFactory.Instance.PrimaryDbConnString = pathToDB;
            var catalogStore = CatalogStoreFactory.Instance.ActiveCatStore;
            if (catalogStore == null)
                throw new InvalidOperationException(Resources.CATALOG_STORE_FACTORY_FAILED);

            // Also sets the DbStore's connection context, so that table and column queries on this
            // store go to the same file.
            catalogStore.DbStore.ConnectionContext = pathToDB;
            return catalogStore;
        }

        public static DbLib.IFootprintStore GetFootprintStore(string pathToDB)
        {
            Logger.Info($"Connecting to footprint DB: {pathToDB}");
            if (!File.Exists(pathToDB))
                throw new ArgumentException(string.Format(Resources.DATABASE_FILE_NOT_FOUND_ERROR_FORMAT, pathToDB));

            // Same order as in GetCatalogStore: connection string first, then the active store. No
            // connection context is set for footprints.
            CatalogStoreFactory.Instance.FootprintDbConnString = pathToDB;
            var footprintStore = CatalogStoreFactory.Instance.ActiveFootprintStore;
            if (footprintStore == null)
                throw new InvalidOperationException(Resources.FOOTPRINT_STORE_FACTORY_FAILED);

            return footprintStore;
        }

        public static bool CreateNewFootprintTable(DbLib.IFootprintStore footprintStore, string newTableName)
        {
            Logger.Info($"Creating new footprint table: {newTableName}");
            // Exceptions are logged and turned into false, so callers get the same result for a
            // thrown failure as for a plain refusal.
            try
            {
                var result = footprintStore.createNewFootprintTable(newTableName);
                Logger.Info($"Create footprint table operation {(result ? "succeeded" : "failed")}");
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error($"Error creating footprint table {newTableName}: {ex.Message}");
                return false;
            }
        }

        public static List<string> GetAllTableNames(DbLib.ICatalogStore catalogStore)
        {
            // For a catalog store, the table names are its category names.
            return catalogStore.getCategoryNames().ToList();
        }

        public static List<string> GetAllTableNames(DbLib.IFootprintStore footprintStore)
        {
            return footprintStore.getTableNames().ToList();
        }

        public static List<string> GetColumnNames(DbLib.ICatalogStore catalogStore, string tableName)
        {
            // CheckforCatalogDbTableColumns compares against this list with List.Contains, which
            // is a case-sensitive match.
            return catalogStore.DbStore.GetAllColumnNames(tableName);
        }

        public static Dictionary<string, long> GetColumnsMaxLengths(DbLib.ICatalogStore catalogStore, string tableName)
        {
            return catalogStore.DbStore.GetColumnsMaxLengths(tableName);
        }

        /// <summary>
        /// Ensures importer catalog/footprint DBs are writable.
        /// Shows only the custom confirmation dialog (OK / Cancel) while any DB is read-only.
        /// If the user presses OK the writable state is checked again (in case user closed other app that locked the DBs).
        /// Cancel aborts the importer command.
        /// Returns true when both DBs are writable; false if user cancels.
        /// </summary>
        public static bool EnsureImporterDbsWritableWithStoreDialog()
        {
            // Reconfigure factory first so the stores point at the importer DBs.
            CatalogStoreFactory.Instance.PrimaryDbConnString = EclassImporter.CatalogDbFile;
            CatalogStoreFactory.Instance.FootprintDbConnString = EclassImporter.FootprintDbFile;
            var catStore = CatalogStoreFactory.Instance.ActiveCatStore;
            var fpStore = CatalogStoreFactory.Instance.ActiveFootprintStore;
            // Closes over the two stores fetched above. A null store counts as not writable, and
            // true requires both stores to be writable.
            bool IsWritable()
            {
                bool catOk = catStore?.DbStore.isWriteable() ?? false;
                bool fpOk = fpStore?.DbStore.isWriteable() ?? false;
                return catOk && fpOk;
            }

            // Ensure connection context only (do not create stores).
            try
            {
                // Only the catalog store gets a connection context, as in GetCatalogStore. A
                // failure here is ignored, and the loop still tests writability.
                if (catStore != null)
                    catStore.DbStore.ConnectionContext = EclassImporter.CatalogDbFile;
            }
            catch { }

            // Each pass re-queries the same store objects. This lets a retry succeed once whatever
            // held the file has released it.
            while (!IsWritable())
            {
                // Determine which DB is locked for message (prefer catalog)
                string lockedDbPath = null;
                // The catalog is checked first, so its path is reported when both DBs are locked.
                // An exception during the check counts as locked.
                try
                {
                    if (!(catStore?.DbStore.isWriteable() ?? false))
                        lockedDbPath = EclassImporter.CatalogDbFile;
                }
                catch { lockedDbPath = EclassImporter.CatalogDbFile; }
                if (lockedDbPath == null)
                {
                    try
                    {
                        if (!(fpStore?.DbStore.isWriteable() ?? false))
                            lockedDbPath = EclassImporter.FootprintDbFile;
                    }
                    catch { lockedDbPath = EclassImporter.FootprintDbFile; }
                }

                // If both DBs became writable between the loop test and this point, lockedDbPath
                // is still null and the catalog path is shown.
                var result = Common.DialogProvider.ShowMessage(
                    string.Format(Resources.DATABASE_ACCESSIBILITY_MESSAGE, lockedDbPath ?? EclassImporter.CatalogDbFile),
                    Resources.DATABASE_LOCKED_CAPTION,
                    System.Windows.MessageBoxButton.OKCancel,
                    System.Windows.MessageBoxImage.Warning);

                // Any result other than Cancel goes round the loop and checks again.
                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    return false; // Abort importer flow
                }
                // Retry loop continues (no recreation; just re-check writable state)
            }

            return true;
        }

        /// <summary>
        /// Checks if a directory is writable by attempting to create a test file.
        /// </summary>
        /// <param name="directoryPath">The directory path to check.</param>
        /// <returns>True if the directory is writable, false otherwise.</returns>
        public static bool CheckDirectoryWriteAccess(string directoryPath, string folderType)
        {
            bool IsDirectoryWritable()
            {
                // Any exception counts as not writable, whether the folder is missing, access is
                // denied or the delete fails. A folder that does not exist therefore keeps showing
                // the dialog until the user cancels.
                try
                {
                    // The GUID gives each probe a file name that is very unlikely to collide with
                    // an existing file or another probe.
                    var testFile = Path.Combine(directoryPath, $"temp_write_test_{Guid.NewGuid()}.tmp");
                    File.WriteAllText(testFile, "test");
                    File.Delete(testFile);
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            Logger.Info($"Checking write access for {folderType} folder: {directoryPath}");
            // Each OK probes the folder again; only Cancel ends the loop with false.
            while (!IsDirectoryWritable())
            {
                var result = Common.DialogProvider.ShowMessage(
                    string.Format(Resources.FOLDER_ACCESSIBILITY_MESSAGE, folderType, directoryPath),
                    Resources.FOLDER_LOCKED_CAPTION,
                    System.Windows.MessageBoxButton.OKCancel,
                    System.Windows.MessageBoxImage.Warning);

                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    return false; // Abort importer flow
                }
            }

            return true;
        }

        /// <summary>
        /// Ensures all import target folders (panel, panel_mm, and inventor lib if configured) are writable.
        /// </summary>
        /// <returns>True if all folders are writable, false if user cancels.</returns>
        public static bool EnsureImportFoldersWritableWithDialog()
        {
            Logger.Info("Checking write access to import target folders");
            try
            {
                // Check DWG/panel folders
                var pathToPanelsFolderInConfig = ImportPathHelper.GetPathToPanelsFolder();
                // Both subfolders sit under the configured panels folder. For example, a setting
                // of D:\Lib gives D:\Lib\panel and D:\Lib\panel_mm.
                var panelFolder = Path.Combine(pathToPanelsFolderInConfig, "panel");
                var panelMmFolder = Path.Combine(pathToPanelsFolderInConfig, "panel_mm");

                // Checking stops at the first folder the user cancels on, so later folders are not
                // probed.
                if (!CheckDirectoryWriteAccess(panelFolder, "DWG"))
                {
                    return false;
                }

                if (!CheckDirectoryWriteAccess(panelMmFolder, "DWG"))
                {
                    return false;
                }

                // Check Inventor lib folder if configured
                var pathToInventorLib = ImportPathHelper.GetPathToInventorLib();
                // The Inventor library is optional. An empty setting or a missing folder skips the
                // check instead of failing it.
                if (!string.IsNullOrEmpty(pathToInventorLib) && Directory.Exists(pathToInventorLib))
                {
                    if (!CheckDirectoryWriteAccess(pathToInventorLib, "IPT"))
                    {
                        return false;
                    }
                }

                Logger.Info("All import target folders are writable");
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the path helpers, is logged and reported as
                // not writable, the same outcome as a cancel.
                Logger.Error(ex, "Error checking import folder accessibility");
                return false;
            }
        }

        /// <summary>
        /// Check for presence of provided columnNames in catalog DBs
        /// </summary>
        /// <param name="tableName">Table name to check column names from.</param>
        /// <param name="properties">Collection of DbColumnAttribute class instances for checking for correct columns</param>
        /// <param name="missingColumns">Will list missing columns if any found</param>
        /// <returns>True, if all properties found from DB. Otherwise false.</returns>
        internal static bool CheckforCatalogDbTableColumns(string tableName, List<DbPropertyAttribute> properties, out List<string> missingColumns)
        {
            // Assigned first so that the out list is empty, not null, when the table itself is
            // missing.
            missingColumns = new List<string>();
            // Going through GetCatalogStore repoints the shared factory at the importer catalog
            // DB, and throws if that file is absent.
            var catalogStore = DatabaseHelper.GetCatalogStore(EclassImporter.CatalogDbFile);
            if (!DatabaseHelper.GetAllTableNames(catalogStore).Contains(tableName))
            {
                Logger.Error($"{tableName} table is not found in database");
                return false;
            }

            var catalogDbColumns = DatabaseHelper.GetColumnNames(catalogStore, tableName);
            // Each property whose column is missing adds an entry, so properties that share a
            // column name can produce duplicates.
            missingColumns = properties.Where(prop => !catalogDbColumns.Contains(prop.ColumnName)).Select(prop => prop.ColumnName).ToList();
            // True exactly when missingColumns is empty. For example, properties for columns A and
            // B against table columns {A} return false, with missingColumns = ["B"].
            return properties.All(property => catalogDbColumns.Contains(property.ColumnName));
        }

        /// <summary>
        /// Same check as the overload above, but against a store the caller already holds, so the
        /// factory is not reconfigured.
        /// </summary>
        internal static bool CheckforCatalogDbTableColumns(DbLib.ICatalogStore catalogStore, string tableName, List<DbPropertyAttribute> properties, out List<string> missingColumns)
        {
            missingColumns = new List<string>();
            if (!DatabaseHelper.GetAllTableNames(catalogStore).Contains(tableName))
            {
                Logger.Error($"{tableName} table is not found in database");
                return false;
            }

            var catalogDbColumns = DatabaseHelper.GetColumnNames(catalogStore, tableName);
            missingColumns = properties.Where(prop => !catalogDbColumns.Contains(prop.ColumnName)).Select(prop => prop.ColumnName).ToList();
            return properties.All(property => catalogDbColumns.Contains(property.ColumnName));
        }

        internal static void SetDBTableColumnMaxLenght(string tableName, IEnumerable<DbPropertyAttribute> properties)
        {
            // A cache hit skips both DB queries. On a miss, GetLenghtsFromDb adds the table to the
            // cache once it finds it.
            if (!_dbMaxLenghtCache.TryGetValue(tableName, out var columnsLenghts))
            {
                // The catalog DB is tried first, and the footprint DB only if the catalog lacks
                // the table. A missing catalog file throws from GetCatalogStore before the
                // footprint DB is reached.
                columnsLenghts = GetLenghtsFromDb(tableName, EclassImporter.CatalogDbFile) ??  GetLenghtsFromDb(tableName, EclassImporter.FootprintDbFile);
                if (columnsLenghts == null)
                {
                    // When neither DB has the table, every property keeps its current MaxLenght.
                    // The miss is not cached, so the next call queries both DBs again.
                    Logger.Error($"Unable to find database table {tableName} for max lenght validation");
                    return;
                }
            }

            foreach (var prop in properties)
            {
                // A property whose column has no entry in the map keeps its current MaxLenght.
                if (columnsLenghts.TryGetValue(prop.ColumnName, out var lenght))
                {
                    prop.MaxLenght = lenght;
                }
            }
        }

        internal static string ToUpperCase(string str)
        {
            char[] invalidChars = Path.GetInvalidPathChars();
            // Because the regex is anchored, the match length is either the full string length or
            // 0. An empty string therefore passes (0 == 0) and comes back unchanged, while a null
            // str throws from Regex.Match.
            if (_pathRegex.Match(str).Length == str.Length && str.IndexOfAny(invalidChars) == -1)
                return str;//Avoid upper case conversion on path-containing strings

            if (str.StartsWith("http://", StringComparison.Ordinal) || str.StartsWith("https://", StringComparison.Ordinal))
                return str;//Avoid upper case on web address

            // Upper case for units
            if (_regexUpperCase == null)
            {
                // A unit is an optional metric prefix plus a base symbol. It must follow
                // whitespace or a digit, and be followed by ², <, whitespace, a comma, a period or
                // the end of the string. Examples are "mm" in "10mm" and "kV" in "230 kV".
                _regexUpperCase = new Regex(@"((?<=\s)|(?<=\d))(d|c|m|mc|μ|n|p|f|a|da|h|k|M|G|T|P|E)?(m|ft|V|A|g|Hz|HP|W|°?C|°?F)((?=²)|(?=<)|(?=$)|(?=\s)|(?=\,)|(?=\.))");
            }
            var output = new StringBuilder();
            var matches = _regexUpperCase.Matches(str);
            int copyFrom = 0;
            // Text between matches is uppercased with the current culture, while each matched unit
            // is copied as it is. For "Cable 10mm long", the match "mm" at index 8 yields "CABLE
            // 10" + "mm" + " LONG".
            foreach (Match match in matches)
            {
                output.Append(str.Substring(copyFrom, match.Index - copyFrom).ToUpper());
                output.Append(match.Value);
                copyFrom = match.Index + match.Length;
            }
            // Appends the text after the last match, or the whole string uppercased when nothing
            // matched.
            output.Append(str.Substring(copyFrom, str.Length - copyFrom).ToUpper());

            return output.ToString();
        }

        private static Dictionary<string, long> GetLenghtsFromDb(string tableName, string databasePath)
        {
            Dictionary<string, long> columnsLenghts;
            // Picks the footprint store when the path equals the importer footprint DB path,
            // ignoring case. Any other path is opened as a catalog DB.
            if (databasePath.Equals(EclassImporter.FootprintDbFile, StringComparison.OrdinalIgnoreCase))
            {
                var footprintStore = DatabaseHelper.GetFootprintStore(databasePath);
                // Returns null without caching when the table is absent, which lets the caller
                // fall back to the other DB.
                if (!DatabaseHelper.GetAllTableNames(footprintStore).Contains(tableName))
                    return null;
                columnsLenghts = footprintStore.DbStore.GetColumnsMaxLengths(tableName);
            }
            else
            {
                var catalogStore = DatabaseHelper.GetCatalogStore(databasePath);
                if (!DatabaseHelper.GetAllTableNames(catalogStore).Contains(tableName))
                    return null;
                columnsLenghts = catalogStore.DbStore.GetColumnsMaxLengths(tableName);
            }

            // Reached only after a cache miss for tableName in SetDBTableColumnMaxLenght, and a
            // catalog hit returns before the footprint DB is queried, so the key is new when Add
            // runs.
            _dbMaxLenghtCache.Add(tableName, columnsLenghts);
            return columnsLenghts;
        }
    }
}
