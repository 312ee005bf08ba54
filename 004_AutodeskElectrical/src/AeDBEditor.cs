/*
 * Registers the AEDbEditor AutoCAD command, which shows an EditorForm modally only when its
 * DBConnError flag is false, then disposes the form either way.
 */
using Autodesk.AutoCAD.Runtime;
using System.Resources;

namespace Autodesk.Electrical
{
    public class AeDBEditor
    {
        /// <summary>
        /// Shared static ResourceManager reading the same resource base name that
        /// Properties.Resources uses.
        /// </summary>
        public static ResourceManager RM = new ResourceManager("Autodesk.Electrical.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
        [CommandMethod("AEDbEditor")]
        public static void aedbeditor()
        {
            EditorForm ed = new EditorForm();
            if (!ed.DBConnError)
            {
                ed.ShowDialog();
            }
            ed.Dispose();
        }
    }
}
