// Stand-in for the Access database engine: a database file at the path the code names holds its
// tables as a System.Data.DataSet, written as XML with its schema. Tables, columns, keys and rows
// are those of the DataSet; Save writes the whole file back.
using System;
using System.Data;
using System.IO;

namespace AccessEngine
{
    public sealed class AccessDatabase
    {
        private AccessDatabase(string path, DataSet data)
        {
            Path = path;
            Data = data;
        }

        public string Path { get; }

        /// <summary>The tables of the database.</summary>
        public DataSet Data { get; }

        /// <summary>Opens a database file; throws when it is missing or is not a database.</summary>
        public static AccessDatabase Open(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("Could not find file '" + path + "'.", path);
            var data = new DataSet();
            try
            {
                data.ReadXml(path, XmlReadMode.ReadSchema);
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Unrecognized database format '" + path + "'.", e);
            }
            return new AccessDatabase(path, data);
        }

        /// <summary>Makes a new, empty database file.</summary>
        public static AccessDatabase Create(string path)
        {
            var database = new AccessDatabase(path, new DataSet(System.IO.Path.GetFileNameWithoutExtension(path)));
            database.Save();
            return database;
        }

        public void Save()
        {
            Data.AcceptChanges();
            Data.WriteXml(Path, XmlWriteMode.WriteSchema);
        }
    }
}
