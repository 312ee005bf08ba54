using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// What the catalog and footprint stores share: rows found by their key columns, and an edit
    /// of one table that is written to the database file only when it is accepted.
    /// </summary>
    internal abstract class EditStore
    {
        private readonly string[] _keyColumns;
        private DataTable _editTable;
        private string _editTableName;

        protected EditStore(DbStore dbStore, params string[] keyColumns)
        {
            DbStore = dbStore;
            _keyColumns = keyColumns;
        }

        public DbStore DbStore { get; }

        /// <summary>A copy of the table's rows that match: a key of the table that is not given matches "".</summary>
        protected DataTable FindRows(string tableName, IEnumerable<Dictionary<string, string>> keys)
        {
            DataTable source = DbStore.Table(tableName);
            DataTable found = source.Clone();
            var keyList = keys.ToList();
            foreach (DataRow row in source.Rows)
            {
                if (keyList.Any(key => Matches(row, key, DataRowVersion.Current)))
                    found.ImportRow(row);
            }
            return found;
        }

        /// <summary>Starts an edit of the table with the given rows that are kept (none when null), at most maxRows unless -1.</summary>
        protected DataView CreateEditView(string tableName, DataView rows, int maxRows, string sort, string rowFilter, Func<DataRow, bool> keep = null)
        {
            DataTable edit = DbStore.Table(tableName).Clone();
            if (rows != null)
            {
                foreach (DataRowView row in rows)
                {
                    if (maxRows >= 0 && edit.Rows.Count >= maxRows)
                        break;
                    if (keep != null && !keep(row.Row))
                        continue;
                    edit.ImportRow(row.Row);
                }
            }
            edit.AcceptChanges();
            _editTable = edit;
            _editTableName = tableName;
            return new DataView(edit, rowFilter, sort, DataViewRowState.CurrentRows);
        }

        /// <summary>Sets the values on the edit table's row with the same key; false when it has none.</summary>
        public bool updateEditTable(DataTable editTable, Dictionary<string, string> values)
        {
            DataRow row = editTable.Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted && Matches(r, values, DataRowVersion.Current));
            if (row == null)
                return false;
            SetValues(row, values);
            return true;
        }

        public bool insertEditTable(DataTable editTable, Dictionary<string, string> values)
        {
            DataRow row = editTable.NewRow();
            SetValues(row, values);
            editTable.Rows.Add(row);
            return true;
        }

        /// <summary>Writes the edit's new and changed rows into the database file; false when there is no edit or the file can't be written.</summary>
        public bool acceptEditChanges()
        {
            if (_editTable == null)
                return false;
            try
            {
                DataTable target = DbStore.Table(_editTableName);
                foreach (DataRow row in _editTable.Rows)
                {
                    if (row.RowState != DataRowState.Added && row.RowState != DataRowState.Modified)
                        continue;
                    DataRowVersion version = row.RowState == DataRowState.Modified ? DataRowVersion.Original : DataRowVersion.Current;
                    var key = _keyColumns.Where(c => _editTable.Columns.Contains(c)).ToDictionary(c => c, c => Text(row[c, version]));
                    DataRow stored = target.Rows.Cast<DataRow>().FirstOrDefault(r => Matches(r, key, DataRowVersion.Current));
                    if (stored == null)
                        stored = target.Rows.Add();
                    foreach (DataColumn column in _editTable.Columns)
                        stored[column.ColumnName] = row[column];
                }
                DbStore.Database.Save();
                return true;
            }
            catch (Exception)
            {
                DbStore.Reset();
                return false;
            }
            finally
            {
                _editTable = null;
            }
        }

        public void rejectEditChanges()
        {
            _editTable = null;
        }

        private bool Matches(DataRow row, Dictionary<string, string> key, DataRowVersion version)
        {
            foreach (string column in _keyColumns)
            {
                if (!row.Table.Columns.Contains(column))
                    continue;
                string wanted;
                key.TryGetValue(column, out wanted);
                if (!string.Equals(Text(row[column, version]), wanted ?? "", StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private static void SetValues(DataRow row, Dictionary<string, string> values)
        {
            foreach (var value in values)
                row[value.Key] = (object)value.Value ?? DBNull.Value;
        }

        private static string Text(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}
