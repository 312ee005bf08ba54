// Stand-in for the native page-manager module (AcePageMan.arx): the entry points that its managed
// half (009) calls. The module is loaded and unloaded through the host's DynamicLinker; its
// project manager, link-data filer, client queue and location palette live in unmanaged memory
// as the native module's would. The document and quiescent states are read from the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.AutoCAD.Runtime;

public static unsafe class Module1
{
    public const string ModuleName = "AcePageMan.arx";

    private static AcePrmProjectManager* _projectManager;
    private static int _emxCompUpdateRegistrations;

    /// <summary>True while the host has the module loaded.</summary>
    private static bool IsLoaded
    {
        get { return SystemObjects.DynamicLinker.IsModuleLoaded(ModuleName); }
    }

    #region Project manager

    /// <summary>The module's project manager; null before it is made, or while the module is not loaded.</summary>
    public static AcePrmProjectManager* GetProjectManager()
    {
        if (!IsLoaded)
            DeleteProjectManager();
        return _projectManager;
    }

    /// <summary>Sets the module's project manager, making a new one when none is given.</summary>
    public static void SetProjectManager(AcePrmProjectManager* projectManager)
    {
        if (projectManager == null)
            projectManager = (AcePrmProjectManager*)Allocate(sizeof(AcePrmProjectManager));
        if (_projectManager != null && _projectManager != projectManager)
            DeleteProjectManager();
        _projectManager = projectManager;
    }

    /// <summary>Deletes the module's project manager.</summary>
    public static void DeleteProjectManager()
    {
        if (_projectManager != null)
            Marshal.FreeHGlobal((IntPtr)_projectManager);
        _projectManager = null;
    }

    /// <summary>Tells the project manager that an add-in synchronization has ended, and how.</summary>
    public static void NotifyAddinPostSync(AcePrmProjectManager* projectManager, bool syncSucceeded)
    {
        if (projectManager->AddinHooked == 0)
            return;
        projectManager->PostSyncCount++;
        projectManager->LastSyncSucceeded = syncSucceeded ? 1 : 0;
    }

    /// <summary>Hooks (or unhooks) the add-in's handler into the project manager.</summary>
    public static void hookEMXAddinHandler(AcePrmProjectManager* projectManager, bool hook)
    {
        projectManager->AddinHooked = hook ? 1 : 0;
    }

    #endregion

    #region Project link data

    /// <summary>A filer of the link data file at the path.</summary>
    public static AcePmUtilsAepxFiler* createAepxFiler(string fileName)
    {
        var filer = (AcePmUtilsAepxFiler*)Allocate(sizeof(AcePmUtilsAepxFiler));
        filer->FileName = Marshal.StringToHGlobalUni(fileName);
        return filer;
    }

    public static void deleteAepxFiler(AcePmUtilsAepxFiler* filer)
    {
        if (filer == null)
            return;
        Marshal.FreeHGlobal(filer->FileName);
        Marshal.FreeHGlobal((IntPtr)filer);
    }

    /// <summary>New link data, all four strings empty.</summary>
    public static AceProjectData* createProjectData()
    {
        return (AceProjectData*)Allocate(sizeof(AceProjectData));
    }

    /// <summary>One of the four strings of the link data, by its index (AceProjData.ProjDataType).</summary>
    public static string getProjectData(AceProjectData* data, int type)
    {
        IntPtr text = ((IntPtr*)data)[type];
        return text == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(text);
    }

    public static void setProjectData(AceProjectData* data, int type, string value)
    {
        IntPtr* field = (IntPtr*)data + type;
        if (*field != IntPtr.Zero)
            Marshal.FreeHGlobal(*field);
        *field = string.IsNullOrEmpty(value) ? IntPtr.Zero : Marshal.StringToHGlobalUni(value);
    }

    /// <summary>Destroys the link data's strings (the memory itself is freed by delete).</summary>
    public static void ClearProjectData(AceProjectData* data)
    {
        for (int type = 0; type < 4; ++type)
            setProjectData(data, type, null);
    }

    /// <summary>Writes the link data to the filer's file, one NAME=value line a string.</summary>
    public static void WriteProjectData(AcePmUtilsAepxFiler* filer, AceProjectData* data)
    {
        var lines = new List<string>();
        for (int type = 0; type < 4; ++type)
            lines.Add(DataNames[type] + "=" + getProjectData(data, type));
        File.WriteAllLines(Marshal.PtrToStringUni(filer->FileName), lines, Encoding.UTF8);
    }

