/*
 * Checks the project-copy command end to end: that typing it reaches code needing WPF, that the
 * dialog's view model builds and validates the target path, that its template option is persisted
 * through the configuration manager, and that the LISP copy routine copies the project file and
 * drawings. Each drawing holds a single letter so copies can be compared by content. Tests that
 * set GBL_wd_prj clear it in finally.
 */
using System;
using System.IO;
using Autodesk.ACE.LispUtil;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.Electrical.Project;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Electrical.Tests
{
    /// <summary>
    /// AECOPYPROJECT: its dialog's view model, its settings, and the copy that it queues at the
    /// prompt, on a project laid out in a new folder (a project file listing two drawings).
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder and
        /// project.
        /// </summary>
        private readonly string _folder = HostSession.NewFolder();
        private readonly string _source;

        public ProjectTests()
        {
            _source = Path.Combine(_folder, "Demo", "Demo.wdp");
            Directory.CreateDirectory(Path.Combine(_folder, "Demo", "sub"));
            File.WriteAllLines(_source, new[] { "DESC=Demo project", "A.dwg", "sub/B.dwg" });
            File.WriteAllText(Path.Combine(_folder, "Demo", "A.dwg"), "a");
            File.WriteAllText(Path.Combine(_folder, "Demo", "sub", "B.dwg"), "b");
        }

        /// <summary>
        /// An empty subclass gives a separate ConfigurationManager instance, so saved settings are
        /// read back through it rather than from the model that wrote them.
        /// </summary>
        private class FreshManager : ConfigurationManager { }

        private static CopyProjectViewModel NewModel()
        {
            // Passing true lets Activator use a non-public parameterless constructor.
            return (CopyProjectViewModel)Activator.CreateInstance(typeof(CopyProjectViewModel), true);
        }

        private static string CopyCall(string from, string to, string flags)
        {
            // The first argument is a nine-element list of source, target and seven nils; flags
            // are the remaining arguments, given as "1 nil" or "nil 1".
            return "(wd_cpyprj_execute (list \"" + from + "\" \"" + to + "\" nil nil nil nil nil nil nil) " + flags + ")";
        }

        [Fact]
        public void CommandIsFoundAndReachesItsDialog()
        {
            string shown = HostSession.Run("AECOPYPROJECT");
            // The command is found and runs until it needs a WPF type, and the TypeLoadException
            // naming PresentationFramework is the evidence the dialog was reached.
            Assert.StartsWith("; error: TypeLoadException", shown);
            Assert.Contains("PresentationFramework", shown);
        }

        [Fact]
        public void NewProjectPathIsBuiltAndRefusedWhenEmptyKnownOrTheSource()
        {
            CopyProjectViewModel model = NewModel();
            model.ExistingProjectPath = _source;
            model.NewProjectName = "Demo-copy";
            model.NewProjectLocation = Path.Combine(_folder, "Demo-copy");
            // The full path is the location, then the name with .wdp appended.
            Assert.Equal(Path.Combine(_folder, "Demo-copy", "Demo-copy.wdp"), model.GetNewProjectFullPath());
            // The indexer returns null for a property with no error, and IsValidData is true here
            // with all three null.
            Assert.Null(model[CopyProjectViewModel.PropertyKey.ExistingProjectPath]);
            Assert.Null(model[CopyProjectViewModel.PropertyKey.NewProjectName]);
            Assert.Null(model[CopyProjectViewModel.PropertyKey.NewProjectLocation]);
            Assert.True(model.IsValidData);

            model.NewProjectName = "";
            Assert.Equal("Field cannot be empty.", model[CopyProjectViewModel.PropertyKey.NewProjectName]);
            Assert.False(model.IsValidData);

            const string known = "Target project name is already used in target location. Please enter a different project name.";
            model.NewProjectName = "Other";
            Directory.CreateDirectory(model.NewProjectLocation);
            // An existing Other.wdp in the target location makes that name count as already used.
            File.WriteAllText(Path.Combine(model.NewProjectLocation, "Other.wdp"), "");
            Assert.Equal(known, model[CopyProjectViewModel.PropertyKey.NewProjectName]);
            // With Demo.wdp active, the name DEMO is refused with the same message although no
            // DEMO.wdp exists in the target location.
            HostSession.Run("(setq GBL_wd_prj \"" + _source + "\")");
            try
            {
                model.NewProjectName = "DEMO";
                Assert.Equal(known, model[CopyProjectViewModel.PropertyKey.NewProjectName]);
            }
            finally
            {
                HostSession.Run("(setq GBL_wd_prj nil)");
            }

            const string itself = "Target project cannot be copied from itself. Please modify either target project path or target project location.";
            // A name already ending in .wdp plus the source's folder resolves to the source path
            // itself, and both fields report it.
            model.NewProjectName = "Demo.wdp";
            model.NewProjectLocation = Path.Combine(_folder, "Demo");
            Assert.Equal(itself, model[CopyProjectViewModel.PropertyKey.NewProjectName]);
            Assert.Equal(itself, model[CopyProjectViewModel.PropertyKey.NewProjectLocation]);
        }

        [Fact]
        public void TemplateChoiceIsSavedAndReadBack()
        {
            CopyProjectViewModel model = NewModel();
            // The current value is flipped and then restored in finally, so the persisted settings
            // are left as they were found.
            bool before = model.UseSelectedProjectAsTemplate;
            try
            {
                model.UseSelectedProjectAsTemplate = !before;
                Assert.True(model.SaveConfigurations());
                var saved = (CopyProjectViewModel.CopyProjectConfig)new FreshManager()["Copy Project"];
                Assert.Equal(!before, saved.UseSelectedProjectAsTemplate);
            }
            finally
            {
                model.UseSelectedProjectAsTemplate = before;
                model.SaveConfigurations();
            }
        }

        [Fact]
        public void QueuedCopyCopiesTheProjectWithItsDrawingsAndTheTemplatesSettings()
        {
            string copy = Path.Combine(_folder, "Demo-copy", "Demo-copy.wdp");
            // With flags "1 nil" the call returns the target path as a LISP string, copies the
            // drawings keeping their relative layout, and the new project file lists the drawings
            // without the DESC line.
            Assert.Equal("\"" + copy + "\"", HostSession.Run(CopyCall(_source, copy, "1 nil")));
            Assert.Equal("a", File.ReadAllText(Path.Combine(_folder, "Demo-copy", "A.dwg")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(_folder, "Demo-copy", "sub", "B.dwg")));
            Assert.Equal(new[] { "A.dwg", "sub/B.dwg" }, File.ReadAllLines(copy));

            // The copy's drawings, as the command reads a project's drawings before it saves them.
            ResultBuffer lists = Application.Invoke(new ResultBuffer(
                new TypedValue((int)LispDataType.Text, "wd_wdp_get_proj_file_lsts"), new TypedValue((int)LispDataType.Text, copy)));
            // Index 4 of the reader's result holds the copy's drawings as full paths in upper
            // case, resolved against the copy's folder.
            Assert.Equal(new[] { Path.Combine(_folder, "Demo-copy", "A.dwg").ToUpper(), Path.Combine(_folder, "Demo-copy", "sub", "B.dwg").ToUpper() },
                ResultBufferHelper.GetStringListAtIndex(lists, 4));

            string templated = Path.Combine(_folder, "Templated", "Templated.wdp");
            // With flags "nil 1" the source project file is copied line for line, DESC included.
            HostSession.Run(CopyCall(_source, templated, "nil 1"));
            Assert.Equal(File.ReadAllLines(_source), File.ReadAllLines(templated));
            // A missing source makes the routine return nil.
            Assert.Equal("nil", HostSession.Run(CopyCall(_source + ".missing", templated + "2", "1 nil")));
        }
    }
}
