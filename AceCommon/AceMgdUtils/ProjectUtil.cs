using System;
using System.IO;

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
                if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    value = line.Substring(equals + 1).Trim();
                    return true;
                }
            }
            return false;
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
