/*
 * Gives the footprint database the same lookup and edit as the catalog, keyed only by catalog
 * number and assembly code. Every table counts as a footprint table, and a new table is saved to
 * the file as soon as it is made.
 */
using System.Data;
using System.Linq;

namespace Autodesk.Electrical.Database
{
    internal class FootprintStore : EditStore, IFootprintStore
    {
        public FootprintStore(DbStore dbStore)
            : base(dbStore, CatalogStore.Catalog, CatalogStore.AssemblyCode)
        {
        }

        public string[] getTableNames()
        {
            return DbStore.Database.Data.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray();
        }

        public bool createNewFootprintTable(string tableName)
        {
            var data = DbStore.Database.Data;
            // An existing name leaves the database untouched and returns false.
            if (data.Tables.Contains(tableName))
                return false;
            DataTable table = data.Tables.Add(tableName);
            // The key columns come first, so that EditStore's matching finds them.
            foreach (string column in new[] { CatalogStore.Catalog, CatalogStore.AssemblyCode, "BLKNAM", "DESCRIPTION" })
                table.Columns.Add(column, typeof(string));
            DbStore.Database.Save();
            return true;
        }

        public DataTable getFootprintEntries(string tableName, FootprintItemID[] items)
        {
            return FindRows(tableName, items.Select(i => new System.Collections.Generic.Dictionary<string, string>
            {
                { CatalogStore.Catalog, i.CatalogNumber },
                { CatalogStore.AssemblyCode, i.AssemblyCode }
            }));
        }

        public DataView createEditView(string tableName, DataView rows)
        {
            // Every given row is copied, with no limit, sort or filter.
            return CreateEditView(tableName, rows, -1, null, null);
        }
    }
}
