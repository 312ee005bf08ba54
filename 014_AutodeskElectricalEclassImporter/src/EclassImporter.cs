/*
 * Imports the products of a BMEcat XML file into the catalog and footprint Access databases and
 * copies each product's 3D file into the Inventor library folder, writing a per-product report as
 * it goes. StartImport parses the file and pairs each product with its validated component entry
 * by supplier PID. It then writes the catalog entities with one transaction per table, writes
 * footprints with one transaction per upper-cased manufacturer, and finally copies part files one
 * by one. Shared static state is the pair of database paths fixed at type initialization, a lazily
 * loaded category-name map and a lazily created temp folder. InitializeMappingFiles separately
 * seeds the user's mapping XML files and caches the validated categories, while
 * ValidateTargetDirectories and CheckIfDBAccessible check the databases before an import.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Constants;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer.Utils;
using Autodesk.Electrical.Eclass.Importer.Models;
using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using Autodesk.Electrical.Eclass.Importer.Utils.Creators;
using Autodesk.Electrical.Eclass.Importer.Utils.Helpers;
using Autodesk.Electrical.Eclass.Localizable.Properties;

using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Autodesk.Electrical.Eclass.Importer
{
    public static class EclassImporter
    {
        /// <summary>
        /// Relative folder that TempFolder places under the roaming application-data folder.
        /// </summary>
        private const string _tempFolderPath = @"Autodesk\ECLASS Importer";

        /// <summary>
        /// Holds the catalog and footprint database paths in that order; ValidateTargetDirectories
        /// and CheckIfDBAccessible walk it and stop at the first problem file. The second entry is
        /// built from the same folder and name as FootprintDbFile.
        /// </summary>
        private static readonly string[] _databaseFiles;
        /// <summary>
        /// Maps catalog table names to display category names for the report. StartImport fills it
        /// through a ref call only while it is empty, so if the catalog yields no names it is
        /// queried again on every import.
        /// </summary>
        private static Dictionary<string, string> _categoryNamesMapping = new Dictionary<string, string>();

        /// <summary>
        /// Runs once per process, so the catalog folder is resolved a single time and every path
        /// below stays fixed afterwards.
        /// </summary>
        static EclassImporter()
        {
            var catalogFolder = ImportPathHelper.GetPathToCatalogsFolder();
            CatalogDbFile = Path.Combine(catalogFolder, "default_cat.mdb");
            FootprintDbFile = Path.Combine(catalogFolder, "footprint_lookup.mdb");
            _databaseFiles = new[] { CatalogDbFile, Path.Combine(catalogFolder, "footprint_lookup.mdb") };
        }

        public static string CatalogDbFile { get; }
        public static string FootprintDbFile { get; }

        /// <summary>
        /// Lazily resolves the folder on first read, creates it if it is missing, and returns the
        /// cached path on later reads.
        /// </summary>
        public static string TempFolder
        {
            get
            {
                if (String.IsNullOrEmpty(eclassImporterTempFolder))
                {
                    eclassImporterTempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _tempFolderPath);
                    if (!Directory.Exists(eclassImporterTempFolder))
                    {
                        Directory.CreateDirectory(eclassImporterTempFolder);
                    }
                }

                return eclassImporterTempFolder;
            }
        }

        /// <summary>
        /// Any exception thrown while probing for Inventor is reported as not installed rather than
        /// passed to the caller.
        /// </summary>
        public static bool IsInventorInstalled
        {
            get
            {
                try
                {
                    return ImportPathHelper.CheckforInventorInstallation();
                }
                catch
                {
                    return false;
                }
            }
        }

        public static string InventorLatestVersionInstalled { get; set; }

        public static string InventorInstalledLocation { get; set; }

        /// <summary>
        /// Throws FileNotFoundException for the first database in _databaseFiles that is missing,
        /// so the catalog is checked before the footprint file.
        /// </summary>
        public static void ValidateTargetDirectories()
        {
            foreach (var databaseFile in _databaseFiles)
            {
                if (!File.Exists(databaseFile))
                {
                    Logger.Error($"Default catalog could not be located. {databaseFile}");

                    throw new FileNotFoundException(Resources.CATALOG_DB_NOT_FOUND_ERROR, databaseFile);
                }
            }

            // The return value is discarded; the call is kept only for what it does while
            // resolving the panels folder.
            ImportPathHelper.GetPathToPanelsFolder();
        }

        /// <summary>
        /// Treats a database as locked when an Access lock file sits beside it, for example
        /// default_cat.ldb next to default_cat.mdb. It returns false at the first locked file and
        /// puts that path in dbPath; on success dbPath stays null.
        /// </summary>
        public static bool CheckIfDBAccessible(out string dbPath)
        {
            dbPath = null;
            foreach (var databaseFile in _databaseFiles)
            {
                // GetDirectoryName returns null only for a root path, which is turned into an
                // exception here instead of being passed to Path.Combine.
                var accessible = !File.Exists(Path.Combine(Path.GetDirectoryName(databaseFile) ?? throw new NullReferenceException(),
                    Path.GetFileNameWithoutExtension(databaseFile) + ".ldb"));
                if (accessible)
                {
                    Logger.Info($"Database available: {databaseFile}");
                }
                else
                {
                    Logger.Error($"Database locked by other process: {databaseFile}");
                }
                if (!accessible)
                {
                    dbPath = databaseFile;
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Runs the whole import for one file in three stages: catalog rows, then footprints, then
        /// 3D parts. Every cancellation check before the part stage returns a failed result with
        /// zero counts, even when catalog rows have already been written. Errors are turned into
        /// report lines and a failed result, except TransactionFailed, which is rethrown.
        /// </summary>
        public static ImportResult StartImport(EclassImportArgs args)
        {
            try
            {
                int componentsCount = 0;
                int footprintsCount = 0;
                int partsCount = 0;
                var filePath = args.File.FilePath;

                Logger.Info($"Importer.StartImport is initiated for {filePath}.");

                if (args.CancellationToken.IsCancellationRequested)
                {
                    Logger.Info($"Import canceled before processing {filePath}.");
                    return new ImportResult(false, 0, 0, 0);
                }

                if (_categoryNamesMapping.Count == 0)
                {
                    // The map is filled through a ref argument and is reused by the report loop at
                    // the end to show mapped category names.
                    DatabaseHelper.GetCatalogStore(CatalogDbFile).getComponentCategoryNames(ref _categoryNamesMapping);
                }
                if (!File.Exists(filePath))
                {
                    throw new FileNotFoundException(Resources.BMECAT_FILE_NOT_FOUND_ERROR, filePath);
                }

                if (args.CancellationToken.IsCancellationRequested)
                {
                    Logger.Info($"Import canceled before parsing XML file {filePath}.");
                    return new ImportResult(false, 0, 0, 0);
                }

                Logger.Info($"Parsing XML file {filePath}.");
                // A null or empty result becomes an InvalidOperationException, which the general
                // catch below turns into a report line and a failed result.
                var products = BMEcatParser.Parse(filePath);

                if (products == null || !products.Any())
                {
                    throw new InvalidOperationException(string.Format(Resources.VALIDATION_REPORT_NO_COMPONENTS_ERROR_FORMAT, filePath));
                }

                if (args.CancellationToken.IsCancellationRequested)
                {
                    Logger.Info($"Import canceled after parsing XML file {filePath}.");
                    return new ImportResult(false, 0, 0, 0);
                }

                Logger.Info($"Beginning import of {products.Count()} products from {filePath}.");

                var totalProducts = products.Count();
                Logger.Info($"Collecting valid products for batch import from {filePath}.");
                var importObjects = new List<ImportObject>();
                var processedCount = 0;

                foreach (var product in products)
                {
                    processedCount++;
                    // Checks for cancellation only on every hundredth product; with 250 products
                    // the checks fall at 100 and 200.
                    if (processedCount % 100 == 0)
                    {
                        if (args.CancellationToken.IsCancellationRequested)
                        {
                            Logger.Info($"Import canceled during product collection at {processedCount}/{totalProducts} in {filePath}.");
                            return new ImportResult(false, 0, 0, 0);
                        }
                    }

                    // Products without details, without a component whose UniquePIDNumber equals
                    // the SupplierPID, or whose status is not Correct are skipped without a report
                    // line. When PIDs repeat, the first matching component wins.
                    if (product.Details != null)
                    {
                        var componentInfo = args.File.Components.FirstOrDefault(m => m.UniquePIDNumber.Equals(product.SupplierPID));

                        if (componentInfo != null)
                        {
                            if (componentInfo.Status.Equals(ValidationStatus.Correct))
                            {
                                var entityObject = ACADeEntityCreator.CreateEntity(product, componentInfo.Category, componentInfo.PartFilePath);

                                // A single entity that cannot be built aborts the whole file
                                // through the general catch, so nothing is written to the catalog.
                                if (entityObject == null)
                                {
                                    throw new InvalidOperationException(string.Format(Resources.CATALOG_ENTITY_CREATE_ERROR_FORMAT, product));
                                }

                                var importObject = new ImportObject(entityObject, componentInfo);

                                importObjects.Add(importObject);
                                Logger.Info($"Collected product {componentInfo.DbPIDNumber ?? componentInfo.UniquePIDNumber} for batch import.");
                            }
                        }
                    }
                }

                // When every product was skipped, nothing is imported and the result is a failure
                // rather than a success with zero counts.
                if (!importObjects.Any())
                {
                    Logger.Info($"No valid products found for import in {filePath}.");
                    return new ImportResult(false, 0, 0, 0);
                }

                Logger.Info($"Collected {importObjects.Count} valid products. Starting single transaction catalog import.");

                if (args.CancellationToken.IsCancellationRequested)
                {
                    Logger.Info("Import canceled before catalog batch processing.");
                    return new ImportResult(false, 0, 0, 0);
                }

                // Catalog writes must succeed before footprints are attempted, because a failure
                // here returns at once.
                var catalogImportSuccess = ImportEclassProductsWithTransaction(importObjects, args.CancellationToken);

                if (!catalogImportSuccess)
                {
                    Logger.Error("Catalog batch import failed. Import terminated.");
                    return new ImportResult(false, 0, 0, 0);
                }

                Logger.Info($"Catalog batch import completed successfully for {importObjects.Count} products.");
                // Counts every collected object, including any that the catalog stage left out
                // because they had no property set for their table.
                componentsCount = importObjects.Count;

                Logger.Info($"Starting footprint and parts processing for {importObjects.Count} products.");

                if (args.CancellationToken.IsCancellationRequested)
                {
                    Logger.Info("Import canceled before footprint batch processing.");
                    return new ImportResult(false, 0, 0, 0);
                }

                var footprintSuccess = ImportFootprintsWithTransaction(importObjects, args.CancellationToken);

                if (footprintSuccess)
                {
                    // Uses the same filter as ImportFootprintsWithTransaction, so the count
                    // matches the objects sent to the footprint database.
                    footprintsCount = importObjects
                        .Where(obj => !string.IsNullOrEmpty(obj.FootprintPath) &&
                                     !string.IsNullOrEmpty(obj.FootprintPath_mm) &&
                                     obj.Entity.TryGetPropertySet(obj.Entity.TableName, out _))
                        .ToList().Count;

                    Logger.Info($"Footprint batch operations completed successfully for {footprintsCount} products.");
                }
                else
                {
                    Logger.Warning("Footprint batch operations failed, but catalog import succeeded.");
                    args.ReportWriter.WriteText(Resources.IMPORT_REPORT_2D_FAILED);
                }
                Logger.Info($"Starting individual 3D part file processing for {importObjects.Count} products.");

                // Here cancellation breaks out of the loop instead of returning, so the result is
                // still a success carrying the parts counted so far.
                foreach (var importObject in importObjects)
                {
                    if (args.CancellationToken.IsCancellationRequested)
                    {
                        Logger.Info($"Import canceled during 3D part processing for {importObject.UniquePIDNumber}.");
                        break;
                    }
                    args.ReportWriter.WriteText(string.Format(Resources.VALIDATION_REPORT_COMPONENT_FORMAT, importObject.UniquePIDNumber));
                    args.ReportWriter.WriteText(string.Format(Resources.IMPORT_REPORT_COMPONENT_MANUFACTURER_NAME_FORMAT, importObject.Entity.Manufacturer));
                    var categoryReportLine = string.Format(Resources.IMPORT_REPORT_COMPONENT_CATEGORY_FORMAT, importObject.Entity.TableName);
                    // Uses the mapped display name when one exists, for example a line that shows
                    // both the table name and its category name instead of the table name alone.
                    if (_categoryNamesMapping.TryGetValue(importObject.Entity.TableName, out var categoryValue))
                    {
                        categoryReportLine = string.Format(Resources.IMPORT_REPORT_COMPONENT_CATEGORY_WITH_MAPPING_FORMAT, importObject.Entity.TableName, categoryValue);
                    }
                    args.ReportWriter.WriteText(categoryReportLine);
                    // Footprint paths are reported only when the footprint stage succeeded and the
                    // object had both paths, matching the objects that stage wrote.
                    if (footprintSuccess && !string.IsNullOrEmpty(importObject.FootprintPath) && !string.IsNullOrEmpty(importObject.FootprintPath_mm))
                    {
                        args.ReportWriter.WriteText(string.Format(Resources.IMPORT_REPORT_2D_FORMAT, importObject.FootprintPath));
                        args.ReportWriter.WriteText(string.Format(Resources.IMPORT_REPORT_2D_MM_FORMAT, importObject.FootprintPath_mm));
                    }
                    // An empty PartPath counts as success without copying anything, so the product
                    // is neither counted as a part nor reported as a failed 3D import. Exceptions
                    // from copying are not caught in ImportPartFile and end the whole import
                    // through the general catch.
                    var partImportSuccess = string.IsNullOrEmpty(importObject.PartPath)
                            || ImportPartFile(importObject);
                    if (!string.IsNullOrEmpty(importObject.PartPath) & partImportSuccess)
                    {
                        partsCount++;
                        args.ReportWriter.WriteText(string.Format(Resources.IMPORT_REPORT_3D_FORMAT, importObject.PartPath));
                    }
                    else if (!partImportSuccess)
                    {
                        Logger.Warning($"3D part import failed for {importObject.UniquePIDNumber}.");
                        args.ReportWriter.WriteText(Resources.IMPORT_REPORT_3D_FAILED);
                    }
                    args.ReportWriter.WriteText(string.Empty);
                    // Invoked once per product, after its report block, so progress advances by
                    // one per product.
                    args.ProgressReport.Invoke();
                }

                return new ImportResult(true, componentsCount, footprintsCount, partsCount);
            }
            catch (EclassImportException ex)
            {
                // TransactionFailed is passed to the caller unchanged; every other import error is
                // logged and reported, and the file is marked failed.
                if (ex.ErrorCode == Common.Enums.ImportErrorCode.TransactionFailed)
                {
                    throw;
                }

                var rootMessage = string.Format(Resources.XML_IMPORT_FAILED_FORMAT, args.File.FilePath, ex.InnerException?.Message);
                Logger.Error(rootMessage);
                // Report-writing errors are swallowed so that an error in the report cannot
                // replace the error being handled.
                try
                {
                    args.ReportWriter.WriteText(rootMessage);
                    if (!string.IsNullOrWhiteSpace(ex.Message))
                    {
                        args.ReportWriter.WriteText(string.Format(Resources.REPORT_DETAILS_FORMAT, ex.Message));
                    }
                    args.ReportWriter.WriteText(string.Format(Resources.REPORT_SEE_LOG_FORMAT, Logger.LogFile));
                }
                catch { }
                return new ImportResult(false, 0, 0, 0);
            }
            catch (FormatException ex)
            {
                Logger.Error(ex);
                // Format errors show a modal error dialog in addition to the report line, so this
                // path needs a UI thread to be usable.
                DialogProvider.ShowErrorMessage(Resources.INCORRECT_FORMAT_MESSAGE,
                    Resources.INVALID_INPUT_DATA_CAPTION, MessageBoxButton.OK);

                try
                {
                    args.ReportWriter.WriteText(string.Concat(Resources.INCORRECT_FORMAT_MESSAGE, " ", string.Format(Resources.REPORT_DETAILS_FORMAT, ex.Message)));
                    args.ReportWriter.WriteText(string.Format(Resources.REPORT_SEE_LOG_FORMAT, Logger.LogFile));
                }
                catch { }
                return new ImportResult(false, 0, 0, 0);
            }
            catch (Exception ex)
            {
                Logger.Error("Unable to import the component due to error - " + ex.Message);

                try
                {
                    args.ReportWriter.WriteText(string.Format(Resources.COMPONENT_IMPORT_ERROR_FORMAT, ex.Message));
                    args.ReportWriter.WriteText(string.Format(Resources.REPORT_SEE_LOG_FORMAT, Logger.LogFile));
                }
                catch { }
                return new ImportResult(false, 0, 0, 0);
            }
        }

        private static string eclassImporterTempFolder;

        /// <summary>
        /// Copies each missing mapping file into the user's Eclass folder from an embedded
        /// resource, never overwriting a file the user already has. It then validates every
        /// category map and caches the results. The cache is updated only if every map is valid;
        /// otherwise a single CategoryMapInvalid exception lists the errors for all files.
        /// </summary>
        public static void InitializeMappingFiles()
        {
            try
            {
                // Registry.GetValue returns null when the value or key is absent, and the code
                // then falls back to the user's Documents folder.
                var userDocMappingFolder = Path.Combine(Registry.GetValue(FileConstants.CatalogsPathKey, "RoamingUserMyDocsAcadeFolder", null) as string ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Eclass");
                Directory.CreateDirectory(userDocMappingFolder);
                // The manufacturer config is copied along with the category maps but is not
                // validated in the loop below.
                var filesToCopy = FileConstants.CategoryMapFileName.Values.Append(@"Resources\ManufacturerMappingConfig.xml");
                foreach (var sourceFilePath in filesToCopy)
                {
                    var fileName = Path.GetFileName(sourceFilePath);
                    var destinationPath = Path.Combine(userDocMappingFolder, fileName);
                    if (!File.Exists(destinationPath))
                    {
                        // Derives the resource name from the file name; for example
                        // ManufacturerMappingConfig.xml maps to
                        // Autodesk.Electrical.Eclass.Importer.Resources.ManufacturerMappingConfigReserveCopy.xml.
                        var resourceName = $"Autodesk.Electrical.Eclass.Importer.Resources.{Path.GetFileNameWithoutExtension(sourceFilePath)}ReserveCopy.xml";
                        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                        {
                            if (stream is null)
                            {
                                // Raised with the TransactionFailed code, so StartImport-style
                                // handlers that test for that code treat it as fatal.
                                throw new EclassImportException(Common.Enums.ImportStages.Initialization, Common.Enums.ImportErrorCode.TransactionFailed, "Embedded resource not found: " + resourceName, null);
                            }
                            using (var file = new FileStream(destinationPath, FileMode.Create, FileAccess.Write))
                            {
                                stream.CopyTo(file);
                            }
                        }
                    }
                }

                var errorMessages = new List<string>();
                var categories = new Dictionary<string, List<XmlCategory>>();
                foreach (var cat in FileConstants.CategoryMapFileName)
                {
                    var key = cat.Key;
                    var fileName = Path.GetFileName(cat.Value);
                    var filePath = Path.Combine(userDocMappingFolder, fileName);
                    var (errors, result) = XmlParser.ValidateCategoryMapXml(filePath);

                    // Errors are collected for every file before throwing, so one exception
                    // reports all invalid maps, each under its own file header.
                    if (errors.Count > 0)
                    {
                        errorMessages.Add(string.Format(Resources.CATEGORYMAP_FILE_HEADER_FORMAT, fileName));
                        errorMessages.AddRange(errors.Select(e => string.Format(Resources.CATEGORYMAP_ERROR_LIST_ITEM_FORMAT, e)));
                    }
                    else
                    {
                        categories[key] = result;
                    }
                }

                if (errorMessages.Count > 0)
                {
                    var fullMessage = string.Join(Environment.NewLine, errorMessages);
                    throw new EclassImportException(Common.Enums.ImportStages.Initialization, Common.Enums.ImportErrorCode.CategoryMapInvalid, fullMessage, null);
                }

                // Reached only when no map had errors, so the cache is never filled with a partial
                // set.
                foreach (var kvp in categories)
                {
                    EclassMappings.SetCachedCategories(kvp.Key, kvp.Value);
                }
            }
            catch (EclassImportException)
            {
                throw;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex, "Permission denied during category map initialization.");
                throw new EclassImportException(Common.Enums.ImportStages.Initialization, Common.Enums.ImportErrorCode.CategoryMapNoPermission, Resources.CATEGORY_MAP_PERMISSION_ERROR, null);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unexpected error during category map initialization.");
                // Unexpected failures also carry the CategoryMapNoPermission code, with the
                // original message placed in the text.
                throw new EclassImportException(Common.Enums.ImportStages.Initialization, Common.Enums.ImportErrorCode.CategoryMapNoPermission, string.Format(Resources.CATEGORY_MAP_UNEXPECTED_ERROR_FORMAT, ex.Message), null);
            }
        }

        /// <summary>
        /// Returns true for a null or empty list. Entities without a property set for their own
        /// table are dropped, and the rest are grouped by table name with one transaction each. The
        /// first failing table or a cancellation returns false without revisiting tables already
        /// processed.
        /// </summary>
        internal static bool ImportEclassProductsWithTransaction(List<ImportObject> importObjects, CancellationToken cancelToken)
        {
            if (importObjects == null || !importObjects.Any())
            {
                return true;
            }

            var catalogDB = DatabaseHelper.GetCatalogStore(CatalogDbFile);

            var groupedByTable = importObjects
                .Where(obj => obj.Entity.TryGetPropertySet(obj.Entity.TableName, out _))
                .GroupBy(obj => obj.Entity.TableName);

            foreach (var tableGroup in groupedByTable)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }

                var tableName = tableGroup.Key;
                var tableObjects = tableGroup.ToList();

                if (!EclassEditModeOperations.ExecuteInTransaction(catalogDB, tableName, tableObjects))
                {
                    Logger.Error($"Failed to import objects for table {tableName}");
                    return false;
                }

                Logger.Info($"Successfully imported {tableObjects.Count} objects to table {tableName}");
            }

            return true;
        }

        /// <summary>
        /// Returns true for a null or empty list. Only objects with both footprint paths and a
        /// property set for their table take part. They are grouped by upper-cased manufacturer, so
        /// "Acme" and "ACME" share one table and one transaction. The first failure or cancellation
        /// returns false.
        /// </summary>
        internal static bool ImportFootprintsWithTransaction(List<ImportObject> importObjects, CancellationToken cancelToken)
        {
            if (importObjects == null || !importObjects.Any())
            {
                return true;
            }

            var footprintStore = DatabaseHelper.GetFootprintStore(FootprintDbFile);

            var groupedByManufacturer = importObjects
                .Where(obj => !string.IsNullOrEmpty(obj.FootprintPath) &&
                             !string.IsNullOrEmpty(obj.FootprintPath_mm) &&
                             obj.Entity.TryGetPropertySet(obj.Entity.TableName, out _))
                .GroupBy(obj => obj.Entity.Manufacturer.ToUpper());

            foreach (var manufacturerGroup in groupedByManufacturer)
            {
                if (cancelToken.IsCancellationRequested)
                {
                    return false;
                }

                var manufacturerName = manufacturerGroup.Key;
                var objects = manufacturerGroup.ToList();

                // Called before each transaction because a manufacturer's table may not exist yet;
                // the key is already upper case, as EnsureManufacturerTableExists requires.
                EnsureManufacturerTableExists(footprintStore, manufacturerName);

                if (!EclassEditModeOperations.ExecuteInTransaction(footprintStore, manufacturerName, objects))
                {
                    Logger.Error($"Failed to import footprints for manufacturer {manufacturerName}");
                    return false;
                }

                Logger.Info($"Successfully imported {objects.Count} footprints for manufacturer {manufacturerName}");
            }
            return true;
        }

        /// <summary>
        /// Ensures the footprint database has a table for the specified manufacturer.
        /// </summary>
        /// <param name="footprintStore">Footprint store instance</param>
        /// <param name="manufacturerName">Manufacturer name (must be uppercase)</param>
        private static void EnsureManufacturerTableExists(Autodesk.Electrical.Database.IFootprintStore footprintStore, string manufacturerName)
        {
            var existingTables = DatabaseHelper.GetAllTableNames(footprintStore);

            // Table names are compared exactly, so the caller's upper-casing decides whether an
            // existing table is found.
            if (!existingTables.Contains(manufacturerName))
            {
                Logger.Info($"Creating new table in footprint database for manufacturer {manufacturerName}");
                DatabaseHelper.CreateNewFootprintTable(footprintStore, manufacturerName);

                // Re-reads the table list after creation and throws if the new table is still
                // absent, so a silent creation failure cannot reach the transaction.
                var tablesAfterCreation = DatabaseHelper.GetAllTableNames(footprintStore);
                if (!tablesAfterCreation.Contains(manufacturerName))
                {
                    throw new InvalidOperationException(string.Format(Resources.MANUFACTURER_TABLE_CREATE_ERROR_FORMAT, manufacturerName));
                }
            }
        }

        /// <summary>
        /// Copies one 3D file into InventorLib/TableName/Manufacturer/Catalog and reports whether
        /// the copy exists afterwards. The folders are created before the source is checked, so a
        /// missing source still leaves them behind.
        /// </summary>
        private static bool ImportPartFile(ImportObject importObject)
        {
            var extension = Path.GetExtension(importObject.PartPath);
            // Used only in log text; the destination extension is chosen separately below.
            var partType = extension.Equals(".iam", StringComparison.OrdinalIgnoreCase) ? "assembly" : "part";
            Logger.Info("Starting the 3D " + partType + " import for product " + importObject.UniquePIDNumber);
            var destinationPath = ImportPathHelper.GetOrCreateFolder(
                ImportPathHelper.GetOrCreateFolder(
                    ImportPathHelper.GetOrCreateFolder(
                        ImportPathHelper.GetPathToInventorLib(), importObject.Entity.TableName), importObject.Entity.Manufacturer), importObject.Entity.Catalog);

            if (String.IsNullOrEmpty(importObject.PartPath) || !File.Exists(importObject.PartPath))
            {
                Logger.Error("File not found or wrong path to it PartPath");
                return false;
            }

            var fileName = Path.GetFileNameWithoutExtension(importObject.PartPath);

            // Removes every ".stp" from the name; for example motor.stp.ipt gives motor.stp from
            // GetFileNameWithoutExtension, then motor, and the target becomes motor.ipt.
            if (fileName.Contains(".stp"))
            {
                fileName = fileName.Replace(".stp", string.Empty);
            }

            string destinationExtension;
            // Only .iam keeps its extension; any other source extension is written as .ipt.
            if (extension.Equals(".iam", StringComparison.OrdinalIgnoreCase))
            {
                destinationExtension = ".iam";
            }
            else
            {
                destinationExtension = ".ipt";
            }

            var destinationFile = Path.Combine(destinationPath, fileName + destinationExtension);
            // Overwrites an earlier copy with the same name, so importing the same product again
            // replaces its library file.
            File.Copy(importObject.PartPath, destinationFile, overwrite: true);

            if (File.Exists(destinationFile))
            {
                Logger.Info("3D " + partType + " file copied to directory: " + destinationFile);
                return true;
            }

            return false;
        }
    }
}
