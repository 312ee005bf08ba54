/*
 * Drives the standards database editor command through the host, one test per behaviour, each on
 * its own copy of the shipped database. The constructor copies that database into a fresh folder
 * and makes the folder current, and Dispose restores the folder that was current before. Editor
 * queues scripted input lines and then runs the command, returning all of its printed output. A
 * second Editor call in the same test runs the command again, so it shows what the first call left
 * in the file. Assertions check that printed text, using Lines for multi-line blocks, and for
 * schema changes they also check the raw database file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AccessEngine;
using CadHost;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// AEDBEDITOR on a copy of the shipped standards database, in a folder the host's file search
    /// looks in first (the current one).
    /// </summary>
    public class DBEditorTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the folder that was
        /// current before the constructor switches it, and Dispose can put it back.
        /// </summary>
        private readonly string _folder = Directory.GetCurrentDirectory();
        private readonly string _database;

        public DBEditorTests()
        {
            // xUnit builds a new instance for each test, so every test edits its own copy and
            // cannot see another test's changes.
            string folder = HostSession.NewFolder();
            _database = Path.Combine(folder, "standards.mdb");
            // File.Copy without overwrite throws if the target already exists, so the new folder
            // must not already hold a standards.mdb.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standards.mdb"), _database);
            // The folder is made current only after the copy succeeds, so a failed copy leaves the
            // current folder unchanged.
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            // Without this, later tests in the same process would run inside this test's folder.
            Directory.SetCurrentDirectory(_folder);
        }

        /// <summary>
        /// The lines are queued before the run because the command reads them as its controls and
        /// dialogs ask for input.
        /// </summary>
        private static string Editor(params string[] lines)
        {
            Host.Type(lines);
            return HostSession.Run("AEDBEDITOR");
        }

        /// <summary>
        /// Joining with Environment.NewLine makes the expected blocks match the output's line
        /// breaks on the running platform.
        /// </summary>
        private static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        [Fact]
        public void TreeListsTheTablesGroupedByStandard()
        {
            string shown = Editor("show");
            // Standards print at four spaces and their tables at six. The default tables come
            // first, then IEC, JIC and NEC in that order.
            Assert.Contains(Lines("    Default Tables", "      CONDUIT_SIZES", "    IEC", "      XL&R_DESC_IEC", "    JIC", "      OPT_JIC",
                "    NEC", "      AMP_CU_60C_NEC", "      FILL_NEC", "      MOTOR_I_CALC_NEC"), shown);
        }

        [Fact]
        public void TableOpensInATabWithItsRows()
        {
            // A select step picks the tree node, Open shows the table as a tab, and show prints
            // the window's state.
            string shown = Editor("select tableTree AMP_CU_60C_NEC", "click Open", "show");
            Assert.Contains("tabs: AMP_CU_60C_NEC", shown);
            // Each row prints its values joined by " | ", and these are the first three rows.
            Assert.Contains(Lines("    SIZE | AMPS", "    14 | 15", "    12 | 20", "    10 | 30"), shown);
        }

        [Fact]
        public void CellEditIsSavedAndSeenAfterReopening()
        {
            // Row 0's AMPS changes from 15 to 25 and is saved before closing, so the second run
            // must read 25 back from the file.
            Editor("select tableTree AMP_CU_60C_NEC", "click Open", "cell dataGridView 0 AMPS 25", "click saveBtn", "Save current table", "close");
            Assert.Contains("    14 | 25", Editor("select tableTree AMP_CU_60C_NEC", "click Open", "show"));
        }

        [Fact]
        public void ClosingAChangedTableAsksWhetherToSaveIt()
        {
            // Answering No on close discards the edit, so PERCENT still reads 53. The later run
            // answers Yes and stores 50.
            Editor("select tableTree FILL_NEC", "click Open", "cell dataGridView 0 PERCENT 50", "close", "No");
            Assert.Contains("    1 | 53", Editor("select tableTree FILL_NEC", "click Open", "show"));
            string closing = Editor("select tableTree FILL_NEC", "click Open", "cell dataGridView 0 PERCENT 50", "close", "Yes");
            Assert.Contains("Save the changes to FILL_NEC?", closing);
            Assert.Contains("    1 | 50", Editor("select tableTree FILL_NEC", "click Open", "show"));
        }

        [Fact]
        public void ColumnIsAddedAndDropped()
        {
            // The insert-column dialog adds a Number column named DERATE, which then appears after
            // the existing columns.
            string added = Editor("select tableTree FILL_NEC", "click Open", "click insertColumnToolStripMenuItem", "text newColName_tbox DERATE",
                "select dataType_cbox Number", "click ok_btn", "show");
            Assert.Contains("    CONDUCTORS | PERCENT | DERATE", added);
            // Reading the raw file shows that the new column reached the disk, not only the grid.
            Assert.Contains("DERATE", File.ReadAllText(_database));
            string dropped = Editor("select tableTree FILL_NEC", "click Open", "select dataGridView DERATE", "click deleteColumnToolStripMenuItem", "Yes", "show");
            // The trailing newline proves that PERCENT is the last header again after the drop.
            Assert.Contains("    CONDUCTORS | PERCENT" + Environment.NewLine, dropped);
            Assert.DoesNotContain("DERATE", File.ReadAllText(_database));
        }

        [Fact]
        public void FixedColumnsAndContentAreRefused()
        {
            // The refusal is dismissed with OK, and the header printed afterwards shows that
            // CONDUCTORS is still there.
            string shown = Editor("select tableTree FILL_NEC", "click Open", "select dataGridView CONDUCTORS", "click deleteColumnToolStripMenuItem", "OK", "show");
            Assert.Contains("The column CONDUCTORS cannot be deleted.", shown);
            Assert.Contains("    CONDUCTORS | PERCENT", shown);
            // Editing CODE in these IEC and JIC tables is rejected, and the output reports a
            // read-only cell.
            Assert.Contains("the cell is read-only", Editor("select tableTree XL&R_DESC_IEC", "click Open", "cell dataGridView 0 CODE 9"));
            Assert.Contains("the cell is read-only", Editor("select tableTree OPT_JIC", "click Open", "cell dataGridView 0 CODE 9"));
        }

        [Fact]
        public void TableIsCopiedUnderANewNameAndDeleted()
        {
            // Pasting under an existing name gives an error, and after OK the name dialog is used
            // again. A name with a space is accepted. Pasting as FILL_JIC files the copy under
            // JIC.
            string copied = Editor("select tableTree FILL_NEC", "click Copy", "click Paste", "text newName_txt AMP_CU_60C_NEC", "click ok_btn", "OK",
                "text newName_txt Copy of_FILL_NEC", "click ok_btn", "click Paste", "text newName_txt FILL_JIC", "click ok_btn", "show");
            Assert.Contains("A table named AMP_CU_60C_NEC already exists.", copied);
            Assert.Contains(Lines("    JIC", "      FILL_JIC", "      OPT_JIC", "    NEC", "      AMP_CU_60C_NEC", "      Copy of_FILL_NEC"), copied);
            // The copy carries the source table's rows, so its first row reads 1 | 53.
            Assert.Contains("    1 | 53", Editor("select tableTree FILL_JIC", "click Open", "show"));
            string deleted = Editor("select tableTree FILL_JIC", "click Delete", "Yes", "show");
            // Earlier output can still name FILL_JIC, so only the text from the last "tableTree"
            // onward, which is the final tree, is searched.
            Assert.DoesNotContain("FILL_JIC", deleted.Substring(deleted.LastIndexOf("tableTree", StringComparison.Ordinal)));
            Assert.DoesNotContain("FILL_JIC", File.ReadAllText(_database));
        }

        [Fact]
        public void DefaultCellTakesTheCatalogLookupsChoiceAndCancelLeavesIt()
        {
            // The catalog lookup reads default_cat.mdb from the folder held in GBL_wd_usr, so a
            // two-row PB table is laid in a separate folder.
            string user = HostSession.NewFolder();
            AccessDatabase catalog = AccessDatabase.Create(Path.Combine(user, "default_cat.mdb"));
            DataTable buttons = catalog.Data.Tables.Add("PB");
            foreach (string column in new[] { "CATALOG", "MANUFACTURER", "ASSEMBLYCODE", "DESCRIPTION" })
                buttons.Columns.Add(column);
            buttons.Rows.Add("800T-A1A", "AB", "", "push button");
            buttons.Rows.Add("XB4BA31", "SQUARED", "", "push button green");
            catalog.Save();
            HostSession.Run("(setq GBL_wd_usr \"" + user + "\")");
            try
            {
                // The cell's edit opens the table codes (PB is row 8), then the catalog lookup on the chosen one.
                Editor("select tableTree FILL_NEC", "click Open", "click insertColumnToolStripMenuItem", "text newColName_tbox DEFAULT",
                    "select dataType_cbox Text", "click ok_btn", "cell dataGridView 0 DEFAULT", "select tablesGridView 8", "click ok_btn",
                    "select catalogGrid 1", "click okButton", "cell dataGridView 1 DEFAULT", "click cancel_btn", "close", "Yes");
            }
            finally
            {
                // Clearing the variable in finally keeps later tests from looking up this folder
                // even when the editor run throws.
                HostSession.Run("(setq GBL_wd_usr nil)");
            }
            string shown = Editor("select tableTree FILL_NEC", "click Open", "show");
            // Row 0 takes catalog row 1, giving WDBLKNAM=PB;MFG=SQUARED;CAT=XB4BA31. Row 1's edit
            // was cancelled, so its DEFAULT stays empty and its line ends after " | ".
            Assert.Contains(Lines("    1 | 53 | WDBLKNAM=PB;MFG=SQUARED;CAT=XB4BA31", "    2 | 31 | "), shown);
        }

        [Fact]
        public void MotorMapCodeOffersTheCalcTablesColumnsAndAStrayCodeIsToldOnce()
        {
            // Every CODE value V460 in the file becomes V575, which matches none of the offered
            // choices, so that row's CODE is stray.
            File.WriteAllText(_database, File.ReadAllText(_database).Replace("<CODE>V460</CODE>", "<CODE>V575</CODE>"));
            // The hook sets this on its first matching line, and it then also serves as the guard
            // that keeps the hook from running again.
            object offered = null;
            // At the first show, once the table is open: as WinForms' grid does at each paint of a
            // value that isn't in the list (Mono's never does), twice.
            var output = new LineHook(line =>
            {
                if (line != "Window: show" || offered != null)
                    return;
                // The editor's grid is found by name among all open forms, with child controls
                // searched too.
                var grid = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Find("dataGridView", true)).OfType<DataGridView>().First();
                var code = (DataGridViewComboBoxColumn)grid.Columns["CODE"];
                offered = code.DataSource;
                // OnDataError is non-public, so reflection raises the display-time data error on
                // row 1's CODE cell, as a paint of an unlisted value would.
                MethodInfo dataError = typeof(DataGridView).GetMethod("OnDataError", BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; i < 2; i++)
                    dataError.Invoke(grid, new object[] { false, new DataGridViewDataErrorEventArgs(new ArgumentException(), code.Index, 1, DataGridViewDataErrorContexts.Display) });
            });
            // The first show fires the hook, OK answers the resulting message, and the second show
            // prints the grid.
            Host.Type("select tableTree MOTOR_I_MAP_NEC", "click Open", "show", "OK", "show");
            string shown = HostSession.Run("AEDBEDITOR", output);

            Assert.Equal(new[] { "", "HP", "V230", "V460" }, offered);
            // Two data errors must yield exactly one message line.
            Assert.Single(shown.Split('\n'), line => line.Contains("The reference in CODE was not found."));
            // The stray code shows as an empty cell, so the row prints four spaces, an empty value
            // and then " | 460".
            Assert.Contains(Lines("    CODE | VOLTS", "    V230 | 230", "     | 460"), shown);
        }

        /// <summary>
        /// Keeps everything written, like any StringWriter, and also hands each WriteLine value to
        /// a callback.
        /// </summary>
        private sealed class LineHook : StringWriter
        {
            private readonly Action<string> _written;

            public LineHook(Action<string> written)
            {
                _written = written;
            }

            public override void WriteLine(string value)
            {
                // The text is stored before the callback runs, so the returned output keeps the
                // line even if the callback throws.
                base.WriteLine(value);
                _written(value);
            }
        }

        [Fact]
        public void WithoutADatabaseTheConnectionErrorEndsTheCommand()
        {
            // With no database file in the current folder, the connection fails before the editor
            // window appears.
            File.Delete(_database);
            string shown = Editor("show");
            Assert.Contains("Cannot connect to the database.", shown);
            Assert.DoesNotContain("[Standards Database Editor]", shown);
        }
    }
}
