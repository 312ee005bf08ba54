using System;
using System.IO;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer;
using Xunit;

namespace Electrical.Tests
{
    /// <summary>
    /// 016 as the host loads it: ImporterUtility opens the importer's log at the start and closes
    /// it at the end; AEECLASSIMPORT opens the WPF importer window, which Mono can't load.
    /// </summary>
    public class EclassUtilityTests
    {
        [Fact]
        public void HostStartOpensTheLogAndItsEndClosesIt()
        {
            HostSession.Run("");
            Assert.Equal(Path.Combine(EclassImporter.TempFolder, "EclassImporter.log"), Logger.LogFile);
            Logger.Info("before the end");
            try
            {
                CadHost.Host.Stop();
                Logger.Info("after the end");
            }
            finally
            {
                CadHost.Host.Start(AppDomain.CurrentDomain.BaseDirectory);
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
