using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// The product's LISP catalog lookup: a window with the catalog control, opened on a table,
    /// that gives back the chosen row's manufacturer, catalog number and assembly code.
    /// </summary>
    public class CatalogLookup : Form, ICatalogControlHost
    {
        private readonly CatalogControl _control;

        private CatalogLookup()
        {
            Name = "CatalogLookup";
            Text = SharedStringResource.catalogBrowserTitle;
            Width = 700;
            Height = 370;
            StartPosition = FormStartPosition.CenterScreen;
            _control = new CatalogControl(this, Mode.Browser) { Dock = DockStyle.Fill };
            Controls.Add(_control);
        }

        /// <summary>
        /// (c:ace_cb_catalog_lookup table mfg cat asm flag): the table to search, then the
        /// manufacturer, catalog number and assembly code it starts from; a value written as
        /// @name (or nil) gives none. Gives the chosen row as (mfg cat asm), or nil when none is
        /// chosen or the catalog database can't be used (which a task dialog then tells).
        /// </summary>
        [LispFunction("c:ace_cb_catalog_lookup")]
        public static ResultBuffer CatalogLookupLisp(ResultBuffer args)
        {
            string[] values = (args?.AsArray() ?? new TypedValue[0]).Select(v => v.Value as string).ToArray();
            Func<int, string> given = i => i < values.Length && values[i] != null && !values[i].StartsWith("@", StringComparison.Ordinal)
                && values[i] != "nil" ? values[i] : null;
            var data = new CatLkupData { TableName = given(0), FamilyName = given(0), Mfg = given(1), CatalogNum = given(2), AssemblyCode = given(3) };

            using (var lookup = new CatalogLookup())
            {
                RowInfo row = lookup.Choose(data);
                if (row == null)
                    return null;
                const int text = (int)LispDataType.Text;
                return new ResultBuffer(new TypedValue(text, row.Manufacturer), new TypedValue(text, row.CatalogNumber), new TypedValue(text, row.AssemblyCode));
            }
        }

        private RowInfo Choose(CatLkupData data)
        {
            string header = SharedStringResource.taskDlgMissingDBCatDbHeader, message = SharedStringResource.taskDlgMissingDBCatDbMessage;
            try
            {
                if (_control.GetInitializationStatus())
                {
                    if (_control.ValidateDatabase())
                    {
                        _control.SetCatalogData(data);
                        Shown += (s, e) => _control.executeAutoSearch();
                        DialogResult result = ShowDialog();
                        _control.OnClosing();
                        return result == DialogResult.OK ? _control.GetSelectedCatalogItem() : null;
                    }
                    header = SharedStringResource.taskDlgInvalidCatDbHeader;
                    message = SharedStringResource.taskDlgInvalidCatDbMessage;
                }
            }
            catch (AceDataAccessException ex)
            {
                CatalogGrid.DatabaseConnectionErrorPopup(ex, null, AceDbType.AceCatalog);
                return null;
            }
            TaskDialogHost.Popup(IntPtr.Zero, header + TaskDialogHost.DialogMessageSeparator + message + "\n\n" + SharedStringResource.taskDlgACEHelpMessage,
                TaskDialogHost.TaskDialogType.BlankCloseDialog);
            return null;
        }

        public void CloseWindow(bool bCancel)
        {
            DialogResult = bCancel ? DialogResult.Cancel : DialogResult.OK;
        }

        public void UpdateTitle(bool bEditMode)
        {
            Text = bEditMode ? string.Format(SharedStringResource.catalogBrowserTitleEditFmt, SharedStringResource.catalogBrowserTitle,
                SharedStringResource.catalogBrowserTitleEditModeSuffix) : SharedStringResource.catalogBrowserTitle;
        }
    }
}
