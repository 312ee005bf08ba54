using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Models;
using Autodesk.Electrical.Eclass.Importer.Models.DbEntities;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using Logger = Autodesk.Electrical.Eclass.Common.Logger;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Helpers
{
    /// <summary>
    /// Provides helper methods for performing eClass import operations using Edit Mode transactions
    /// </summary>
    public static class EclassEditModeOperations
    {
        /// <summary>
        /// Creates a unified Edit Mode transaction for a catalog table and applies all import operations at once
        /// </summary>
        /// <param name="catalogStore">The catalog store instance</param>
        /// <param name="tableName">The name of the catalog table to update</param>
        /// <param name="importObjects">The list of import objects to apply</param>
        /// <returns>True if successful, false otherwise</returns>
        internal static bool ExecuteInTransaction(ICatalogStore catalogStore, string tableName, List<ImportObject> importObjects)
        {
            // A null or empty list counts as success with nothing opened, so callers need not
            // check before calling.
            if (importObjects == null || !importObjects.Any())
            {
                Logger.Info("No import objects to process");
                return true;
            }

            Logger.Info($"Starting transaction for table '{tableName}' with {importObjects.Count} import objects");

            try
            {
                // Use structured API to search for existing records instead of loading entire table
                var existingDataView = SearchForExistingCatalogRecords(catalogStore, tableName, importObjects);

                // Create edit view with no limit on results (-1) and null sort
                var editView = catalogStore.createEditView(null, null, tableName, existingDataView, -1, null, null, null);
                // Nothing has been opened yet when the view fails, so this returns without calling
                // rejectEditChanges.
                if (editView?.Table == null)
                {
                    Logger.Error($"Failed to create edit view for table '{tableName}'");
                    return false;
                }

                var editTable = editView.Table;
                Logger.Info($"Edit mode started. Table '{tableName}' has {editTable.Rows.Count} existing rows");

                // Apply import operations using try-update-then-insert
                foreach (var importObject in importObjects)
                {
                    // One failing object rejects the whole edit, so the table gets every object in
                    // the list or none of them.
                    if (!ApplyTryUpdateThenInsert(catalogStore, editTable, importObject))
                    {
                        Logger.Error($"Failed to apply import object. Rolling back transaction.");

                        // Rollback the transaction
                        try
                        {
                            // A failure during rollback is only logged; the method still returns
                            // false, so the caller sees the import as failed.
                            catalogStore.rejectEditChanges();
                            Logger.Info("Transaction rolled back successfully");
                        }
                        catch (Exception rollbackEx)
                        {
                            Logger.Error(rollbackEx, "Error during transaction rollback");
                        }

                        return false;
                    }
                }

                // Commit happens once, after every object has applied; its result is returned as
                // is, so a refused commit reports false with no rollback attempt here.
                var success = catalogStore.acceptEditChanges();
                if (success)
                {
                    Logger.Info($"Transaction committed successfully. Applied {importObjects.Count} import objects to '{tableName}'");
                }
                else
                {
                    Logger.Error($"Failed to commit transaction");
                }

                return success;

            }
            catch (Exception ex)
            {
                // Any exception from search, view creation or commit lands here; rollback is
                // attempted even if the edit view was never created.
                Logger.Error(ex, $"Error during transaction execution for table '{tableName}'");

                // Attempt to rollback on exception
                try
                {
                    catalogStore.rejectEditChanges();
                    Logger.Info("Transaction rolled back due to exception");
                }
                catch (Exception rollbackEx)
                {
                    Logger.Error(rollbackEx, "Error during exception rollback");
                }

                return false;
            }
        }

        /// <summary>
        /// Creates a unified Edit Mode transaction for a footprint table and applies all import operations at once
        /// </summary>
        /// <param name="footprintStore">The footprint store instance</param>
        /// <param name="tableName">The name of the footprint table to update</param>
        /// <param name="importObjects">The list of import objects to apply</param>
        /// <returns>True if successful, false otherwise</returns>
        internal static bool ExecuteInTransaction(IFootprintStore footprintStore, string tableName, List<ImportObject> importObjects)
        {
            // Same contract as the catalog overload: nothing to do is reported as success.
            if (importObjects == null || !importObjects.Any())
            {
                Logger.Info("No footprint import objects to process");
                return true;
            }

            Logger.Info($"Starting footprint transaction for table '{tableName}' with {importObjects.Count} import objects");

            try
            {
                // Use structured API to search for existing records instead of loading entire table
                var existingDataView = SearchForExistingFootprintRecords(footprintStore, tableName, importObjects);

                // Create edit view using existing DataView results
                var editView = footprintStore.createEditView(tableName, existingDataView);
                if (editView?.Table == null)
                {
                    Logger.Error($"Failed to create footprint edit view for table '{tableName}'");
                    return false;
                }

                var editTable = editView.Table;
                Logger.Info($"Footprint edit mode started. Table '{tableName}' has {editTable.Rows.Count} existing rows");

                // Apply import operations using try-update-then-insert
                foreach (var importObject in importObjects)
                {
                    // Each footprint object also copies files to disk before its row is written; a
                    // later failure rejects the table edit but leaves files already copied in
                    // place.
                    if (!ApplyTryUpdateThenInsert(footprintStore, editTable, importObject))
                    {
                        Logger.Error($"Failed to apply import object on footprint table. Rolling back transaction.");

                        // Rollback the transaction
                        try
                        {
                            footprintStore.rejectEditChanges();
                            Logger.Info("Footprint transaction rolled back successfully");
                        }
                        catch (Exception rollbackEx)
                        {
                            Logger.Error(rollbackEx, "Error during footprint transaction rollback");
                        }

                        return false;
                    }
                }

                // Like the catalog overload, a false commit is returned without rolling back.
                var success = footprintStore.acceptEditChanges();
                if (success)
                {
                    Logger.Info($"Footprint transaction committed successfully. Applied {importObjects.Count} import objects to '{tableName}'");
                }
                else
                {
                    Logger.Error($"Failed to commit footprint transaction");
                }

                return success;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error during footprint transaction execution for table '{tableName}'");

                // Attempt to rollback on exception
                try
                {
                    footprintStore.rejectEditChanges();
                    Logger.Info("Footprint transaction rolled back due to exception");
                }
                catch (Exception rollbackEx)
                {
                    Logger.Error(rollbackEx, "Error during footprint exception rollback");
                }

                return false;
            }
        }

        /// <summary>
        /// Attempts to update an existing row, and if that fails, inserts a new row
        /// </summary>
        /// <param name="catalogStore">The catalog store instance</param>
        /// <param name="editTable">The edit table to modify</param>
        /// <param name="importObject">The import object containing the data</param>
        /// <returns>True if successful, false otherwise</returns>
        private static bool ApplyTryUpdateThenInsert(ICatalogStore catalogStore, DataTable editTable, ImportObject importObject)
        {
            try
            {
                Logger.Info($"Applying try-update-then-insert on table '{editTable.TableName}'");

                // Extract field values directly from the entity
                Dictionary<string, string> propertySet;
                // The entity's own TableName is not used; the property set is looked up by the
                // edit table's name, and a miss leaves propertySet null.
                importObject.Entity.TryGetPropertySet(editTable.TableName, out propertySet);

                if (propertySet == null)
                {
                    Logger.Error("Failed to extract data from import object");
                    return false;
                }

                // First, try to UPDATE - pass the full property set directly to preserve ALL fields
                try
                {
                    // A false result means no matching row was found, so control falls through to
                    // insert; an exception means a real failure and stops the object without
                    // trying insert.
                    if (catalogStore.updateEditTable(editTable, propertySet))
                    {
                        Logger.Info("UPDATE succeeded - record existed");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Failed to update row in '{editTable.TableName}'");
                    return false;
                }

                // If UPDATE fails, try to INSERT - pass the full property set directly to preserve ALL fields
                Logger.Info("UPDATE failed - record doesn't exist, trying INSERT");
                try
                {
                    // Insert is reached only when update returned false.
                    return catalogStore.insertEditTable(editTable, propertySet);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Failed to insert row into '{editTable.TableName}'");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error applying try-update-then-insert operation");
                return false;
            }
        }

        /// <summary>
        /// Attempts to update an existing footprint row, and if that fails, inserts a new row
        /// </summary>
        /// <param name="footprintStore">The footprint store instance</param>
        /// <param name="editTable">The edit table to modify</param>
        /// <param name="importObject">The import object containing the data</param>
        /// <returns>True if successful, false otherwise</returns>
        private static bool ApplyTryUpdateThenInsert(IFootprintStore footprintStore, DataTable editTable, ImportObject importObject)
        {
            // Exceptions from the file copy, such as a missing path, an unknown category or a
            // failed copy, are caught below and turn into false, which rolls back the whole
            // footprint edit.
            try
            {
                Logger.Info($"Applying footprint try-update-then-insert on table '{editTable.TableName}'");

                // Copy footprint files and get paths
                var copyResult = CopyFootprintFiles(importObject);

                // Create footprint entity and extract data with file paths
                var footprintEntity = new FootprintDBEntity
                {
                    Catalog = importObject.Entity.Catalog,
                    BlockName = ImportPathHelper.GetBlockName(copyResult.Item1),
                    Description = importObject.Entity.GetDescription()
                };

                // The row is built from only Catalog, BlockName and Description; the block name
                // comes from the inch copy, Item1, not the mm one.
                Dictionary<string, string> propertySet;
                footprintEntity.TryGetPropertySet(editTable.TableName, out propertySet);

                if (propertySet == null)
                {
                    Logger.Error("Failed to extract data from footprint entity");
                    return false;
                }

                // First, try to UPDATE - pass the property set directly to preserve ALL fields
                try
                {
                    if (footprintStore.updateEditTable(editTable, propertySet))
                    {
                        Logger.Info("UPDATE succeeded - footprint record existed");
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Failed to update footprint row in '{editTable.TableName}'");
                    return false;
                }

                // If UPDATE fails, try to INSERT - pass the property set directly to preserve ALL fields
                Logger.Info("UPDATE failed - footprint record doesn't exist, trying INSERT");
                try
                {
                    return footprintStore.insertEditTable(editTable, propertySet);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Failed to insert footprint row into '{editTable.TableName}'");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error applying footprint try-update-then-insert operation");
                return false;
            }
        }

        /// <summary>
        /// Copies footprint files from source to destination directories
        /// </summary>
        /// <param name="importObject">The import object containing footprint paths</param>
        /// <returns>A tuple containing the destination file paths for inch and mm versions</returns>
        private static Tuple<string, string> CopyFootprintFiles(ImportObject importObject)
        {
            // Resolved before the path checks, so a missing Libs folder throws even for objects
            // that would fail validation.
            string pathToPanelsFolder = ImportPathHelper.GetPathToPanelsFolder();

            if (string.IsNullOrEmpty(importObject.FootprintPath))
            {
                throw new InvalidOperationException(
                    Resources.FOOTPRINT_PATH_NULL_ERROR);
            }

            // Both inch and mm sources are required; a missing one throws before anything is
            // copied.
            if (string.IsNullOrEmpty(importObject.FootprintPath_mm))
            {
                throw new InvalidOperationException(
                    Resources.FOOTPRINT_PATH_MM_NULL_ERROR);
            }

            var panelDir = Path.Combine(pathToPanelsFolder, "panel");
            var panelDirMm = Path.Combine(pathToPanelsFolder, "panel_mm");

            // Determine the footprint filename. This needs to match the block name that the actual
            // footprint will be saved as in the library. If the footprint name in the file name
            // has "-inch" in it, remove it because the library strips this out when it saves the footprint as a block in the library.
            string footprintFileName = Path.ChangeExtension(Path.GetFileName(importObject.FootprintPath), ".dwg");
            // The name has to match the block name the library saves, and the library drops
            // "-inch". For example "relay-inch.dxf" becomes "relay.dwg".
            if (footprintFileName.Contains("-inch"))
            {
                footprintFileName = footprintFileName.Replace("-inch", string.Empty);
            }

            // Both copies use the same file name and differ only by the panel or panel_mm root, so
            // the inch and mm blocks share a name.
            var path = CopyFootprintFile(importObject.FootprintPath, panelDir, importObject, footprintFileName);
            // If the mm copy throws, the inch copy has already been written.
            var pathMm = CopyFootprintFile(importObject.FootprintPath_mm, panelDirMm, importObject, footprintFileName);

            return new Tuple<string, string>(path, pathMm);
        }

        /// <summary>
        /// Copies a single footprint file to the specified directory structure
        /// </summary>
        /// <param name="filePath">Source file path</param>
        /// <param name="panelDir">Destination panel directory</param>
        /// <param name="importObject">The import object containing manufacturer info</param>
        /// <param name="fileName">File name to copy as</param>
        /// <returns>Destination file path</returns>
        private static string CopyFootprintFile(string filePath, string panelDir, ImportObject importObject, string fileName)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                Logger.Error($"Unable to find footprint file {filePath}");
                throw new FileNotFoundException(
                    string.Format(Resources.FOOTPRINT_FILE_NOT_FOUND_ERROR_FORMAT, filePath),
                    filePath);
            }

            // The manufacturer folder is created before the category is checked, so it can be left
            // empty when the category is unknown.
            var pathToManufacturerFolder = ImportPathHelper.GetOrCreateFolder(panelDir, importObject.Entity.Manufacturer);

            var xmlCategories = Utils.ConfigHelpers.EclassMappings.GetCategoryConfig(importObject.EclassVersion);
        
            // An empty category config returns null instead of throwing, and GetBlockName then
            // fails on that null path.
            if (xmlCategories.Count == 0)
            {
                Logger.Error("Unable to read category configuration from CategoriesMap.xml file");
                return null;
            }

            // Categories match the entity's TableName exactly and case-sensitively; the first
            // match wins.
            var categoryDescription = xmlCategories.FirstOrDefault(c => string.Equals(c.CategoryName, importObject.Entity.TableName, StringComparison.Ordinal))?.CategoryDescription;
            if (string.IsNullOrEmpty(categoryDescription))
            {
                Logger.Error($"Unable to copy footprint files. Product category {importObject.Entity.TableName} is unknown.");
                throw new InvalidOperationException(
                    string.Format(Resources.FOOTPRINT_COPY_CATEGORY_UNKNOWN_ERROR_FORMAT, importObject.Entity.TableName));
            }

            var destinationPath = Path.Combine(ImportPathHelper.GetOrCreateFolder(pathToManufacturerFolder, categoryDescription), fileName);

            try
            {
                // Overwrites any existing file of the same name, so re-importing replaces earlier
                // drawings.
                File.Copy(filePath, destinationPath, true);
            }
            catch (Exception e)
            {
                Logger.Error(e, $"Unable to copy file {filePath} to the destination: {destinationPath}");
                throw;
            }

            if (!File.Exists(destinationPath))
            {
                return null;
            }

            return destinationPath;
        }

        /// <summary>
        /// Searches for existing catalog records that match the import objects being processed
        /// </summary>
        /// <param name="catalogStore">The catalog store instance</param>
        /// <param name="tableName">The catalog table name</param>
        /// <param name="importObjects">The import objects to search for</param>
        /// <returns>DataView containing matching records, or null if none are found or the search fails</returns>
        private static DataView SearchForExistingCatalogRecords(ICatalogStore catalogStore, string tableName, List<ImportObject> importObjects)
        {
            try
            {
                // Build array of CatalogItemID objects for structured search
                var catalogItems = importObjects
                    .Select(obj => new CatalogItemID
                    {
                        CatalogNumber = obj.Entity.Catalog,
                        Manufacturer = obj.Entity.Manufacturer,
                        AssemblyCode = obj.Entity.AssemblyCode ?? ""
                    })
                    .Where(catItem => catItem.IsValid)
                    .ToArray();

                // Null here means the edit view starts with no existing rows, so every object goes
                // through update, which finds nothing, and then insert.
                if (catalogItems.Length == 0)
                {
                    Logger.Info("No valid catalog conditions found, will create new records");
                    return null;
                }

                Logger.Info($"Searching for {catalogItems.Length} existing catalog records using structured API");

                // Use structured API to find matching records
                var resultTable = catalogStore.getCatalogEntries(tableName, catalogItems);

                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    Logger.Info($"Found {resultTable.Rows.Count} existing catalog records");
                    return resultTable.DefaultView;
                }
                else
                {
                    Logger.Info("No existing catalog records found, all records will be new");
                    return null;
                }
            }
            catch (Exception)
            {
                // A failed search is treated like finding no matches, so rows that already exist
                // may be inserted again instead of updated.
                Logger.Warning($"Failed to search for existing catalog records, will use empty table");
                return null; // Fall back to empty table if search fails
            }
        }

        /// <summary>
        /// Searches for existing footprint records that match the import objects being processed
        /// </summary>
        /// <param name="footprintStore">The footprint store instance</param>
        /// <param name="tableName">The footprint table name</param>
        /// <param name="importObjects">The import objects to search for</param>
        /// <returns>DataView containing matching records, or null if none are found or the search fails</returns>
        private static DataView SearchForExistingFootprintRecords(IFootprintStore footprintStore, string tableName, List<ImportObject> importObjects)
        {
            try
            {
                // Build array of FootprintItemID objects for structured search
                var footprintItems = importObjects
                    .Select(obj => new FootprintItemID(obj.Entity.Catalog, obj.Entity.AssemblyCode ?? ""))
                    .Where(fpItem => fpItem.IsValid)
                    .ToArray();

                if (footprintItems.Length == 0)
                {
                    Logger.Info("No valid footprint conditions found, will create new records");
                    return null;
                }

                Logger.Info($"Searching for {footprintItems.Length} existing footprint records using structured API");

                var resultTable = footprintStore.getFootprintEntries(tableName, footprintItems);

                if (resultTable != null && resultTable.Rows.Count > 0)
                {
                    Logger.Info($"Found {resultTable.Rows.Count} existing footprint records");
                    return resultTable.DefaultView;
                }
                else
                {
                    Logger.Info("No existing footprint records found, all records will be new");
                    return null;
                }
            }
            catch (Exception)
            {
                Logger.Warning("Failed to search for existing footprint records, will use empty table");
                return null; // Fall back to empty table if search fails
            }
        }
    }
}
