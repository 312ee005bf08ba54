/*
 * Defines the AEECLASSIMPORT command, which opens the importer window as a modal dialog owned by
 * the AutoCAD main window. The Closed handler is attached before ShowDialog, because ShowDialog
 * blocks until the window closes. On close, the handler forces garbage collection so that COM
 * objects are released. It then logs the current working database and brings focus back to
 * AutoCAD. Any launch failure is logged and shown in an AutoCAD alert, and then the window is
 * closed.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Eclass.UI.Views;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System.Windows.Interop;

namespace Autodesk.Electrical.Eclass.Utility
{
    public class Commands
    {
        [CommandMethod("AEECLASSIMPORT")]
        public static void ShowImporterWindow()
        {
            ImporterWindow importerWindow = new();
            try
            {
                // Make the AutoCAD main window the parent of the importer window
                importerWindow.SetParentWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                
                // Add window closing event handler to clean up resources
                importerWindow.Closed += (sender, e) => {
                    // The outer catch means no exception from cleanup escapes the Closed event; it
                    // is only logged.
                    try
                    {
                        Autodesk.Electrical.Eclass.Common.Logger.Info("ECLASS Importer window closing - starting resource cleanup");
                        
                        // Force garbage collection to release any COM objects
                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                        // The second collection frees objects whose finalizers ran during
                        // WaitForPendingFinalizers.
                        System.GC.Collect();
                        
                        // Log the current working database
                        var workingDb = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
                        Autodesk.Electrical.Eclass.Common.Logger.Info($"Current WorkingDatabase after cleanup: {workingDb?.Filename ?? "null"}");
                        
                        // Restore keyboard focus to AutoCAD main window
                        try
                        {
                            var mainWindowHandle = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
                            // With a zero handle there is no window to focus, so only a warning is
                            // logged.
                            if (mainWindowHandle != System.IntPtr.Zero)
                            {
                                Win32FocusAPIs.SetForegroundWindow(mainWindowHandle);
                                Win32FocusAPIs.SetActiveWindow(mainWindowHandle);
                                Autodesk.Electrical.Eclass.Common.Logger.Info("Successfully restored focus to AutoCAD MainWindow");
                            }
                            else
                            {
                                Autodesk.Electrical.Eclass.Common.Logger.Warning("AutoCAD MainWindow handle is null, cannot restore focus");
                            }
                        }
                        catch (System.Exception focusEx)
                        {
                            // A focus failure is caught here, so the completion message below is
                            // still logged.
                            Autodesk.Electrical.Eclass.Common.Logger.Error($"Failed to restore focus to AutoCAD window: {focusEx.Message}");
                        }
                        
                        Autodesk.Electrical.Eclass.Common.Logger.Info("ECLASS Importer window closed and resources cleaned up successfully");
                    }
                    catch (System.Exception ex)
                    {
                        Autodesk.Electrical.Eclass.Common.Logger.Error($"Error during window cleanup: {ex.Message}");
                    }
                };
                
                importerWindow.ShowDialog();
            }
            catch (System.Exception ex)
            {
                Autodesk.Electrical.Eclass.Common.Logger.Error(ex);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(string.Format(Resources.IMPORTER_LAUNCH_ERROR_FORMAT, ex.Message));
                // Closing happens in a catch-all block, so a failure to close cannot hide the
                // launch error that was already reported.
                try
                {
                    importerWindow?.Close();
                }
                catch
                {
                }
            }
        }
    }
}
