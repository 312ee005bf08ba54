using System;
using System.IO;

using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Resources = Autodesk.Electrical.Eclass.Localizable.Properties.Resources;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Helpers
{
    /// <summary>
    /// Utility helper that creates safety and session backups for Footprint and Catalog databases.
    /// </summary>
    public static class BackupHelper
    {
        private const string PreBackupSuffix = ".eclass_pre.bak";
        private const string SessionBackupSuffix = ".eclass_session.bak";

        /// <summary>
        /// Create two backups (pre + session) for the given Catalog and Footprint DB files.
        /// - Pre-backup is written only if it doesn't already exist (safety snapshot).
        /// - Session backup is always written/overwritten (just before writing new data).
        /// </summary>
        public static void CreateImportBackups(string catalogDbPath, string footprintDbPath)
        {
            // Catalog
            CreatePreBackupIfMissing(catalogDbPath);
            // The session copy is taken only after the pre-backup step, so on a first run both
            // copies hold the same untouched database.
            CreateOrOverwriteSessionBackup(catalogDbPath);

            // Footprint
            CreatePreBackupIfMissing(footprintDbPath);
            CreateOrOverwriteSessionBackup(footprintDbPath);
        }

        /// <summary>
        /// Create a safety snapshot for the given DB if it does not already exist.
        /// File name: &lt;original&gt;.eclass_pre.bak
        /// </summary>
        public static void CreatePreBackupIfMissing(string dbPath)
        {
            ValidateSource(dbPath);

            // Backups sit beside the source, e.g. "parts.mdb" gives "parts.mdb.eclass_pre.bak".
            var preBackupPath = dbPath + PreBackupSuffix;

            // An existing pre-backup is kept as it stands, so it always holds the state from
            // before the first import.
            if (File.Exists(preBackupPath))
            {
                Logger.Info($"Pre-backup already exists for '{dbPath}'. Skipping creation: '{preBackupPath}'");
                return;
            }

            try
            {
                Logger.Info($"Creating pre-backup: '{preBackupPath}' from '{dbPath}'");
                File.Copy(dbPath, preBackupPath, overwrite: false);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Failed to create pre-backup for '{dbPath}'");
                // Failing here aborts the import, because without this snapshot there would be no
                // copy of the original data.
                throw new Common.EclassImportException(
                    ImportStages.DBConnection,
                    ImportErrorCode.CannotOpenFile,
                    string.Format(Resources.BACKUP_CREATE_FAILED_ERROR_FORMAT, dbPath),
                    ex);
            }
        }

        /// <summary>
        /// Create or overwrite the per-session backup for the given DB.
        /// File name: &lt;original&gt;.eclass_session.bak
        /// </summary>
        public static void CreateOrOverwriteSessionBackup(string dbPath)
        {
            try
            {
                // Validation sits inside the try, so an empty path or missing file here only logs
                // a warning instead of throwing.
                ValidateSource(dbPath);
                var sessionBackupPath = dbPath + SessionBackupSuffix;

                Logger.Info($"Creating session backup: '{sessionBackupPath}' from '{dbPath}'");
                File.Copy(dbPath, sessionBackupPath, overwrite: true);
            }
            catch (Exception ex)
            {
                // A session copy is best effort: failure leaves the previous session backup in
                // place and lets the import carry on.
                Logger.Warning("Failed to create session backup for '" + dbPath + "'. Continuing import. Error: " + ex.Message);
            }
        }

        private static void ValidateSource(string dbPath)
        {
            if (string.IsNullOrWhiteSpace(dbPath))
            {
                throw new ArgumentException(Resources.DATABASE_PATH_EMPTY_ERROR, nameof(dbPath));
            }

            if (!File.Exists(dbPath))
            {
                throw new FileNotFoundException(
                    string.Format(Resources.DATABASE_FILE_NOT_FOUND_ERROR_FORMAT, dbPath),
                    dbPath);
            }
        }
    }
}
