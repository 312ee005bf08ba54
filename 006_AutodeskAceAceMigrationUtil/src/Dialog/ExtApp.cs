using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    /// <summary>
    /// Both hooks are empty, so loading or unloading the module does no setup or cleanup.
    /// </summary>
    public class ExtApp : IExtensionApplication
    {
        ///<summary>Executes when the AutoCAD application loads the DLL module.</summary>
        public void Initialize()
        {

        }

        ///<summary>Executes when the AutoCAD application has completed final closure.</summary>
        public void Terminate()
        {
        }
    }
}
