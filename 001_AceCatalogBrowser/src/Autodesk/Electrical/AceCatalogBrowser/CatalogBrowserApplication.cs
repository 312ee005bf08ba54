using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.SharedControl;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Loaded by the host: the catalog browser's task dialogs become those that the shared catalog
    /// pieces show through TaskDialogHost.Popup.
    /// </summary>
    class CatalogBrowserApplication : IExtensionApplication
    {
        public void Initialize()
        {
            TaskDialogHost.SetHost(new TaskDialogAceHost());
        }

        public void Terminate()
        {
        }
    }
}
