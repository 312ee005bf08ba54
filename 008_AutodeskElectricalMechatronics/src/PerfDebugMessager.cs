using System.Diagnostics;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Times a stage of a data update from its creation to its disposal, and writes the time to
    /// the command line when performance logging is on (QAFLAGS, see
    /// EMXDataCmdManager.IsPerfLogOutput).
    /// </summary>
    internal sealed class PerfDebugMessager : System.IDisposable
    {
        private readonly PerfMessageType _type;
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        public PerfDebugMessager(PerfMessageType type)
        {
            _type = type;
        }

        public void Dispose()
        {
            _watch.Stop();
            if (_type == PerfMessageType.None || !EMXDataCmdManager.IsPerfLogOutput())
                return;
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (document != null && document.Editor != null)
                document.Editor.WriteMessage(_type + ": " + _watch.ElapsedMilliseconds + " ms\n");
        }
    }
}
