using System;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// The calls into the product's native module: table styles of drawings and the controller
/// category defaults.
/// </summary>
internal static class NativeMethods
{
    internal static string GetPlcDefaultSettingString(PlcSettingStrType type)
    {
        return AceMigrationNative.NativeModule.GetPlcDefaultSettingString((int)type);
    }

    internal static void DbxGetTStyle(IntPtr sourceFile, IntPtr styleNames)
    {
        AceMigrationNative.NativeModule.DbxGetTStyle(sourceFile, styleNames);
    }

    internal static void DbxOverwriteTStyle(IntPtr copyArgs)
    {
        AceMigrationNative.NativeModule.DbxOverwriteTStyle(copyArgs);
    }

    internal static void DbxCopyTStyle(IntPtr copyArgs)
    {
        AceMigrationNative.NativeModule.DbxCopyTStyle(copyArgs);
    }
}
