using System;
using System.Diagnostics;
using System.IO;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Runs the external database merge utility.
/// </summary>
public class DBWrapperProcess
{
    /// <summary>
    /// Executes the db merge.
    /// </summary>
    /// <param name="cmdLine">The command line.</param>
    /// <returns>
    /// True or false.
    /// </returns>
    public static bool ExecDBMerge(string cmdLine)
    {
        try
        {
            // The current language is passed first with -L, ahead of the caller's arguments.
            cmdLine = "-L " + AceMgdUtils.General.GetCurrentLanguage() + " " + cmdLine;

            System.Diagnostics.Process process = new();
            ProcessStartInfo processStartInfo = new(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Acade\\aceDbMergeUtil.exe"))
            {
                UseShellExecute = false,
                // The folders end in '\'; where that is no separator the argument parser drops it.
                Arguments = cmdLine.Replace('\\', Path.DirectorySeparatorChar),
                RedirectStandardOutput = true
            };
            process.StartInfo = processStartInfo;

            process.Start();

            // Reads all output until the tool closes it, so this blocks until the tool ends. Only
            // output that is exactly "1", with no trailing newline, counts as success.
            string output = process.StandardOutput.ReadToEnd();

            if (output.Equals("1"))
            {
                return true;
            }

            return false;
        }
        catch
        {
            return false;
        }
    }
}
