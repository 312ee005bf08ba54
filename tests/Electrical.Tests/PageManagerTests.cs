/*
 * Exercises the page-manager module and the project objects it exposes through the host session:
 * loading and unloading the module, raising events on the project manager singleton, the
 * local-refresh check driven by a system variable, and the active project's drawings, link data
 * and file locks. Project tests write a .wdp into a new folder and make it active by setting the
 * LISP global GBL_wd_prj, then read it back through ProjectManager.GetActiveProject. Finally
 * blocks clear that global and remove event handlers, so later tests start with no active project
 * and the shared singleton keeps no subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Project;
using Xunit;

namespace Electrical.Tests
{
    public class PageManagerTests
    {
        /// <summary>
        /// Writes the lines as Job1.wdp in the folder and points GBL_wd_prj at it, so the returned
        /// project is whatever the manager resolves as active after that assignment.
        /// </summary>
        private static Project ActivateProject(string folder, params string[] lines)
        {
            string wdp = Path.Combine(folder, "Job1.wdp");
            File.WriteAllLines(wdp, lines);
            HostSession.Run("(setq GBL_wd_prj \"" + wdp + "\")");
            return ProjectManager.GetInstance().GetActiveProject();
        }

        [Fact]
        public unsafe void PageManagerLoadsItsModuleAtTheStartAndUnloadsItWhenTerminated()
        {
            // The assertions that follow expect AcePageMan.arx to be loaded and a project manager
            // to exist once the host session has run a command.
            HostSession.Run("");
            Assert.True(SystemObjects.DynamicLinker.IsModuleLoaded("AcePageMan.arx"));
            Assert.True(Module1.GetProjectManager() != null);

            // A new PageManMgdApp is created only to call Terminate, and the assertions require
            // that this unloads the module and clears Module1's project manager, so Terminate acts
            // on shared state rather than on anything held by this instance.
            var application = new PageManMgdApp();
            application.Terminate();
            try
            {
                Assert.False(SystemObjects.DynamicLinker.IsModuleLoaded("AcePageMan.arx"));
                Assert.True(Module1.GetProjectManager() == null);
            }
            finally
            {
                // Initialize runs in finally so the module is back even when an assertion fails,
                // and the check after it shows reinitializing restores the project manager for
                // later tests.
                application.Initialize();
            }
            Assert.True(Module1.GetProjectManager() != null);
        }

        [Fact]
        public void ProjectManagerEventsReachTheirSubscribersWithTheArgumentsGiven()
        {
            ProjectManager manager = ProjectManager.GetInstance();
            var removed = new List<string>();
            // The handler checks the sender is the singleton and records project and drawings as
            // one string, so the single expected entry shows both the arguments passed and that
            // the event was delivered once.
            ProjectManager.ProjectRemoveDrawingsEventHandler onRemove = (sender, e) =>
            {
                Assert.Same(manager, sender);
                removed.Add(e.Project + ": " + string.Join(", ", e.Drawings));
            };
            // Both handlers take the collection by ref: the first adds to whatever collection it
            // receives, the second replaces the reference with a new collection of the old items
            // plus b.emx, so with this subscription order the caller ends up with a new collection
            // where a.emx precedes b.emx.
            ProjectManager.ProjectAddinQueryEMXFilesEventHandler first = (ref Collection<string> files) => files.Add("a.emx");
            ProjectManager.ProjectAddinQueryEMXFilesEventHandler second = (ref Collection<string> files) =>
                files = new Collection<string>(files.Concat(new[] { "b.emx" }).ToList());
            manager.OnProjectRemoveDrawings += onRemove;
            manager.OnAddinQueryEMXFiles += first;
            manager.OnAddinQueryEMXFiles += second;
            try
            {
                // The project name matches no project, so the event is expected to be raised
                // without the name being checked.
                manager.FireOnProjectRemoveDrawings(new RemoveDrawingsEventArgs { Project = "No such project", Drawings = new Collection<string> { "a.dwg", "b.dwg" } });
                // The page manager asks for a linked project's files: the plug-ins (008) answer too.
                string folder = HostSession.NewFolder();
                // A Job1.aepx beside the project, with an EmxFilePath and a fresh GUID, gives the
                // activated project link data for the EMX query.
                File.WriteAllLines(Path.Combine(folder, "Job1.aepx"), new[] { "EmxFilePath=" + Path.Combine(folder, "Link1"), "EmxGUID=" + Guid.NewGuid() });
                ActivateProject(folder, "a.dwg");
                var given = new Collection<string>();
                // emxFiles starts as the same reference as given, so NotSame later proves a
                // handler's replacement came back through the ref parameter.
                Collection<string> emxFiles = given;
                manager.FireOnAddinQueryEMXFiles(ref emxFiles);

                Assert.Equal(new[] { "No such project: a.dwg, b.dwg" }, removed);
                Assert.NotSame(given, emxFiles);
                Assert.True(emxFiles.IndexOf("a.emx") >= 0 && emxFiles.IndexOf("a.emx") < emxFiles.IndexOf("b.emx"));
            }
            finally
            {
                manager.OnProjectRemoveDrawings -= onRemove;
                manager.OnAddinQueryEMXFiles -= first;
                manager.OnAddinQueryEMXFiles -= second;
                HostSession.Run("(setq GBL_wd_prj nil)");
            }

            // After unsubscribing, firing again must not reach the handler, so removed still holds
            // its one entry.
            manager.FireOnProjectRemoveDrawings(new RemoveDrawingsEventArgs { Project = "No such project", Drawings = new Collection<string>() });
            Assert.Single(removed);
        }

        [Fact]
        public void LocalRefreshWithADrawingOpenFollowsTheDataUpdateMode()
        {
            NavManager navigator = NavManager.GetInstance();
            // False here means a drawing is open in the session, which the refresh check depends
            // on.
            Assert.False(navigator.CheckZeroDocState());
            // Each pair is a value for AEEMXDATAUPDATEMODE and whether local refresh is expected:
            // 0 and 2 allow it, 1 and 3 do not, and the string value is expected to leave it
            // unavailable.
            foreach (var mode in new[] { Tuple.Create("0", true), Tuple.Create("1", false), Tuple.Create("2", true), Tuple.Create("3", false), Tuple.Create("\"two\"", false) })
            {
                HostSession.Run("(setvar \"AEEMXDATAUPDATEMODE\" " + mode.Item1 + ")");
                Assert.Equal(mode.Item2, navigator.CheckLocalRefreshAvailable());
            }
        }

        [Fact]
        public void ActiveProjectIsTheOneGblWdPrjNamesWithItsDrawingsAndDatabase()
        {
            string folder = HostSession.NewFolder();
            // The lines mix a setting with '=', a relative path with a forward slash, a blank line
            // and an upper-case extension; only the two drawing lines get ids, numbered from 1 in
            // listing order and resolved against the project folder with their case kept.
            Project project = ActivateProject(folder, "USEPROJECTCATALOG=0", "sheets/a.dwg", "", "b.DWG");
            try
            {
                string wdp = Path.Combine(folder, "Job1.wdp");
                Assert.Equal(wdp, project.GetProjectID());
                // The database path is the project file's path with an .mdb extension.
                Assert.Equal(Path.Combine(folder, "Job1.mdb"), project.GetDbFullPath());
                Assert.Equal(new Dictionary<int, string> { { 1, Path.Combine(folder, "sheets", "a.dwg") }, { 2, Path.Combine(folder, "b.DWG") } },
                    project.GetFileIds());

                string copy = Path.Combine(folder, "copy.wdp");
                // The copy keeps the setting and blank lines where they were and replaces each
                // drawing line with its absolute path.
                Assert.True(project.CopyWDPWithAbsoluteFilePath(copy));
                Assert.Equal(new[] { "USEPROJECTCATALOG=0", Path.Combine(folder, "sheets", "a.dwg"), "", Path.Combine(folder, "b.DWG") },
                    File.ReadAllLines(copy));
            }
            finally
            {
                HostSession.Run("(setq GBL_wd_prj nil)");
            }
            // Once GBL_wd_prj is nil there is no active project.
            Assert.Null(ProjectManager.GetInstance().GetActiveProject());
        }

        [Fact]
        public void ProjectLinkDataKeepsItsLocalAndLinkedPairsApart()
        {
            string folder = HostSession.NewFolder();
            try
            {
                Project project = ActivateProject(folder, "a.dwg");
                // Seeding the outputs with "unread" shows GetProjectData overwrites them with
                // empty strings when the project has no link data.
                string path = "unread", guid = "unread";
                Assert.True(project.GetProjectData(ref path, ref guid, false));
                Assert.Equal(new[] { "", "" }, new[] { path, guid });

                // The false and true flags select two separate path and GUID pairs, and writing
                // one does not overwrite the other.
                Assert.True(project.UpdateProjectData(Path.Combine(folder, "Mech"), "{G-1}", false));
                Assert.True(project.UpdateProjectData(folder, "{L-1}", true));

                // Reading through a newly fetched active project shows the pairs were stored where
                // the manager reads them, not only on the first Project object.
                Project again = ProjectManager.GetInstance().GetActiveProject();
                Assert.True(again.GetProjectData(ref path, ref guid, false));
                Assert.Equal(new[] { Path.Combine(folder, "Mech"), "{G-1}" }, new[] { path, guid });
                Assert.True(again.GetProjectData(ref path, ref guid, true));
                Assert.Equal(new[] { folder, "{L-1}" }, new[] { path, guid });
            }
            finally
            {
                HostSession.Run("(setq GBL_wd_prj nil)");
            }
        }

        [Fact]
        public void LockedProjectFileCannotBeWrittenUntilUnlocked()
        {
            string folder = HostSession.NewFolder();
            ProjectManager manager = ProjectManager.GetInstance();
            try
            {
                Project project = ActivateProject(folder, "a.dwg");
                string wdp = project.GetProjectID();
                var files = new Collection<string>();
                // LockProjectFiles fills the ref collection with the paths it locked, here only
                // the .wdp, and returns true.
                Assert.True(manager.LockProjectFiles(ref files));
                Assert.Equal(new[] { wdp }, files);
                // While locked, an append fails with IOException and the drawing list stays at one
                // entry.
                Assert.Throws<IOException>(() => File.AppendAllText(wdp, "b.dwg"));
                Assert.Single(project.GetFileIds());

                manager.UnlockProjectFiles(files);
                // WriteAllLines ended the file with a newline, so the appended name becomes a
                // second drawing line once the lock is released.
                File.AppendAllText(wdp, "b.dwg");
                Assert.Equal(2, project.GetFileIds().Count);

                // A read-only project file makes locking fail; the attribute is reset so the file
                // is writable again.
                File.SetAttributes(wdp, FileAttributes.ReadOnly);
                Assert.False(manager.LockProjectFiles(ref files));
                File.SetAttributes(wdp, FileAttributes.Normal);
            }
            finally
            {
                HostSession.Run("(setq GBL_wd_prj nil)");
            }
            // With no active project, locking with a null collection returns false.
            Collection<string> none = null;
            Assert.False(manager.LockProjectFiles(ref none));
        }
    }
}
