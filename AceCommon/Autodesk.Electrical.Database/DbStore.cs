using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AccessEngine;
using Autodesk.Electrical.AceDataStore.Common;

namespace Autodesk.Electrical.Database
{
    /// <summary>The connection of a store: one database file, opened through the Access engine.</summary>
    public class DbStore
    {
        private string _connectionContext;
        private AccessDatabase _database;

        public DbStore(string connectionContext)
        {
            _connectionContext = connectionContext;
        }

        /// <summary>The database file; a new one drops the open connection.</summary>
        public string ConnectionContext
        {
            get { return _connectionContext; }
            set
            {
                if (!string.Equals(_connectionContext, value, StringComparison.Ordinal))
                    _database = null;
                _connectionContext = value;
            }
        }

        /// <summary>Opens the database file: false when there is none, AceDataAccessException when it can't be read.</summary>
        public bool connect()
        {
            if (string.IsNullOrEmpty(_connectionContext) || !File.Exists(_connectionContext))
                return false;
            try
            {
                _database = AccessDatabase.Open(_connectionContext);
            }
            catch (Exception e)
            {
                _database = null;
                throw new AceDataAccessException(e.Message, e);
            }
            return true;
        }

        /// <summary>True when the file exists and no one else holds it open.</summary>
        public bool isWriteable()
        {
            if (string.IsNullOrEmpty(_connectionContext) || !File.Exists(_connectionContext))
                return false;
            try
            {
                using (File.Open(_connectionContext, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<string> GetAllColumnNames(string tableName)
        {
            return Table(tableName).Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
        }

        /// <summary>Each column's longest text; -1 where there is no limit.</summary>
        public Dictionary<string, long> GetColumnsMaxLengths(string tableName)
        {
            return Table(tableName).Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => (long)c.MaxLength);
        }

        /// <summary>The open database; connects first. AceDataAccessException when the file is missing or unreadable.</summary>
        internal AccessDatabase Database
        {
            get
            {
                if (_database == null && !connect())
                    throw new AceDataAccessException("Could not find file '" + _connectionContext + "'.",
                        new FileNotFoundException(null, _connectionContext));
                return _database;
            }
        }

        /// <summary>Drops the open database, so that the next use reads the file again.</summary>
        internal void Reset()
        {
            _database = null;
        }

        internal DataTable Table(string tableName)
        {
            DataTable table = Database.Data.Tables[tableName];
            if (table == null)
                throw new ArgumentException("No table " + tableName + " in " + _connectionContext, nameof(tableName));
            return table;
        }
    }
}
