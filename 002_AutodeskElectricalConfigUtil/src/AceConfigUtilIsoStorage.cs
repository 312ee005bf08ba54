/*
 * Maps the two configuration kinds to XML files in user- and assembly-scoped isolated storage and
 * hands out streams for reading and writing them. A database configuration that does not exist in
 * storage falls back to a deployment file next to the executing assembly.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;
using System.Reflection;

namespace Autodesk.Electrical.ConfigUtil
{
    enum StorageFileType
    {
        SharedControlConfiguration, // Shared control configuration
        DatabaseConfiguration // Database configuration
    }

    internal class IsoStorageManager
    {
        private const string _config_file_name = "Autodesk.Electrical.SharedControl.Config.xml";
        private const string _database_config_file_name = "Autodesk.Electrical.Database.Config.xml";
        private const string _deployment_dbconfig_file_name = "Autodesk.Electrical.Global.SQLConfig.xml";
        /// <summary>
        /// Scoped to the current user and this assembly, so other users and other assemblies see
        /// separate files.
        /// </summary>
        private IsolatedStorageFile _iso_Store = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

        private IsoStorageManager()
        {
        }

        private static IsoStorageManager _instance = new IsoStorageManager();
        public static IsoStorageManager Instance 
        {
            get { return _instance; }
        }


        /// <summary>
        /// Returns null when there is nothing to read, which Init treats as "skip". Only the
        /// database type has a fallback source.
        /// </summary>
        public Stream GetStreamForRead(StorageFileType type)
        {
            string fileName = GetFileName(type);
            if (!_iso_Store.FileExists(fileName))
            {
                if (type == StorageFileType.DatabaseConfiguration)
                    return GetDeploymentStreamForRead();
                return null;
            }
            // else, return iso stream
            return new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, _iso_Store);
        }

        /// <summary>
        /// Returns null when the deployment file is absent. Once the database configuration is
        /// saved to isolated storage, this file is no longer consulted.
        /// </summary>
        private Stream GetDeploymentStreamForRead()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            string fileName = Path.Combine(Path.GetDirectoryName(location), _deployment_dbconfig_file_name);
            //see if the SQL global config is existing:
            if (File.Exists(fileName))
            {
                return new FileStream(fileName, FileMode.Open, FileAccess.Read);
            }
            return null;
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. Any failure is swallowed and gives null,
        /// which the Save methods report as false.
        /// </summary>
        public Stream GetStreamForWrite(StorageFileType type)
        {
            string fileName = GetFileName(type);
            Stream iso = null;
            try
            {
                iso = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, _iso_Store);            
            }
            catch (System.Exception)
            { }
            return iso;
        }

        /// <summary>
        /// Any value other than DatabaseConfiguration maps to the shared control file name.
        /// </summary>
        private string GetFileName(StorageFileType type)
        {
            if (type == StorageFileType.DatabaseConfiguration)
                return _database_config_file_name;
            return _config_file_name;
        }
    }
}
