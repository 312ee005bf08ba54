using System;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Project;

/// <summary>
/// Provides an InSTANCE of the class for AutoCAD, to create
/// and set up the application manager (used by the navigation
/// palette...)
/// </summary>
internal class PageManMgdApp : IExtensionApplication
{
    public virtual void Initialize()
    {
        try
        {
            // The managed event sources are useless without the native page module, so it is
            // loaded first.
            SystemObjects.DynamicLinker.LoadModule("AcePageMan.arx",
                                        false, false);
        }
        catch (Autodesk.AutoCAD.Runtime.Exception)
        {
            // If loading fails, the native manager is never created, and the null check in
            // NotifyAddinPostSync then skips its call.
            return;
        }

        // Create (and set) the AcePrmProjectManager instance
        unsafe
        {
            // Runs only after a successful load, since the native manager comes from that module.
            Module1.SetProjectManager(Module1.GetProjectManager());
        }
    }

    public virtual void Terminate()
    {
        // Destroy the nav palette control.
        // (If it's been created. If it hasn't been created then this
        //  method will be a no-op.)
        NavManager navMan = NavManager.GetInstance();
        // Destroying the palette comes before tearing down the native manager and unloading the
        // module, so the palette is gone before the native code it may use.
        if (null != navMan)
            navMan.DestroyLocationPalette();
        // Delete AcePrmProjectManager
        Module1.DeleteProjectManager();

        // Unloaded last, after the native manager has been deleted; unloading first would leave
        // that call targeting code that is no longer loaded.
        SystemObjects.DynamicLinker.UnloadModule("AcePageMan.arx",
                                            false);
    }
}
