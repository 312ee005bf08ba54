/*
 * Runs the AceDriverTest.exe program under mono as a child process, with its temporary folder
 * pointed at a fresh folder, and passes when the program leaves dummydb.mdb there.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Electrical.Tests
{
    public class AceDriverTests
    {
        [Fact]
        public void TheProgramWritesItsDatabaseToTheTemporaryFolder()
        {
            string folder = HostSession.NewFolder();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AceDriverTest.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // On Unix, mono takes the temporary folder from TMPDIR, so anything the program writes
            // to its temporary folder lands in this test's own folder.
            start.EnvironmentVariables["TMPDIR"] = folder;
            using (Process program = Process.Start(start))
            {
                // Both redirected streams are read to their end before waiting, so the child can
                // run to completion without blocking on a full output pipe.
                program.StandardOutput.ReadToEnd();
                program.StandardError.ReadToEnd();
                program.WaitForExit();
            }

            Assert.True(File.Exists(Path.Combine(folder, "dummydb.mdb")));
        }
    }
}
