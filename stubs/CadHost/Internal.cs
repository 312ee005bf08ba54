// Stand-in for the CAD host's internal API (Autodesk.AutoCAD.Internal): the usage-reporting
// service, which is not running here, so nothing is ever sent.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Internal
{
    public sealed class CipUtils
    {
        private static readonly CipUtils _instance = new CipUtils();

        public static CipUtils Instance() { return _instance; }

        /// <summary>False: the user has not joined usage reporting in the stand-in.</summary>
        public bool IsOperational() { return false; }

        public void WaypointReachedWithAttributes(string waypoint, string description, Dictionary<string, string> attributes) { }
    }
}
