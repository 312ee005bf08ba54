/*
 * Resolves assemblies the runtime cannot find by itself, once it is hooked to the AppDomain's
 * AssemblyResolve event. The Inventor interop assembly is loaded from Inventor's Public Assemblies
 * folder whenever Inventor is installed. Other assemblies are looked for in a shared probing
 * folder. Resource satellite requests are turned down.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Electrical.Eclass.Importer;
using System.Reflection;

namespace Autodesk.Electrical.Eclass.Utility
{
    public class AppHelper
    {
        private const string BinaryExtension = ".dll";
        private const string InventorInteropDLLName = "Autodesk.Inventor.Interop";
        private const string RealDWGDLLName = "Acdbmgd";
        private const string StringPublicAssembly = "Public Assemblies";

        public static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            AssemblyName assemblyName = new(args.Name);
            string loadPath = string.Empty;
            // The probing folder is three directory levels above this assembly's file, so for
            // A\B\C\X.dll it is A; a null at any level leaves it empty.
            string? probingFolder = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) ?? string.Empty) ?? string.Empty;
            string? assemblySimpleName = assemblyName.Name ?? string.Empty;
            loadPath = Path.Combine(probingFolder, assemblySimpleName + BinaryExtension);
            if (EclassImporter.IsInventorInstalled && assemblySimpleName.Equals(InventorInteropDLLName))
            {
                loadPath = Path.Combine(EclassImporter.InventorInstalledLocation ?? string.Empty, StringPublicAssembly, assemblySimpleName + BinaryExtension);
                return Assembly.LoadFrom(loadPath);
            }
            // For Acdbmgd, the probing folder is put in front of the process Path, so Windows also
            // searches it for DLLs that Acdbmgd loads.
            if (!args.Name.Contains(".resources") && File.Exists(loadPath))
            {
                if(assemblySimpleName.Equals(RealDWGDLLName))
                {
                    string? path = Environment.GetEnvironmentVariable("Path");
                    Environment.SetEnvironmentVariable("Path", probingFolder + ";" + path);
                }
                return Assembly.LoadFrom(loadPath);
            }
            // Returning null tells the runtime this handler did not resolve the name.
            return null!;
        }
    }
}
