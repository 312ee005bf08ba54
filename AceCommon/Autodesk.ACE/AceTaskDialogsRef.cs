using System.IO;

namespace Autodesk.ACE
{
    public static class AceTaskDialogsRef
    {
        /// <summary>The product's task dialog definitions file, beside this library.</summary>
        public static string Source()
        {
            return Path.Combine(Path.GetDirectoryName(typeof(AceTaskDialogsRef).Assembly.Location), "AceTaskDialogs.xml");
        }
    }
}
