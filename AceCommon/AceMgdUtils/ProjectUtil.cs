using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AceMgdUtils
{
    public static class ProjectUtil
    {
        /// <summary>1 when the project names its own catalog database.</summary>
        public const string USEPROJECTCATALOG = "USEPROJECTCATALOG";
        /// <summary>The path of the project's own catalog database.</summary>
        public const string PROJECTCATALOGPATH = "PROJECTCATALOGPATH";

        /// <summary>The active project's file (the LISP global GBL_wd_prj); empty when none is active.</summary>
        public static string GetActiveProjectFileName()
        {
            return General.GetCachedGblValue("GBL_wd_prj");
        }

        /// <summary>The path of the project's alternate catalog database.</summary>
        public const string ALTCATALOGPATH = "ALTCATALOGPATH";

        /// <summary>The active project's database: beside its project file, of its name, with the extension .mdb; empty when none is active.</summary>
        public static string GetActiveProjectDbFileName()
        {
            string project = GetActiveProjectFileName();
            return project.Length == 0 ? string.Empty : Path.ChangeExtension(project, ".mdb");
        }

        /// <summary>The alternate catalog database that the active project names (ALTCATALOGPATH); empty when it names none.</summary>
        public static string GetAltCatalogFile()
        {
            string path = string.Empty;
            return GetProjectSetting(ALTCATALOGPATH, ref path) ? path : string.Empty;
        }

        /// <summary>Reads a NAME=value line of the active project's file; false when there is none.</summary>
        public static bool GetProjectSetting(string name, ref string value)
        {
            string project = GetActiveProjectFileName();
            if (!File.Exists(project))
                return false;
            foreach (string line in File.ReadAllLines(project))
            {
                int equals = line.IndexOf('=');
                if (IsProjectSetting(line) && string.Equals(line.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    value = line.Substring(equals + 1).Trim();
                    return true;
                }
            }
            return false;
        }

        /// <summary>True for a NAME=value settings line of a project file.</summary>
        public static bool IsProjectSetting(string line)
        {
            return line.IndexOf('=') > 0;
        }

        /// <summary>
        /// The drawings that a project file lists, in its order: each line that is neither blank nor
        /// a setting names one, relative to the project's folder or as a full path.
        /// </summary>
        public static List<string> GetProjectDrawings(string project)
        {
            return File.ReadAllLines(project).Where(IsProjectDrawing).Select(line => line.Trim()).ToList();
        }

        /// <summary>True for a line of a project file that names a drawing: neither blank nor a setting.</summary>
        public static bool IsProjectDrawing(string line)
        {
            line = line.Trim();
            return line.Length > 0 && !IsProjectSetting(line);
        }

        public static bool GetProjectSetting(string name, ref int value)
        {
            string text = null;
            int number;
            if (!GetProjectSetting(name, ref text) || !int.TryParse(text, out number))
                return false;
            value = number;
            return true;
        }
    }
}
