/*
 * Declares user32 window-style constants and imports, so a caller can read a window's style bits
 * with GetWindowLong, change them, and write them back with SetWindowLong.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Electrical.XamlDialogs
{
    internal static class Win32Interop
    {
        /// <summary>
        /// Index that selects the window's style value in both calls.
        /// </summary>
        public const Int32 GWL_STYLE = -16;
        public const Int32 WS_MAXIMIZEBOX = 0x00010000;
        public const Int32 WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, Int32 value);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);
    }
}
