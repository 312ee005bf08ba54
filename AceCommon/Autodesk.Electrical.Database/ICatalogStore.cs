using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The catalog database: a table a category, whose rows are found by CATALOG, MANUFACTURER and
    /// ASSEMBLYCODE.
    /// </summary>
    public interface ICatalogStore
    {
        DbStore DbStore { get; }

        /// <summary>The category tables: those with a CATALOG column.</summary>
        string[] getCategoryNames();

        /// <summary>Adds each category table's description (its extended property Description) by table name.</summary>
        void getComponentCategoryNames(ref Dictionary<string, string> categoryNames);

        /// <summary>A copy of the table's rows that match any of the items.</summary>
        DataTable getCatalogEntries(string tableName, CatalogItemID[] items);

        /// <summary>
        /// The sub-assemblies of an item, from its row's ASSEMBLYLIST (entries separated by ';', each
        /// MANUFACTURER,CATALOG[,ASSEMBLYCODE]); the item is looked up in the category's table, or in
        /// every category table when none is given.
        /// </summary>
        Collection<CatalogItemID> getSubAssemblies(CatalogItemID item, string category);

        /// <summary>
        /// Starts an edit of the table holding the given rows (none when null), narrowed to the
        /// manufacturer, catalog number and assembly code where given, at most maxRows unless -1.
        /// </summary>
        DataView createEditView(string manufacturer, string catalogNumber, string tableName, DataView rows, int maxRows, string sort, string rowFilter, string assemblyCode);

        bool updateEditTable(DataTable editTable, Dictionary<string, string> values);

        bool insertEditTable(DataTable editTable, Dictionary<string, string> values);

        bool acceptEditChanges();

        void rejectEditChanges();
    }

    /// <summary>The footprint database: a table a manufacturer, whose rows are found by CATALOG and ASSEMBLYCODE.</summary>
    public interface IFootprintStore
    {
        DbStore DbStore { get; }

        string[] getTableNames();

        /// <summary>Adds a table with the columns CATALOG, ASSEMBLYCODE, BLKNAM and DESCRIPTION; false when it is there already.</summary>
        bool createNewFootprintTable(string tableName);

        DataTable getFootprintEntries(string tableName, FootprintItemID[] items);

        DataView createEditView(string tableName, DataView rows);

        bool updateEditTable(DataTable editTable, Dictionary<string, string> values);

        bool insertEditTable(DataTable editTable, Dictionary<string, string> values);

        bool acceptEditChanges();

        void rejectEditChanges();
    }
}
