using System;
using System.Collections.Generic;
using System.Data;
using AccessEngine;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Electrical
{
    /// <summary>
    /// The editor's access to the standards database, a file found by the host's file search.
    /// Each call opens the file and writes back what it changes. A table whose extended property
    /// FixedSchema is true keeps its columns, one whose FixedContent is true keeps its rows, and a
    /// column whose Fixed is true stays in its table.
    /// </summary>
    public class DBInterface
    {
        const string DBFILENAME = "standards.mdb";

        // Throws when the file is found nowhere or is no database.
        private AccessDatabase Open()
        {
            return AccessDatabase.Open(HostApplicationServices.Current.FindFile(DBFILENAME,
                Application.DocumentManager.MdiActiveDocument.Database, FindFileHint.Default));
        }

        private static bool IsSet(PropertyCollection properties, string name)
        {
            return "true".Equals(properties[name] as string, StringComparison.OrdinalIgnoreCase);
        }

        private DataTable GetTable(AccessDatabase db, string tableName)
        {
            DataTable table = db.Data.Tables[tableName];
            if (table == null)
                throw new ArgumentException("No table " + tableName + " in " + db.Path);
            return table;
        }

        public List<string> GetTableList()
        {
            List<string> list = new List<string>();
            foreach (DataTable table in Open().Data.Tables)
                list.Add(table.TableName);
            return list;
        }

        /// <summary>Puts a copy of the table in the dataset, under its own name.</summary>
        public void LoadTable(string tableName, DataSet dataset)
        {
            dataset.Tables.Add(GetTable(Open(), tableName).Copy());
        }

        /// <summary>Writes the table, as the editor holds it, over the table of that name.</summary>
        public void UpdateDatabase(DataTable table)
        {
            AccessDatabase db = Open();
            db.Data.Tables.Remove(GetTable(db, table.TableName));
            db.Data.Tables.Add(table.Copy());
            db.Save();
        }

        /// <summary>Copies the table as the database holds it, under the new name.</summary>
        public void CopyTable(string tableName, string newName, DataSet dataset)
        {
            AccessDatabase db = Open();
            DataTable copy = GetTable(db, tableName).Copy();
            copy.TableName = newName;
            db.Data.Tables.Add(copy);
            db.Save();
        }

        public void RemoveTable(string tableName)
        {
            AccessDatabase db = Open();
            db.Data.Tables.Remove(GetTable(db, tableName));
            db.Save();
        }

        /// <summary>The column names of the table as the editor holds it, else as the database does.</summary>
        public string[] GetTableColumnName(string tableName, DataSet dataset)
        {
            DataTable table = dataset.Tables[tableName] ?? GetTable(Open(), tableName);
            string[] names = new string[table.Columns.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = table.Columns[i].ColumnName;
            return names;
        }

        /// <summary>Adds a column of the type TEXT or NUMBER.</summary>
        public void AddColumn(string tableName, string columnName, string columnType)
        {
            AccessDatabase db = Open();
            GetTable(db, tableName).Columns.Add(columnName, columnType == "NUMBER" ? typeof(double) : typeof(string));
            db.Save();
        }

        public void DropColumn(string tableName, string columnName)
        {
            AccessDatabase db = Open();
            GetTable(db, tableName).Columns.Remove(columnName);
            db.Save();
        }

        public bool IsFixedSchema(string tableName)
        {
            return IsSet(GetTable(Open(), tableName).ExtendedProperties, "FixedSchema");
        }

        public bool IsFixedContent(string tableName)
        {
            return IsSet(GetTable(Open(), tableName).ExtendedProperties, "FixedContent");
        }

        /// <summary>A column is fixed by its own property, or as one of a table whose schema is fixed.</summary>
        public bool IsFixedColumn(string tableName, string columnName)
        {
            DataTable table = GetTable(Open(), tableName);
            return IsSet(table.ExtendedProperties, "FixedSchema") || IsSet(table.Columns[columnName].ExtendedProperties, "Fixed");
        }
    }
}
