/*
 * Declares the user32 calls that the importer's Closed handler uses to bring AutoCAD's main window
 * to the foreground and make it active.
 */
using System;
using System.Runtime.InteropServices;

namespace Autodesk.Electrical.Eclass.Utility
{
    /// <summary>
    /// Win32 API declarations for window focus management
    /// </summary>
    internal static class Win32FocusAPIs
    {
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
        
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr SetActiveWindow(IntPtr hWnd);
    }
}
