using System;
using System.Windows.Forms;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>The grid of catalog rows in the catalog control: whole rows are selected, one at a time.</summary>
    public class CatalogGrid : DataGridView
    {
        public CatalogGrid()
        {
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
        }

        /// <summary>Tells the user that a database could not be reached, over the owner window if given.</summary>
        public static void DatabaseConnectionErrorPopup(AceDataAccessException ex, IWin32Window owner, AceDbType dbType)
        {
            TaskDialogHost.Popup(owner?.Handle ?? IntPtr.Zero, ex.Message, TaskDialogHost.TaskDialogType.DatabaseInaccessible);
        }
    }
}
