/*
 * Runs the catalog lookup against an Access database the test lays out itself. Each test gets its
 * own folder, and the test class points GBL_wd_usr at it while the test runs. Lookup queues the
 * dialog input through Host.Type and then evaluates the Lisp command. The tests read the host's
 * run text, which holds the dialog output followed by the returned value.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Reflection;
using AccessEngine;
using Autodesk.Electrical;
using CadHost;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// The catalog lookup that 004 calls, on a catalog database laid out in the user folder
    /// (GBL_wd_usr); its dialogs are 001's, shown through the host's task dialog.
    /// </summary>
    public class CatalogBrowserTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a separate catalog path.
        /// </summary>
        private readonly string _catalog = Path.Combine(HostSession.NewFolder(), "default_cat.mdb");

        public CatalogBrowserTests()
        {
            HostSession.Run("(setq GBL_wd_usr \"" + Path.GetDirectoryName(_catalog) + "\")");
        }

        public void Dispose()
        {
            // Clearing the variable keeps later runs in the same host session from looking in this
            // test's folder.
            HostSession.Run("(setq GBL_wd_usr nil)");
        }

        private void LayCatalog()
        {
            AccessDatabase database = AccessDatabase.Create(_catalog);
            // The table is named "CB", the same category name that Lookup and GetList pass, and it
            // has the four columns shown in the grid.
            DataTable breakers = database.Data.Tables.Add("CB");
            foreach (string column in new[] { "CATALOG", "MANUFACTURER", "ASSEMBLYCODE", "DESCRIPTION" })
                breakers.Columns.Add(column);
            breakers.Rows.Add("QO120", "SQUARED", "", "breaker 20A");
            breakers.Rows.Add("QO130", "SQUARED", "", "breaker 30A");
            breakers.Rows.Add("3RV1011", "SIEMENS", "", "motor breaker");
            database.Save();
        }

        private static string Lookup(string manufacturer, string catalog, params string[] lines)
        {
            Host.Type(lines);
            // The "@asm" and "nil" arguments are passed through as given, and only the
            // manufacturer and catalog filters vary.
            return HostSession.Run("(c:ace_cb_catalog_lookup \"CB\" \"" + manufacturer + "\" \"" + catalog + "\" \"@asm\" \"nil\")");
        }

        [Fact]
        public void SearchShowsTheMatchingRowsAndGivesTheSelectedOne()
        {
            LayCatalog();
            // "sq" matches SQUARED and "QO1" matches QO120 and QO130, but 3RV1011 does not match.
            // Selecting grid row 1 picks the second row shown, QO130, which is returned as
            // ("SQUARED" "QO130" "").
            string run = Lookup("sq", "QO1", "show", "select catalogGrid 1", "click okButton");
            Assert.Contains("QO120 | SQUARED |  | breaker 20A", run);
            Assert.Contains("QO130 | SQUARED |  | breaker 30A", run);
            Assert.DoesNotContain("3RV1011", run);
            Assert.EndsWith("(\"SQUARED\" \"QO130\" \"\")", run);
        }

        [Fact]
        public void MissingBrokenAndInvalidCatalogDatabasesAreToldApart()
        {
            // No database has been written yet, so the missing case comes first, and the lookup
            // returns nil.
            string missing = Lookup("@mfg", "@cat", "Close");
            Assert.Contains("The catalog database is missing.", missing);
            Assert.EndsWith("nil", missing);

            // A text file at the catalog path makes the database engine fail to open it, and its
            // own message is shown as well.
            File.WriteAllText(_catalog, "not a database");
            string broken = Lookup("@mfg", "@cat", "Close");
            Assert.Contains("The database is inaccessible.", broken);
            Assert.Contains("Unrecognized database format", broken);

            File.Delete(_catalog);
            // A database that opens but has no CB table is reported as not valid.
            AccessDatabase.Create(_catalog);
            Assert.Contains("The catalog database is not valid.", Lookup("@mfg", "@cat", "Close"));
        }

        [Fact]
        public void GetListGivesTheChosenRowAndNothingWhenCancelled()
        {
            LayCatalog();
            HostSession.Run("");
            // Row 2 is the third row, 3RV1011 from SIEMENS, which comes back as
            // "MFG=SIEMENS;CAT=3RV1011".
            Host.Type("select catalogGrid 2", "click okButton");
            Assert.Equal("MFG=SIEMENS;CAT=3RV1011", AceCommonUtil.GetList("CB"));
            Host.Type("click cancelButton");
            Assert.Null(AceCommonUtil.GetList("CB"));
        }

        [Fact]
        public void FindFileGivesTheCatalogDatabasesPath()
        {
            HostSession.Run("");
            // While no catalog file exists, FindFile returns an empty string.
            Assert.Equal("", AceCommonUtil.FindFile());
            LayCatalog();
            Assert.Equal(_catalog, AceCommonUtil.FindFile());
        }

        [Fact]
        public void LibraryPathsAndCommandNamesAreParsed()
        {
            // The helper type is loaded by reflection with throwOnError set, so a missing type
            // fails the test instead of returning null.
            Type util = Type.GetType("Autodesk.Electrical.AceCatalogBrowser.Util, Autodesk.Electrical.AceCatalogBrowser", true);
            Func<string, Collection<string>> parse = paths => (Collection<string>)util.GetMethod("ParseLibPaths").Invoke(null, new object[] { paths });
            Func<string, Predicate<string>> byName = name => (Predicate<string>)util.GetMethod("ByCommandName").Invoke(null, new object[] { name });

            // Empty segments are dropped, and a list with no names left, or null, gives null.
            Assert.Equal(new[] { "a", "b" }, parse("a;;b;"));
            Assert.Null(parse(";;"));
            Assert.Null(parse(null));
            // "#ABC" accepts "AB" but not "ABD", "ABC" without the leading "#" does not accept
            // "AB", and "#" does not accept an empty name.
            Assert.True(byName("#ABC")("AB"));
            Assert.False(byName("#ABC")("ABD"));
            Assert.False(byName("ABC")("AB"));
            Assert.False(byName("#")(""));
        }
    }
}
