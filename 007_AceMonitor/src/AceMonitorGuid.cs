/*
 * Holds the monitor assembly's version string as a compile-time constant.
 */
namespace AceMonitor
{
    static class AceMonitorGuid
    {
        public const string VER_MonitorAssembly = "24.0.1.1";
    }
}
