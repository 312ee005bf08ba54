/*
 * Registers the extension application; its load and unload hooks do nothing.
 */
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Electrical.Project
{
    public class ProjectApp : IExtensionApplication
    {
        public void Initialize()
        {
        }

        public void Terminate()
        {
        }
    }
}
