/*
 * Runs ACEMIGRATION in the shared host session between two release folders that the constructor
 * lays out. Each folder is registered under an HKCU key, with CurVer naming 2025 as current. Each
 * test first queues the dialog answers with CadHost.Host.Type in the order the dialogs will ask
 * for them, then runs the command. It then checks the 2025 files and the printed output. The 2024
 * folder carries the customizations: an extra wd.env key, a line type, a menu label, a table style
 * and catalog row M2. Dispose deletes the whole Releases key.
 */
using System;
using System.Data;
using System.IO;
using AccessEngine;
using Microsoft.Win32;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// ACEMIGRATION from release 2024 to 2025, whose folders and registry keys are laid out as
    /// their installers would.
    /// </summary>
    public class MigrationUtilTests : IDisposable
    {
        /// <summary>
        /// Both releases are written below this HKCU key. Dispose removes it with all subkeys, and
        /// passing false means no error if it is absent.
        /// </summary>
        private const string Releases = @"Software\Ace\Releases";
        private readonly string _old;
        private readonly string _new;

        public MigrationUtilTests()
        {
            string root = HostSession.NewFolder();
            _old = Lay(root, "2024", "WD_MYFOLDER,c:/mine/", "*MINE,My line __ . __", "Old motor", "Mine=my style", "M2");
            _new = Lay(root, "2025", "", "", "Motor", "", "");
            Registry.CurrentUser.CreateSubKey(Releases).SetValue("CurVer", "2025");
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Releases, false);
        }

        /// <summary>
        /// Writes one release's folders. The lineType line goes between the two DOTS definition
        /// lines of wd.lin, and motor becomes the label of the one MOTOR menu entry. MOTORS is
        /// keyed on CATALOG, with M1 described as the release name. The registry values then point
        /// the migration at these folders.
        /// </summary>
        private static string Lay(string root, string release, string env, string lineType, string motor, string style, string catalog)
        {
            string dir = Path.Combine(root, release);
            foreach (string folder in new[] { "Support", "Data", "User" })
                Directory.CreateDirectory(Path.Combine(dir, folder));
            File.WriteAllLines(Path.Combine(dir, "Data", "wd.env"), new[] { "* env", "WD,%PF_DIR%/Support/", env });
            File.WriteAllLines(Path.Combine(dir, "Support", "wd.lin"), new[] { ";; line types", "*DOTS,Dots . . .", "A,0,-.25", lineType, "A,.5,-.25" });
            File.WriteAllLines(Path.Combine(dir, "Data", "wd_menu.dat"), new[] { "**M0", motor + "|MOTOR|CMD_MOTOR" });
            File.WriteAllLines(Path.Combine(dir, "Support", "wd_table.dwt"), new[] { "Standard=" + release, style });
            AccessDatabase db = AccessDatabase.Create(Path.Combine(dir, "Data", "default_cat.mdb"));
            DataTable table = db.Data.Tables.Add("MOTORS");
            table.PrimaryKey = new[] { table.Columns.Add("CATALOG") };
            table.Columns.Add("DESCRIPTION");
            table.Rows.Add("M1", release);
            // An empty catalog argument adds no second row, so the 2025 catalog lacks M2.
            if (catalog.Length > 0)
                table.Rows.Add(catalog, release);
            db.Save();
            RegistryKey key = Registry.CurrentUser.CreateSubKey(Releases + "\\" + release);
            key.SetValue("supportDir", Path.Combine(dir, "Support"));
            key.SetValue("aeDataFolder", Path.Combine(dir, "Data"));
            key.SetValue("installDir", dir);
            key.SetValue("libraryDir", dir);
            key.SetValue("lang", "en-US");
            key.SetValue("userDir", Path.Combine(dir, "User"));
            return dir;
        }

        private string New(string folder, string file)
        {
            return File.ReadAllText(Path.Combine(_new, folder, file));
        }

        [Fact]
        public void MigrationCopiesMergesAndWritesTheLogThatTheCompleteDialogShows()
        {
            // The answers confirm two dialogs, wait for the done button, print the complete dialog
            // with show, then close it.
            CadHost.Host.Type("click okButton", "click okButton", "wait doneButton", "show", "click doneButton");
            string output = HostSession.Run("ACEMIGRATION");

            Assert.Contains("WD_MYFOLDER,c:/mine/", New("Data", "wd.env"));
            Assert.Contains("*MINE,My line", New("Support", "wd.lin"));
            Assert.Contains("Old motor", New("Data", "wd_menu.dat"));
            // Each replaced file keeps a .bak copy of its 2025 contents.
            Assert.Contains("|MOTOR|", File.ReadAllText(Path.Combine(_new, "Data", "wd_menu.dat.bak")));
            Assert.True(File.Exists(Path.Combine(_new, "Support", "wd.lin.bak")));
            // The table template keeps its 2025 line and gains the line found only in 2024.
            Assert.Equal(new[] { "Standard=2025", "Mine=my style" }, File.ReadAllLines(Path.Combine(_new, "Support", "wd_table.dwt")));
            DataTable motors = AccessDatabase.Open(Path.Combine(_new, "Data", "default_cat.mdb")).Data.Tables["MOTORS"];
            // M1 exists in both catalogs and takes the 2024 description, while M2 is added.
            Assert.Equal("2024", motors.Rows.Find("M1")["DESCRIPTION"]);
            Assert.NotNull(motors.Rows.Find("M2"));
            string log = New("User", "acemigration.log");
            Assert.Contains("wd.lin.bak", log);
            Assert.Contains("wd.lin.bak", output);
        }

        [Fact]
        public void ACatalogFolderCustomizedInTheOlderWdEnvIsTheOneMigratedInto()
        {
            // Copies the 2024 catalog into a folder named by a WD_CAT line of the older wd.env.
            // The extra OK answer dismisses the message about customized folders.
            string mine = Path.Combine(Path.GetDirectoryName(_old), "mine");
            Directory.CreateDirectory(mine);
            File.Copy(Path.Combine(_old, "Data", "default_cat.mdb"), Path.Combine(mine, "default_cat.mdb"));
            File.AppendAllLines(Path.Combine(_old, "Data", "wd.env"), new[] { "WD_CAT," + mine + "/" });
            CadHost.Host.Type("OK", "click okButton", "click okButton", "wait doneButton", "show", "click doneButton");
            string output = HostSession.Run("ACEMIGRATION");

            Assert.Contains("customized folders for: 信息查阅", output);
            // The customized folder's catalog receives the 2025 description for M1, and the 2025
            // Data catalog is left without M2.
            Assert.Equal("2025", AccessDatabase.Open(Path.Combine(mine, "default_cat.mdb")).Data.Tables["MOTORS"].Rows.Find("M1")["DESCRIPTION"]);
            Assert.Null(AccessDatabase.Open(Path.Combine(_new, "Data", "default_cat.mdb")).Data.Tables["MOTORS"].Rows.Find("M2"));
        }

        [Fact]
        public void AWdEnvKeyWithoutAValueIsPassedOver()
        {
            // A key line with nothing after the comma must not stop the run, so the wd.lin merge
            // still happens.
            File.AppendAllLines(Path.Combine(_old, "Data", "wd.env"), new[] { "WD_SLB," });
            CadHost.Host.Type("click okButton", "click okButton", "wait doneButton", "click doneButton");
            HostSession.Run("ACEMIGRATION");

            Assert.Contains("*MINE,My line", New("Support", "wd.lin"));
        }

        [Fact]
        public void ACatalogSetToCopyStartsFromTheShippedTemplateBesideTheHost()
        {
            // M3 exists only in the 2025 catalog, so its absence afterwards shows that the file
            // was replaced rather than merged.
            AccessDatabase catalog = AccessDatabase.Open(Path.Combine(_new, "Data", "default_cat.mdb"));
            catalog.Data.Tables["MOTORS"].Rows.Add("M3", "2025");
            catalog.Save();
            string folder = Directory.GetCurrentDirectory();
            // The current directory is moved beside the host for the run and restored afterwards.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            try
            {
                CadHost.Host.Type("select entriesListBox 信息查阅", "click optionsButton", "click copyRadioButton", "click copyOverwriteCheckBox",
                    "click okButton", "click okButton", "click okButton", "wait doneButton", "click doneButton");
                HostSession.Run("ACEMIGRATION");
            }
            finally
            {
                Directory.SetCurrentDirectory(folder);
            }

            DataTable motors = AccessDatabase.Open(Path.Combine(_new, "Data", "default_cat.mdb")).Data.Tables["MOTORS"];
            Assert.Equal("2024", motors.Rows.Find("M1")["DESCRIPTION"]);
            Assert.NotNull(motors.Rows.Find("M2"));
            Assert.Null(motors.Rows.Find("M3"));
        }

        [Fact]
        public void PreviewShowsTheMergedText()
        {
            // The answers preview the selected entry, print it, then cancel the run.
            CadHost.Host.Type("select entriesListBox 线型", "click previewButton", "show", "click doneButton", "click cancelButton");
            string output = HostSession.Run("ACEMIGRATION");

            // Carriage returns are removed so the check doesn't depend on line endings. The 2024
            // line type appears between the DOTS lines, as in the source file.
            Assert.Contains("*DOTS,Dots . . .\nA,0,-.25\n*MINE,My line __ . __\nA,.5,-.25", output.Replace("\r", ""));
            // The run was cancelled, so nothing was written to the 2025 wd.lin.
            Assert.DoesNotContain("*MINE", New("Support", "wd.lin"));
        }

        [Fact]
        public void ChosenOptionsAreSavedAsASettingsFileThatLoadsBack()
        {
            // The first run sets one entry to merge, saves the options to mine.migr and cancels.
            // The second run loads that file and prints the dialog.
            string saved = Path.Combine(_new, "User", "mine.migr");
            CadHost.Host.Type("select entriesListBox 符号菜单", "click optionsButton", "click mergeRadioButton", "click okButton",
                "click okButton", "click saveAsButton", saved, "click cancelButton");
            HostSession.Run("ACEMIGRATION");
            CadHost.Host.Type("text settingsFileTextBox " + saved, "click loadButton", "click okButton", "show", "close");
            string output = HostSession.Run("ACEMIGRATION");

            Assert.Matches(@"目标: \S*wd_menu\.dat", output);
        }

        [Fact]
        public void AFileThatIsNoSettingsFileIsRefused()
        {
            // A valid XML file whose root is not a settings document. The OK answer dismisses the
            // refusal, and the printed list still shows its entries.
            string wrong = Path.Combine(_new, "User", "wrong.migr");
            File.WriteAllText(wrong, "<Other />");
            CadHost.Host.Type("text settingsFileTextBox " + wrong, "click loadButton", "OK", "show", "close");
            string output = HostSession.Run("ACEMIGRATION");

            Assert.Contains("This is not a valid migration settings file.", output);
            Assert.Contains("    线型", output);
        }
    }
}
