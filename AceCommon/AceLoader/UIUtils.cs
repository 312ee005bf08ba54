using System.IO;

namespace AceLoader
{
    public static class UIUtils
    {
        /// <summary>The product's help file, in the folder of the running language beside the product.</summary>
        public static string GetHelpFile()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(UIUtils).Assembly.Location),
                AceMgdUtils.General.GetCurrentLanguage(), AceCommonWrapper.Common.ACE_HELPFILENAME);
        }
    }
}
