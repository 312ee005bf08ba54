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
