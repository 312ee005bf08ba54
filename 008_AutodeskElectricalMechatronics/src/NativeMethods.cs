/*
 * Declares P/Invoke entry points into native host modules and user32.dll; as with any DllImport, a
 * missing module or export is reported only when that method is first called.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Electrical.Mechatronics
{
    internal static class NativeMethods
    {
        /// <summary>
        /// A C# bool parameter marshals by default as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("AcePmClientApp.arx")]
        public static extern void PmFlushActive(bool bForceFlush = false);

        [DllImport("AcePmClientApp.arx", CharSet = CharSet.Unicode)]
        public static extern void PmFreshenProjectDb(string project, bool bHideUI = false);

        [DllImport("AcePmClientApp.arx", CharSet = CharSet.Unicode)]
        public static extern int PmGetFromToReqCount(string project);

        /// <summary>
        /// Uses Cdecl, unlike the other imports, which take the platform default.
        /// </summary>
        [DllImport("AceExperience.crx", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void sendAceDAPDataWithoutAttribute(string args);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);
    }
}
