using System;
using System.IO;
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
        private readonly string _folder = Directory.GetCurrentDirectory();
        private readonly string _database;

        public DBEditorTests()
        {
            string folder = HostSession.NewFolder();
            _database = Path.Combine(folder, "standards.mdb");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standards.mdb"), _database);
            Directory.SetCurrentDirectory(folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(_folder);
        }

        private static string Editor(params string[] lines)
        {
            Host.Type(lines);
            return HostSession.Run("AEDBEDITOR");
        }

        private static string Lines(params string[] lines)
        {
            return string.Join(Environment.NewLine, lines);
        }

        [Fact]
        public void TreeListsTheTablesGroupedByStandard()
        {
            string shown = Editor("show");
            Assert.Contains(Lines("    Default Tables", "      CONDUIT_SIZES", "    IEC", "      XL&R_DESC_IEC", "    JIC", "      OPT_JIC",
                "    NEC", "      AMP_CU_60C_NEC", "      FILL_NEC", "      MOTOR_I_CALC_NEC"), shown);
        }

        [Fact]
        public void TableOpensInATabWithItsRows()
        {
            string shown = Editor("select tableTree AMP_CU_60C_NEC", "click Open", "show");
            Assert.Contains("tabs: AMP_CU_60C_NEC", shown);
            Assert.Contains(Lines("    SIZE | AMPS", "    14 | 15", "    12 | 20", "    10 | 30"), shown);
        }

        [Fact]
        public void CellEditIsSavedAndSeenAfterReopening()
        {
            Editor("select tableTree AMP_CU_60C_NEC", "click Open", "cell dataGridView 0 AMPS 25", "click saveBtn", "Save current table", "close");
            Assert.Contains("    14 | 25", Editor("select tableTree AMP_CU_60C_NEC", "click Open", "show"));
        }

        [Fact]
        public void ClosingAChangedTableAsksWhetherToSaveIt()
        {
            Editor("select tableTree FILL_NEC", "click Open", "cell dataGridView 0 PERCENT 50", "close", "No");
            Assert.Contains("    1 | 53", Editor("select tableTree FILL_NEC", "click Open", "show"));
            string closing = Editor("select tableTree FILL_NEC", "click Open", "cell dataGridView 0 PERCENT 50", "close", "Yes");
            Assert.Contains("Save the changes to FILL_NEC?", closing);
            Assert.Contains("    1 | 50", Editor("select tableTree FILL_NEC", "click Open", "show"));
        }

        [Fact]
        public void ColumnIsAddedAndDropped()
        {
            string added = Editor("select tableTree FILL_NEC", "click Open", "click insertColumnToolStripMenuItem", "text newColName_tbox DERATE",
                "select dataType_cbox Number", "click ok_btn", "show");
            Assert.Contains("    CONDUCTORS | PERCENT | DERATE", added);
            Assert.Contains("DERATE", File.ReadAllText(_database));
            string dropped = Editor("select tableTree FILL_NEC", "click Open", "select dataGridView DERATE", "click deleteColumnToolStripMenuItem", "Yes", "show");
            Assert.Contains("    CONDUCTORS | PERCENT" + Environment.NewLine, dropped);
            Assert.DoesNotContain("DERATE", File.ReadAllText(_database));
        }

        [Fact]
        public void FixedColumnsAndContentAreRefused()
        {
            string shown = Editor("select tableTree FILL_NEC", "click Open", "select dataGridView CONDUCTORS", "click deleteColumnToolStripMenuItem", "OK", "show");
            Assert.Contains("The column CONDUCTORS cannot be deleted.", shown);
            Assert.Contains("    CONDUCTORS | PERCENT", shown);
            Assert.Contains("the cell is read-only", Editor("select tableTree XL&R_DESC_IEC", "click Open", "cell dataGridView 0 CODE 9"));
            Assert.Contains("the cell is read-only", Editor("select tableTree OPT_JIC", "click Open", "cell dataGridView 0 CODE 9"));
        }

        [Fact]
        public void TableIsCopiedUnderANewNameAndDeleted()
        {
            string copied = Editor("select tableTree FILL_NEC", "click Copy", "click Paste", "text newName_txt AMP_CU_60C_NEC", "click ok_btn", "OK",
                "text newName_txt Copy of_FILL_NEC", "click ok_btn", "click Paste", "text newName_txt FILL_JIC", "click ok_btn", "show");
            Assert.Contains("A table named AMP_CU_60C_NEC already exists.", copied);
            Assert.Contains(Lines("    JIC", "      FILL_JIC", "      OPT_JIC", "    NEC", "      AMP_CU_60C_NEC", "      Copy of_FILL_NEC"), copied);
            Assert.Contains("    1 | 53", Editor("select tableTree FILL_JIC", "click Open", "show"));
            string deleted = Editor("select tableTree FILL_JIC", "click Delete", "Yes", "show");
            Assert.DoesNotContain("FILL_JIC", deleted.Substring(deleted.LastIndexOf("tableTree", StringComparison.Ordinal)));
            Assert.DoesNotContain("FILL_JIC", File.ReadAllText(_database));
        }

        [Fact]
        public void WithoutADatabaseTheConnectionErrorEndsTheCommand()
        {
            File.Delete(_database);
            string shown = Editor("show");
            Assert.Contains("Cannot connect to the database.", shown);
            Assert.DoesNotContain("[Standards Database Editor]", shown);
        }
    }
}
