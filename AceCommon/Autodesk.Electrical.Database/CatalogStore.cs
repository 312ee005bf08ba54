/*
 * Looks up and edits rows of the catalog database, where any table that has a CATALOG column
 * counts as a category. Rows are keyed by catalog number, manufacturer and assembly code through
 * EditStore's matching. getCatalogEntries turns each item into such a key, getSubAssemblies reads
 * the assembly list of the first category row found, and createEditView copies only the rows that
 * agree with the given values into the edit that acceptEditChanges later writes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Autodesk.Electrical.Database
{
    internal class CatalogStore : EditStore, ICatalogStore
    {
        internal const string Catalog = "CATALOG";
        internal const string Manufacturer = "MANUFACTURER";
        internal const string AssemblyCode = "ASSEMBLYCODE";
        private const string AssemblyList = "ASSEMBLYLIST";

        public CatalogStore(DbStore dbStore)
            : base(dbStore, Catalog, Manufacturer, AssemblyCode)
        {
        }

        public string[] getCategoryNames()
        {
            return DbStore.Database.Data.Tables.Cast<DataTable>().Where(t => t.Columns.Contains(Catalog)).Select(t => t.TableName).ToArray();
        }

        public void getComponentCategoryNames(ref Dictionary<string, string> categoryNames)
        {
            foreach (string name in getCategoryNames())
            {
                // Only tables that carry a Description extended property are added, and an
                // existing entry under the same name is overwritten.
                object description = DbStore.Table(name).ExtendedProperties["Description"];
                if (description != null)
                    categoryNames[name] = description.ToString();
            }
        }

        public DataTable getCatalogEntries(string tableName, CatalogItemID[] items)
        {
            return FindRows(tableName, items.Select(Key));
        }

        public Collection<CatalogItemID> getSubAssemblies(CatalogItemID item, string category)
        {
            var subAssemblies = new Collection<CatalogItemID>();
            // An empty or null category searches every category table in the database's order.
            IEnumerable<string> tables = string.IsNullOrEmpty(category) ? getCategoryNames() : new[] { category };
            foreach (string table in tables)
            {
                DataRow row = getCatalogEntries(table, new[] { item }).Rows.Cast<DataRow>().FirstOrDefault();
                if (row == null)
                    continue;
                if (row.Table.Columns.Contains(AssemblyList) && row[AssemblyList] != DBNull.Value)
                {
                    // An entry "M1,C1,A1;M2,C2" yields two items, the second with assembly code
                    // "". An entry with fewer than two comma parts is skipped.
                    foreach (string entry in row[AssemblyList].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] parts = entry.Split(',');
                        if (parts.Length >= 2)
                            subAssemblies.Add(new CatalogItemID(parts[0].Trim(), parts[1].Trim(), parts.Length > 2 ? parts[2].Trim() : ""));
                    }
                }
                // The search stops at the first table holding the item, even when that row has no
                // assembly list.
                break;
            }
            return subAssemblies;
        }

        public DataView createEditView(string manufacturer, string catalogNumber, string tableName, DataView rows, int maxRows, string sort, string rowFilter, string assemblyCode)
        {
            var given = new Dictionary<string, string> { { Manufacturer, manufacturer }, { Catalog, catalogNumber }, { AssemblyCode, assemblyCode } };
            // A row is kept when each given value is null, names a column the table lacks, or
            // equals the cell ignoring case. An absent key here never filters, unlike FindRows,
            // where it must match "".
            return CreateEditView(tableName, rows, maxRows, sort, rowFilter,
                row => given.All(g => g.Value == null || !row.Table.Columns.Contains(g.Key)
                    || string.Equals(row[g.Key].ToString(), g.Value, StringComparison.OrdinalIgnoreCase)));
        }

        private static Dictionary<string, string> Key(CatalogItemID item)
        {
            // A null assembly code matches only rows whose assembly cell is empty or null.
            return new Dictionary<string, string>
            {
                { Catalog, item.CatalogNumber },
                { Manufacturer, item.Manufacturer },
                { AssemblyCode, item.AssemblyCode }
            };
        }
    }
}
