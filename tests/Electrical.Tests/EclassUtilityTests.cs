using System;
using System.IO;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.Utility;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// 016 as the host loads it: ImporterUtility opens the importer's log at the host's start, and
    /// Terminate closes it; AEECLASSIMPORT opens the WPF importer window, which Mono can't load.
    /// </summary>
    public class EclassUtilityTests
    {
        [Fact]
        public void HostStartOpensTheLogAndTerminateClosesIt()
        {
            HostSession.Run("");
            Assert.Equal(Path.Combine(EclassImporter.TempFolder, "EclassImporter.log"), Logger.LogFile);
            Logger.Info("before the end");
            try
            {
                new ImporterUtility().Terminate();
                Logger.Info("after the end");
            }
            finally
            {
                Logger.InitializeLogger();
            }

            string log = File.ReadAllText(Logger.LogFile);
            Assert.Contains("Application started.", log);
            Assert.Contains("|INFO|before the end|", log);
            Assert.DoesNotContain("after the end", log);
        }

        [Fact]
        public void CommandReachesTheImporterWindow()
        {
            string output = HostSession.Run("AEECLASSIMPORT");

            Assert.DoesNotContain("Unknown command", output);
            Assert.Contains("; error: FileNotFoundException: Could not load file or assembly 'PresentationFramework", output);
        }
    }
}
