using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Electrical.Tests
{
    /// <summary>
    /// Starts the host stand-in once with the parts beside the tests, and runs lines at its
    /// prompt, giving back what it printed.
    /// </summary>
    public static class HostSession
    {
        private static readonly object _started = Start();

        private static object Start()
        {
            CadHost.Host.Start(AppDomain.CurrentDomain.BaseDirectory);
            return new object();
        }

        public static string Run(string line, StringWriter output = null)
        {
            _ = _started;
            TextWriter console = Console.Out;
            output = output ?? new StringWriter();
            Console.SetOut(output);
            try
            {
                CadHost.Host.Execute(line);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().TrimEnd();
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "electrical-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
