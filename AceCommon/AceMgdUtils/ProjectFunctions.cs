using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace AceMgdUtils
{
    /// <summary>
    /// The product's LISP functions on project files (read as ProjectUtil reads them: NAME=value
    /// settings lines, and one line a drawing) that the project commands call.
    /// </summary>
    public static class ProjectFunctions
    {
        /// <summary>
        /// (wd_wdp_get_proj_file_lsts project) gives (project-file name folder (drawings as listed)
        /// (drawings as upper-cased full paths)); nil when the project file does not exist.
        /// </summary>
        [LispFunction("wd_wdp_get_proj_file_lsts")]
        public static ResultBuffer GetProjectFileLists(ResultBuffer args)
        {
            string project = TextAt(args, 0);
            if (project == null || !File.Exists(project))
                return null;
            project = Path.GetFullPath(project);
            string folder = Path.GetDirectoryName(project);
            List<string> drawings = ProjectUtil.GetProjectDrawings(project);
            var rb = new ResultBuffer();
            rb.Add(new TypedValue((int)LispDataType.Text, project));
            rb.Add(new TypedValue((int)LispDataType.Text, Path.GetFileNameWithoutExtension(project)));
            rb.Add(new TypedValue((int)LispDataType.Text, folder));
            AddList(rb, drawings);
            AddList(rb, drawings.Select(d => Path.GetFullPath(Path.Combine(folder, d)).ToUpper()));
            return rb;
        }

        /// <summary>
        /// (ace_isProjectSameNameAsExisting new-project-file) gives 1 when a known project has that
        /// name: a project file already at that path, or the active project (GBL_wd_prj) of the same
        /// name; else 0.
        /// </summary>
        [LispFunction("ace_isProjectSameNameAsExisting")]
        public static ResultBuffer IsProjectSameNameAsExisting(ResultBuffer args)
        {
            string project = TextAt(args, 0) ?? "";
            string active = ProjectUtil.GetActiveProjectFileName();
            bool known = File.Exists(project) || active.Length > 0 && string.Equals(
                Path.GetFileNameWithoutExtension(active), Path.GetFileNameWithoutExtension(project), StringComparison.OrdinalIgnoreCase);
            return new ResultBuffer(new TypedValue((int)LispDataType.Int16, (short)(known ? 1 : 0)));
        }

        /// <summary>
        /// (wd_cpyprj_execute (list old-project new-project nil ...) mode template) copies the
        /// project: the new project file lists the old one's drawings, copied into the new folder at
        /// their place under the old project's folder (or at its top, for a drawing from elsewhere).
        /// With template non-nil (the old project used as template) the new project also takes the
        /// old one's settings; else it starts without settings (mode, which the command passes as
        /// the template flag's opposite, adds nothing). Gives the new project file, or nil when the
        /// old one does not exist.
        /// </summary>
        [LispFunction("wd_cpyprj_execute")]
        public static ResultBuffer CopyProject(ResultBuffer args)
        {
            TypedValue[] values = args?.AsArray() ?? new TypedValue[0];
            int end = Array.FindIndex(values, v => v.TypeCode == (int)LispDataType.ListEnd);
            string oldProject = TextAt(args, 1);
            string newProject = TextAt(args, 2);
            if (values.Length == 0 || values[0].TypeCode != (int)LispDataType.ListBegin || end < 0
                || oldProject == null || newProject == null || !File.Exists(oldProject))
                return null;
            bool template = end + 2 < values.Length && values[end + 2].TypeCode != (int)LispDataType.Nil;

            string oldFolder = Path.GetDirectoryName(Path.GetFullPath(oldProject));
            newProject = Path.GetFullPath(newProject);
            string newFolder = Path.GetDirectoryName(newProject);
            Directory.CreateDirectory(newFolder);
            var lines = new List<string>();
            var copies = new List<KeyValuePair<string, string>>();
            foreach (string line in File.ReadAllLines(oldProject).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (ProjectUtil.IsProjectSetting(line))
                {
                    if (template)
                        lines.Add(line);
                    continue;
                }
                string drawing = Path.GetFullPath(Path.Combine(oldFolder, line));
                string place = drawing.StartsWith(oldFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                    ? drawing.Substring(oldFolder.Length + 1) : Path.GetFileName(drawing);
                lines.Add(place);
                copies.Add(new KeyValuePair<string, string>(drawing, Path.Combine(newFolder, place)));
            }
            using (var writer = new StreamWriter(new FileStream(newProject, FileMode.CreateNew)))
                lines.ForEach(writer.WriteLine);
            foreach (KeyValuePair<string, string> copy in copies.Where(c => File.Exists(c.Key)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(copy.Value));
                File.Copy(copy.Key, copy.Value);
            }
            return new ResultBuffer(new TypedValue((int)LispDataType.Text, newProject));
        }

        private static string TextAt(ResultBuffer args, int index)
        {
            TypedValue[] values = args?.AsArray();
            return values != null && index < values.Length && values[index].TypeCode == (int)LispDataType.Text
                ? (string)values[index].Value : null;
        }

        private static void AddList(ResultBuffer rb, IEnumerable<string> items)
        {
            rb.Add(new TypedValue((int)LispDataType.ListBegin));
            foreach (string item in items)
                rb.Add(new TypedValue((int)LispDataType.Text, item));
            rb.Add(new TypedValue((int)LispDataType.ListEnd));
        }
    }
}
