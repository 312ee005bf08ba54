using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Shows the rows of a catalog table whose manufacturer and catalog number start with the
    /// searched text, from the catalog database that the LISP function ace_cb_figure_mccdb_fnam_int
    /// names, and hands back the selected row.
    /// </summary>
    public class CatalogControl : UserControl
    {
        private readonly ICatalogControlHost _host;
        private readonly Mode _mode;
        private readonly ICatalogStore _store;
        private CatLkupData _data;

        private readonly TextBox manufacturerText = new TextBox { Name = "manufacturerText", Width = 150 };
        private readonly TextBox catalogText = new TextBox { Name = "catalogText", Width = 150 };
        private readonly CatalogGrid catalogGrid = new CatalogGrid { Name = "catalogGrid", Dock = DockStyle.Fill };

        public CatalogControl(ICatalogControlHost host, Mode modeType)
        {
            _host = host;
            _mode = modeType;
            string path = CatalogDatabaseFile();
            if (File.Exists(path))
                _store = CatalogStoreFactory.Instance.CreateCatalogStore(path);

            var searchButton = new Button { Name = "searchButton", Text = "Search", AutoSize = true };
            var okButton = new Button { Name = "okButton", Text = "OK", AutoSize = true };
            var cancelButton = new Button { Name = "cancelButton", Text = "Cancel", AutoSize = true };
            searchButton.Click += (s, e) => executeAutoSearch();
            okButton.Click += (s, e) => _host.CloseWindow(false);
            cancelButton.Click += (s, e) => _host.CloseWindow(true);
            catalogGrid.CellDoubleClick += (s, e) => _host.CloseWindow(false);

            var search = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            search.Controls.AddRange(new Control[] { new Label { Text = "Manufacturer", AutoSize = true }, manufacturerText,
                new Label { Text = "Catalog", AutoSize = true }, catalogText, searchButton });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(catalogGrid);
            Controls.Add(search);
            Controls.Add(buttons);
        }

        /// <summary>True when a catalog database was found.</summary>
        public bool GetInitializationStatus()
        {
            return _store != null;
        }

        /// <summary>
        /// True when the catalog database holds catalog tables; false when it holds none or none
        /// was found. AceDataAccessException when it can't be read.
        /// </summary>
        public bool ValidateDatabase()
        {
            return _store != null && _store.DbStore.connect() && _store.getCategoryNames().Length > 0;
        }

        /// <summary>Starts the lookup from the table and the values of the component in hand.</summary>
        public void SetCatalogData(CatLkupData catalogData)
        {
            _data = catalogData;
            manufacturerText.Text = catalogData.Mfg ?? "";
            catalogText.Text = catalogData.CatalogNum ?? "";
            _host.UpdateTitle(CatalogGridViewModel.GetInstance(true).EditMode);
        }

        /// <summary>Shows the table's rows that match the searched manufacturer and catalog number.</summary>
        public void executeAutoSearch()
        {
            if (_store == null || _data == null || string.IsNullOrEmpty(_data.TableName)
                || !_store.getCategoryNames().Contains(_data.TableName, StringComparer.OrdinalIgnoreCase))
                return;
            DataTable table = _store.DbStore.Table(_data.TableName);
            DataTable found = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                if (StartsWith(row, CatalogStore.Manufacturer, manufacturerText.Text) && StartsWith(row, CatalogStore.Catalog, catalogText.Text))
                    found.ImportRow(row);
            }
            catalogGrid.DataSource = found;
            CatalogGridViewModel.GetInstance(true).CachingComplete = true;
        }

        /// <summary>The selected row; null when none is.</summary>
        public RowInfo GetSelectedCatalogItem()
        {
            DataRow row = (catalogGrid.CurrentRow?.DataBoundItem as DataRowView)?.Row;
            if (row == null)
                return null;
            return new RowInfo
            {
                TableName = row.Table.TableName,
                Manufacturer = Text(row, CatalogStore.Manufacturer),
                CatalogNumber = Text(row, CatalogStore.Catalog),
                AssemblyCode = Text(row, CatalogStore.AssemblyCode)
            };
        }

        /// <summary>After the window has closed: the database is let go until the next search.</summary>
        public void OnClosing()
        {
            CatalogGridViewModel.GetInstance(true).CachingComplete = false;
            _store?.DbStore.Reset();
        }

        /// <summary>The catalog database's path, as the LISP function ace_cb_figure_mccdb_fnam_int gives it; empty when it gives none.</summary>
        private static string CatalogDatabaseFile()
        {
            try
            {
                ResultBuffer result = Autodesk.AutoCAD.ApplicationServices.Core.Application.Invoke(
                    new ResultBuffer(new TypedValue((int)Autodesk.AutoCAD.Runtime.LispDataType.Text, "ace_cb_figure_mccdb_fnam_int")));
                return result?.AsArray().Select(v => v.Value).OfType<string>().FirstOrDefault() ?? "";
            }
            catch (InvalidOperationException)
            {
                return "";
            }
        }

        private static bool StartsWith(DataRow row, string column, string text)
        {
            return !row.Table.Columns.Contains(column) || Text(row, column).StartsWith(text.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column].ToString() : "";
        }
    }
}
