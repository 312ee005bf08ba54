/*
 * Serves as the AutoCAD extension entry point. Initialize hooks AppHelper's assembly resolver,
 * puts the log file in the importer's temp folder, starts the logger and writes a banner with the
 * OS and importer versions. Terminate shuts the logger down.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.Common;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.Electrical.Eclass.Utility
{
    public class ImporterUtility : IExtensionApplication
    {
        public static ImporterUtility Instance { get; } = new ImporterUtility();
        public void Terminate()
        {
            Logger.TeminateLogger();
        }
        public void Initialize()
        {
            // The resolver is hooked before the next lines run, so assemblies they need can be
            // resolved through AppHelper.
            AppDomain.CurrentDomain.AssemblyResolve += AppHelper.ResolveAssembly;
            // LogFile is replaced by its full path under TempFolder, and this must happen before
            // InitializeLogger.
            Logger.LogFile = Path.Combine(EclassImporter.TempFolder, Logger.LogFile);
            Logger.InitializeLogger();
            Logger.Info( "\r\n" +
                        "===============================================================\r\n" +
                        "Application started. \r\n" +
                        $"OS version: { Environment.OSVersion}\r\n" +
                        $"Importer version: {GetType().Assembly.GetName().Version}");
        }
    }
}
