// Stand-in for the native page-manager module (AcePageMan.arx): its native objects, laid out as
// plain structs in unmanaged memory. Text is kept as pointers to unmanaged UTF-16 strings, and
// managed objects held by native code as GCHandles.
using System;
using System.Runtime.InteropServices;

/// <summary>The module's project manager.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct AcePrmProjectManager
{
    /// <summary>1 while the add-in (the electromechanical link) has hooked its handler.</summary>
    public int AddinHooked;
    /// <summary>How many add-in synchronizations have ended, and whether the last one succeeded.</summary>
    public int PostSyncCount;
    public int LastSyncSucceeded;
}

/// <summary>A project of the page manager: its project file.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct AcePrmProject
{
    public IntPtr ProjectFile;
}

/// <summary>The link data of a project, four strings in the order of AceProjData.ProjDataType.</summary>
[StructLayout(LayoutKind.Sequential, Size = 128)]
public struct AceProjectData
{
    public IntPtr LocalProjPath;
    public IntPtr LocalProjGUID;
    public IntPtr EmxFilePath;
    public IntPtr EmxGUID;
}

/// <summary>The filer of a project's link data file.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct AcePmUtilsAepxFiler
{
    public IntPtr FileName;
}

/// <summary>A palette of the CAD host that hosts a WinForms control.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct AcMgWinformPalette
{
    public IntPtr Control;
    public int Visible;
}
