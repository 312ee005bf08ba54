using System;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Shows the catalog pieces' task dialogs through the implementation that the application
    /// registers with SetHost; the dialog is named by its TaskDialogType.
    /// </summary>
    public abstract class TaskDialogHost
    {
        /// <summary>Separates the pieces of a dialog's message (such as its header and its text).</summary>
        public const char DialogMessageSeparator = '|';

        public enum TaskDialogType
        {
            Blank,
            InvalidEntry,
            ErrorInTaskDialog,
            PromptForAssociation,
            ShowSymbolNotInSearchPath,
            ShowCommandStillRunningDialog,
            BlankCloseDialog,
            InvalidAccessDbFile,
            ShowUnableToOpenWeblink,
            ShowGridTextCharLengthError,
            ShowEditDuplicatedCondition,
            ShowGridTextHasInvalidCharError,
            ShowGridPinsInvalidError,
            ShowGridLevelsInvalidError,
            ShowGridTermWpcInvalidError,
            ShowUnsupportedCommand,
            CatalogBrowserCopyCommand,
            CatalogBrowserDbAccessDenied,
            InvalidCatDatabase,
            DatabaseInaccessible,
            ConnectionError,
            SQLPermissionDenied,
            SQLGenericError
        }

        private static TaskDialogHost s_host;

        /// <summary>Registers the implementation that Popup shows its dialogs through.</summary>
        public static void SetHost(TaskDialogHost host)
        {
            s_host = host;
        }

        /// <summary>Shows the dialog and gives back the chosen button; 0 while no implementation is registered.</summary>
        public static int Popup(IntPtr hWndParent, string message, TaskDialogType type)
        {
            return s_host == null ? 0 : s_host.PopupInternal(hWndParent, message, type);
        }

        protected abstract int PopupInternal(IntPtr hWndParent, string message, TaskDialogType type);
    }
}
