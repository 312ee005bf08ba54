/*
 * Exercises LISP-facing utilities through the shared host prompt. Each test either types a LISP
 * line with HostSession.Run and compares the printed reply, or sets LISP globals at the prompt and
 * then calls LispUtil or ResultBufferHelper directly. Globals and environment variables set here
 * last for the whole shared session. For that reason the catalog test clears the ACAD variable and
 * every global it set in a finally block.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.ACE.LispUtil;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Electrical.Tests
{
    public class LispUtilTests
    {
        /// <summary>
        /// Builds a setq line. A null value binds the symbol to nil, and any other value is wrapped
        /// in double quotes as a LISP string. For example, name GBL_wd_usr with value abc gives
        /// (setq GBL_wd_usr "abc"). The value is inserted as it is, so it must not contain a double
        /// quote.
        /// </summary>
        private static void SetGlobal(string name, string value)
        {
            HostSession.Run("(setq " + name + (value == null ? " nil)" : " \"" + value + "\")"));
        }

        [Fact]
        public void FindFileQuickGivesThePathOfAnExistingFileOnly()
        {
            string file = Path.Combine(HostSession.NewFolder(), "here.dwg");
            File.WriteAllText(file, "");
            // An existing file comes back as its path printed as a quoted LISP string, not as a
            // bare path.
            Assert.Equal("\"" + file + "\"", HostSession.Run("(ACE_FIND_FILE_QUICK \"" + file + "\")"));
            Assert.Equal("nil", HostSession.Run("(ACE_FIND_FILE_QUICK \"" + file + ".missing\")"));
            // A non-string argument gives nil, just as a missing file does, rather than an error
            // line.
            Assert.Equal("nil", HostSession.Run("(ACE_FIND_FILE_QUICK 12)"));
        }

        [Fact]
        public void KaboomErrorIsPrintedAndThePromptGoesOn()
        {
            // The error is printed as a "; error:" line instead of escaping from Run. The next
            // query then shows that the prompt still evaluates afterwards.
            Assert.StartsWith("; error: NullReferenceException", HostSession.Run("(AEKABOOM)"));
            Assert.Equal("(1.0e-10 1.0e-12)", HostSession.Run("(ACE_GET_ACAD_TOLGLOBALS)"));
        }

        [Fact]
        public void CatalogFileIsSearchedInItsOrder()
        {
            string root = HostSession.NewFolder();
            // Creates an empty file in a subfolder of root, making the subfolder if needed, and
            // returns its full path. Only the file's existence matters to the search.
            string Lay(string folder, string name)
            {
                Directory.CreateDirectory(Path.Combine(root, folder));
                string path = Path.Combine(root, folder, name);
                File.WriteAllText(path, "");
                return path;
            }
            string projectCatalog = Lay("project", "Job1_cat.mdb");
            string projectDefault = Lay("project", "default_cat.mdb");
            string user = Lay("user", "default_cat.mdb");
            string catalogs = Lay("catalogs", "default_cat.mdb");
            string support = Lay("support", "default_cat.mdb");
            string hostPath = Lay("host", "default_cat.mdb");
            string own = Lay("own", "own_cat.mdb");
            string project = Lay("project", "Job1.wdp");
            // The project file switches the project catalog on and names own as its path. Even so,
            // own is found only after every other location is emptied.
            File.WriteAllLines(project, new[] { "USEPROJECTCATALOG=1", "PROJECTCATALOGPATH=" + own });
            SetGlobal("GBL_wd_prj", project);
            SetGlobal("GBL_wd_usr", Path.GetDirectoryName(user));
            SetGlobal("GBL_wd_catalogs", Path.GetDirectoryName(catalogs));
            SetGlobal("GBL_wd_sup", Path.GetDirectoryName(support));
            Environment.SetEnvironmentVariable("ACAD", Path.GetDirectoryName(hostPath));
            try
            {
                // Each pass checks the current first hit and then deletes it, so the next pass
                // sees the next place in the order. The order is: project-named catalog,
                // project-folder default, user, catalogs, support, then the folder named by ACAD.
                foreach (string expected in new[] { projectCatalog, projectDefault, user, catalogs, support, hostPath })
                {
                    Assert.Equal(expected, LispUtil.getCatalogFile());
                    File.Delete(expected);
                }
                // With all six files deleted, the PROJECTCATALOGPATH file is the last place found.
                // Once USEPROJECTCATALOG is 0, nothing is found and the result is an empty string.
                Assert.Equal(own, LispUtil.getCatalogFile());
                File.WriteAllLines(project, new[] { "USEPROJECTCATALOG=0", "PROJECTCATALOGPATH=" + own });
                Assert.Equal("", LispUtil.getCatalogFile());
            }
            finally
            {
                // Clearing ACAD and the globals keeps later tests in the shared session from
                // finding these temporary catalogs.
                Environment.SetEnvironmentVariable("ACAD", null);
                foreach (string name in new[] { "GBL_wd_prj", "GBL_wd_usr", "GBL_wd_catalogs", "GBL_wd_sup" })
                    SetGlobal(name, null);
            }
        }

        [Fact]
        public void ComponentDataGoesOutAsOneListThatTheHelperReads()
        {
            // The pins are given in lower case, and the helper's read-back below returns them as
            // A1 and A2.
            var data = new EditComponentData
            {
                CatalogNumber = "3RT1016",
                Manufacturer = "MFG",
                PinList = new Collection<string> { "a1", "a2" },
                Context = EditComponentData.EditContext.EMXAccept
            };
            // The buffer already holds one string, so the component data is appended after
            // position 0.
            var rb = new ResultBuffer(new TypedValue((int)ResultBufferHelper.TypeCode.RTSTR, "first"));
            data.AddToResultBuffer(rb);
            TypedValue[] values = rb.AsArray();

            // That makes 23 values: the leading string plus 22 appended by AddToResultBuffer. The
            // checks at 4 and 17 fix where a nil and a short value fall.
            Assert.Equal(23, values.Length);
            Assert.Equal((int)ResultBufferHelper.TypeCode.RTNIL, values[4].TypeCode);
            Assert.Equal((short)1, values[17].Value);
            // The list at position 1 is read up to the end of the nested pin list.
            Assert.Equal(new[] { "3RT1016", "MFG", "A1", "A2" }, ResultBufferHelper.GetStringListAtIndex(rb, 1));
            // Position 0 holds the plain string "first" rather than a list, and the helper gives
            // an empty result there.
            Assert.Empty(ResultBufferHelper.GetStringListAtIndex(rb, 0));
        }
    }
}
