/*
 * Shows a localized task dialog chosen by an enum value, owned by a given WPF window or else by
 * the AutoCAD main window. ShowTaskDialog first resolves an owner handle, then maps the
 * TaskDialogType member to a resource key, then loads the dialog from the task dialog source with
 * the optional substitution map and returns the result of Show. The enum and the switch must be
 * edited together, since a member needs its own case to get a key.
 */
using Autodesk.ACE;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// Holds only static members; callers use ShowTaskDialog without creating an instance.
    /// </summary>
    internal class TaskDialogUtils
    {
        /// <summary>
        /// Member names do not always equal the key suffix, so look up the key in the switch rather
        /// than deriving it from the name.
        /// </summary>
        public enum TaskDialogType
        {
            MechatronicsLinkFileNotCreated,
            MechatronicsLinkFileCreateSucceed,
            MechatronicsInvalidLinkFile,
            MechatronicsLinkFailed,
            MechatronicsLinkFailed_FileAlreadyLinked,
            MechatronicsUnlinkFailed,
            MechatronicsUnlinkWarning,
            MechatronicsUnlinkSucceed,
            InvalidFileName,
            InvalidFolderName,
            MechatronicsRelinkFailed,
            MechatronicsComponentAlreadyLinked,
            MechatronicsComponentCategoryMismatch,
            MtSaveBeforeLinkingComp,
            MtCompInvalidToLink,
            MtCompLinkInvalidSelection,
            MechatronicsSyncFailed,
            MechatronicsLocalRefreshFailed,
            MechatronicsFileOpenFailWarning,
            MechatronicsAcceptFailWarning,
            MechatronicsDataUpdateFail,
            MechatronicsDataUpdateFailReadToRuntime,
            MechatronicsDataUpdateFailWriteToFragment,
            MechatronicsSyncInProgress,
            MechatronicsRefreshInProgress,
            MechatronicsAcceptMultiBomWarning,
            MechatronicsVaultSyncBeforeCheckin,
            MechatronicsVaultSyncFailedDueToCheckout,
            MechatronicsVaultSyncErrorUnknown,
            MechatronicsCopyorMoveProjectWarning,
            MechatronicsVaultWdpWriteAccessDenied,
            MechatronicsSynFailedDueToVersionMismatch
        }

        /// <summary>
        /// Show Task Dialog
        /// </summary>
        /// <param name="parentWindow">Parent window</param>
        /// <param name="type">Task dialog type</param>
        /// <param name="varMap">Variable map</param>
        /// <returns>Dialog result</returns>
        public static int ShowTaskDialog(Window parentWindow, TaskDialogType type, Dictionary<string, string> varMap = null)
        {
            // Owner resolution: a null window, or one whose interop handle is still zero, falls
            // back to the AutoCAD main window handle.
            IntPtr hwnd = IntPtr.Zero;
            if (parentWindow != null)
            {
                // WindowInteropHelper.Handle is zero until the WPF window's native window has been
                // created, for example before the window is shown, which is why the zero check
                // below follows.
                hwnd = new WindowInteropHelper(parentWindow).Handle;
            }
            if (IntPtr.Zero == hwnd)
            {
                // Reached both for a null parentWindow and for one not yet shown.
                hwnd = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
            }
            // Keeps this initial value only if type holds a number outside the declared members,
            // because each of the 32 members has a case below.
            string localKey = string.Empty;

            // Case order differs from the enum's declaration order; for example
            // MtSaveBeforeLinkingComp is handled near the end, so search by name when checking
            // coverage.
            switch (type)
            {
                case TaskDialogType.MechatronicsLinkFileNotCreated:
                    localKey = "AceMt.MechatronicsLinkFileNotCreated";
                    break;
                case TaskDialogType.MechatronicsLinkFileCreateSucceed:
                    localKey = "AceMt.MechatronicsLinkFileCreateSucceed";
                    break;
                case TaskDialogType.MechatronicsInvalidLinkFile:
                    // The key omits the Mechatronics prefix that the member name carries.
                    localKey = "AceMt.InvalidLinkFile";
                    break;
                case TaskDialogType.MechatronicsLinkFailed:
                    localKey = "AceMt.MechatronicsLinkFailed";
                    break;
                case TaskDialogType.MechatronicsLinkFailed_FileAlreadyLinked:
                    localKey = "AceMt.MechatronicsLinkFailed_FileAlreadyLinked";
                    break;
                case TaskDialogType.MechatronicsUnlinkFailed:
                    localKey = "AceMt.MechatronicsUnlinkFailed";
                    break;
                case TaskDialogType.MechatronicsUnlinkWarning:
                    localKey = "AceMt.MechatronicsUnlinkWarning";
                    break;
                case TaskDialogType.MechatronicsUnlinkSucceed:
                    localKey = "AceMt.MechatronicsUnlinkSucceed";
                    break;
                case TaskDialogType.InvalidFileName:
                    // InvalidFileName and InvalidFolderName draw from the Standard key group
                    // rather than AceMt.
                    localKey = "Standard.InvalidFileName";
                    break;
                case TaskDialogType.InvalidFolderName:
                    localKey = "Standard.InvalidFolderName";
                    break;
                case TaskDialogType.MechatronicsRelinkFailed:
                    localKey = "AceMt.MechatronicsRelinkFailed";
                    break;
                case TaskDialogType.MechatronicsComponentAlreadyLinked:
                    localKey = "AceMt.MechatronicsComponentAlreadyLinked";
                    break;
                case TaskDialogType.MechatronicsComponentCategoryMismatch:
                    localKey = "AceMt.MechatronicsComponentCategoryMismatch";
                    break;
                case TaskDialogType.MtCompInvalidToLink:
                    // Here and in the next case the short Mt member names map to longer
                    // MechatronicsComponent keys.
                    localKey = "AceMt.MechatronicsComponentInvalidToLink";
                    break;
                case TaskDialogType.MtCompLinkInvalidSelection:
                    localKey = "AceMt.MechatronicsComponentLinkInvalidSelection";
                    break;
                case TaskDialogType.MechatronicsSyncFailed:
                    localKey = "AceMt.MechatronicsSyncFailed";
                    break;
                case TaskDialogType.MechatronicsLocalRefreshFailed:
                    localKey = "AceMt.MechatronicsLocalRefreshFailed";
                    break;
                case TaskDialogType.MechatronicsFileOpenFailWarning:
                    localKey = "AceMt.MechatronicsFileOpenFailWarning";
                    break;
                case TaskDialogType.MechatronicsAcceptFailWarning:
                    // The key drops the Warning suffix of the member name.
                    localKey = "AceMt.MechatronicsAcceptFail";
                    break;
                case TaskDialogType.MechatronicsDataUpdateFail:
                    localKey = "AceMt.MechatronicsDataUpdateFail";
                    break;
                case TaskDialogType.MechatronicsDataUpdateFailReadToRuntime:
                    localKey = "AceMt.MechatronicsDataUpdateFailReadToRuntime";
                    break;
                case TaskDialogType.MechatronicsDataUpdateFailWriteToFragment:
                    localKey = "AceMt.MechatronicsDataUpdateFailWriteToFragment";
                    break;
                case TaskDialogType.MechatronicsAcceptMultiBomWarning:
                    localKey = "AceMt.MechatronicsAcceptMultiBomWarning";
                    break;
                case TaskDialogType.MechatronicsSyncInProgress:
                    localKey = "AceMt.MechatronicsSyncInProgress";
                    break;
                case TaskDialogType.MechatronicsRefreshInProgress:
                    localKey = "AceMt.MechatronicsRefreshInProgress";
                    break;
                case TaskDialogType.MtSaveBeforeLinkingComp:
                    // The key drops the Mt prefix of the member name.
                    localKey = "AceMt.SaveBeforeLinkingComp";
                    break;
                case TaskDialogType.MechatronicsVaultSyncBeforeCheckin:
                    localKey = "AceMt.MechatronicsVaultSyncBeforeCheckin";
                    break;
                case TaskDialogType.MechatronicsVaultSyncFailedDueToCheckout:
                    localKey = "AceMt.MechatronicsVaultSyncFailedDueToCheckout";
                    break;
                case TaskDialogType.MechatronicsVaultSyncErrorUnknown:
                    localKey = "AceMt.MechatronicsVaultSyncErrorUnknown";
                    break;
                case TaskDialogType.MechatronicsCopyorMoveProjectWarning:
                    localKey = "AceMt.MechatronicsCopyorMoveProjectWarning";
                    break;
                case TaskDialogType.MechatronicsVaultWdpWriteAccessDenied:
                    // The key drops Vault from the member name.
                    localKey = "AceMt.MechatronicsWdpWriteAccessDenied";
                    break;
                case TaskDialogType.MechatronicsSynFailedDueToVersionMismatch:
                    localKey = "AceMt.MechatronicsSynFailedDueToVersionMismatch";
                    break;

            }
            // varMap is forwarded unchanged, including null when the caller omits it, together
            // with the resolved key and the source from AceTaskDialogsRef.
            TaskDialog dialog = TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), localKey, varMap);
            // Showing against hwnd ties the dialog to the owner resolved above; the integer result
            // goes back to the caller uninterpreted.
            return dialog.Show(hwnd);
        }
    }
}