    /// <summary>Reads the link data from the filer's file; a missing file or line leaves its string empty.</summary>
    public static void ReadProjectData(AcePmUtilsAepxFiler* filer, AceProjectData* data)
    {
        string fileName = Marshal.PtrToStringUni(filer->FileName);
        string[] lines = File.Exists(fileName) ? File.ReadAllLines(fileName, Encoding.UTF8) : new string[0];
        for (int type = 0; type < 4; ++type)
        {
            string prefix = DataNames[type] + "=";
            string line = lines.FirstOrDefault(l => l.StartsWith(prefix, StringComparison.Ordinal));
            setProjectData(data, type, line == null ? null : line.Substring(prefix.Length));
        }
    }

    private static readonly string[] DataNames = { "LocalProjPath", "LocalProjGUID", "EmxFilePath", "EmxGUID" };

    #endregion

    #region EMX component update client and documents

    /// <summary>Queues the electromechanical component-update client.</summary>
    public static void registerEMXCompUpdate()
    {
        _emxCompUpdateRegistrations++;
    }

    public static void unregisterEMXCompUpdate()
    {
        if (_emxCompUpdateRegistrations > 0)
            _emxCompUpdateRegistrations--;
    }

    /// <summary>True while the component-update client is queued.</summary>
    public static bool checkClientQueueStatus()
    {
        return _emxCompUpdateRegistrations > 0;
    }

    /// <summary>True when the host has no drawing open.</summary>
    public static bool checkZeroDocState()
    {
        return !Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Cast<object>().Any();
    }

    /// <summary>True when the host is quiescent: no command is running.</summary>
    public static bool checkQuiescentState()
    {
        return !CadHost.Host.IsCommandActive;
    }

    #endregion

    #region Location palette

    /// <summary>A palette of the host that hosts the control, hidden until shown.</summary>
    public static AcMgWinformPalette* createWinformPalette(object control)
    {
        var palette = (AcMgWinformPalette*)Allocate(sizeof(AcMgWinformPalette));
        palette->Control = GCHandle.ToIntPtr(GCHandle.Alloc(control));
        return palette;
    }

    public static void showWinformPalette(AcMgWinformPalette* palette, bool show)
    {
        palette->Visible = show ? 1 : 0;
    }

    /// <summary>The control that the palette hosts; null when there is no palette.</summary>
    public static object GetPaletteControl(AcMgWinformPalette* palette)
    {
        if (palette == null || palette->Control == IntPtr.Zero)
            return null;
        return GCHandle.FromIntPtr(palette->Control).Target;
    }

    /// <summary>Destroys the palette; its control is disposed.</summary>
    public static void destroyWinformPalette(AcMgWinformPalette* palette)
    {
        if (palette == null)
            return;
        GCHandle handle = GCHandle.FromIntPtr(palette->Control);
        (handle.Target as IDisposable)?.Dispose();
        handle.Free();
        Marshal.FreeHGlobal((IntPtr)palette);
    }

    #endregion

    #region Runtime support

    /// <summary>Frees an object of the given size that the module allocated.</summary>
    public static void delete(void* pointer, UIntPtr size)
    {
        Marshal.FreeHGlobal((IntPtr)pointer);
    }

    /// <summary>Frees a string that the module allocated.</summary>
    public static void FreeString(void* text)
    {
        Marshal.FreeHGlobal((IntPtr)text);
    }

    /// <summary>Releases a sized handle: a GCHandle held by native code, then zero.</summary>
    public static void ReleaseSizedHandle(void* handle)
    {
        long* value = (long*)handle;
        if (*value != 0)
            GCHandle.FromIntPtr((IntPtr)(*value)).Free();
        *value = 0;
    }

    /// <summary>Destroys an exception pointer: it no longer refers to an exception.</summary>
    public static void __ExceptionPtrDestroy(void* exceptionPtr)
    {
        ((long*)exceptionPtr)[0] = 0;
        ((long*)exceptionPtr)[1] = 0;
    }

    private static void* Allocate(int size)
    {
        IntPtr memory = Marshal.AllocHGlobal(size);
        byte* bytes = (byte*)memory;
        for (int i = 0; i < size; ++i)
            bytes[i] = 0;
        return (void*)memory;
    }

    #endregion
}
