/*
 * Turns a dialog type and a raw message string into a task dialog for the catalog browser and
 * shows it. PopupInternal overrides the shared host's popup hook. It picks a dialog definition
 * name and fills a dictionary of title, header and content text, taken from shared string
 * resources or from pieces of the message split on TaskDialogHost.DialogMessageSeparator. It then
 * creates the dialog from that definition source and shows it over the given window, or over the
 * AutoCAD main window when none is given. Only the corrupted-database case adds a callback, which
 * opens hyperlinks clicked in the dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Catalog-browser version of the shared task dialog host; the choice of dialog and its text
    /// live in PopupInternal.
    /// </summary>
    class TaskDialogAceHost : Autodesk.Electrical.SharedControl.TaskDialogHost
    {
        #region Constants

        /// <summary>
        /// Parameter names used as dictionary keys; each is paired with the text for that part of
        /// the dialog in the map passed to TaskDialog.CreateFromFile.
        /// </summary>
        private const string TaskDialogTitle = "window_title";
        private const string TaskDialogHeader = "main_instruction";
        private const string TaskDialogMessage = "content_text";

        private const string TaskDialogAccept = "accept_option";
        private const string TaskDialogReject = "reject_option";

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Returns the int result of TaskDialog.Show, so the caller gets whatever that call
        /// reports. Callers that pack several values into message must join them with
        /// DialogMessageSeparator in the order each case reads them.
        /// </summary>
        protected override int PopupInternal(IntPtr hWndParent, string message, TaskDialogType type)
        {
            // Filled by the switch below. Each key is added at most once per case, so
            // Dictionary.Add does not throw here.
            Dictionary<string, string> paramToString = new Dictionary<string, string>();
            string fileName = string.Empty;

            switch (type)
            {
                // For this type the message must hold at least two separated parts. A third part
                // is optional.
                case TaskDialogType.Blank:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgDuplicatedEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgDuplicatedEntryHeader);

                    // Example: "A<sep>B<sep>C" gives three parts. A and B fill message 1, C fills
                    // message 2, and message 3 is always appended.
                    string[] split = message.Split(TaskDialogHost.DialogMessageSeparator);
                    string strContent = String.Format(SharedStringResource.taskDlgDuplicatedEntryMessage1, split[0], split[1]);
                    // With only two parts the middle sentence is left out, and the text goes
                    // straight from message 1 to message 3.
                    if (split.Length > 2)
                    {
                        strContent += String.Format(SharedStringResource.taskDlgDuplicatedEntryMessage2, split[2]);
                    }
                    strContent += SharedStringResource.taskDlgDuplicatedEntryMessage3;

                    paramToString.Add(TaskDialogMessage, strContent);
                    break;

                // The message is shown as-is as the content text, under fixed missing-fields title
                // and header resources.
                case TaskDialogType.InvalidEntry:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgMissingFieldsTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgMissingFieldsHeader);
                    paramToString.Add(TaskDialogMessage, message);
                    break;

                // Title and header both come from the caller here, not from resources. At least
                // two parts are required.
                case TaskDialogType.ErrorInTaskDialog:
                    string[] messageList = message.Split(TaskDialogHost.DialogMessageSeparator);

                    fileName = "CatalogBrowser.BlankOkDialog";
                    paramToString.Add(TaskDialogTitle, messageList[0]);
                    paramToString.Add(TaskDialogHeader, messageList[1]);

                    // A missing third part still adds an empty content entry, so all three keys
                    // are always present for this dialog.
                    if (messageList.Length > 2)
                    {
                        paramToString.Add(TaskDialogMessage, messageList[2]);
                    }
                    else
                    {
                        paramToString.Add(TaskDialogMessage, "");
                    }

                    break;

                // This case and the other cases that only set fileName add no text parameters.
                // Only the definition name differs.
                case TaskDialogType.PromptForAssociation:
                    fileName = "CatalogBrowser.ConfirmAssociate";
                    break;

                case TaskDialogType.ShowSymbolNotInSearchPath:
                    fileName = "CatalogBrowser.SymbolNotInSearchPath";
                    break;

                // The header is set to an empty string, so only the title and content text carry
                // resource text.
                case TaskDialogType.ShowCommandStillRunningDialog:
                    fileName = "CatalogBrowser.CommandStillRunning";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgCommandStillRunningTitle);
                    paramToString.Add(TaskDialogHeader, string.Empty);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgCommandStillRunning);
                    break;

                // Expects "header<sep>content". The title is fixed to the catalog-database
                // access-error resource.
                case TaskDialogType.BlankCloseDialog:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] messageDbErr = message.Split(TaskDialogHost.DialogMessageSeparator);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgDBAccessErrCatDbTitle);
                    paramToString.Add(TaskDialogHeader, messageDbErr[0]);
                    paramToString.Add(TaskDialogMessage, messageDbErr[1]);
                    break;

                // Same layout as the access-error case. Only the title resource differs, and a
                // callback is attached after creation.
                case TaskDialogType.InvalidAccessDbFile:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] messageDbCorrupt = message.Split(TaskDialogHost.DialogMessageSeparator);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgAccessDbCorruptedTitle);
                    paramToString.Add(TaskDialogHeader, messageDbCorrupt[0]);
                    paramToString.Add(TaskDialogMessage, messageDbCorrupt[1]);
                    break;

                // Fixed resource text only; the message argument is ignored.
                case TaskDialogType.ShowUnableToOpenWeblink:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgUnableToOpenWeblinkTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgUnableToOpenWeblinkHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgUnableToOpenWeblinkMessage);
                    break;

                // The first part is itself a format string and the second is its argument. For
                // example, "Max {0} chars<sep>32" gives "Max 32 chars".
                case TaskDialogType.ShowGridTextCharLengthError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] maxLength = message.Split(TaskDialogHost.DialogMessageSeparator);
                    string charLengthMeg = String.Format(maxLength[0], maxLength[1]);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgExceedCharLengthHeader);
                    paramToString.Add(TaskDialogMessage, charLengthMeg);
                    break;

                case TaskDialogType.ShowEditDuplicatedCondition:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string colName = string.Empty;
                    // Maps a known column name, matched case-insensitively in the current culture,
                    // to its localized label. Any other message leaves colName empty, and it is
                    // formatted into the text as an empty string.
                    if (message.Equals("2D Blocks", StringComparison.CurrentCultureIgnoreCase))
                    {
                        colName = SharedStringResource.editCol2DBlock;
                    }
                    else if (message.Equals("3D Part", StringComparison.CurrentCultureIgnoreCase))
                    {
                        colName = SharedStringResource.editCol3DPart;
                    }
                    else if (message.Equals("Pins", StringComparison.CurrentCultureIgnoreCase))
                    {
                        colName = SharedStringResource.editColPins;
                    }
                    else if (message.Equals("CDR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        colName = SharedStringResource.editCDRList;
                    }
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgEditDuplicateEntryHeader);
                    paramToString.Add(TaskDialogMessage, String.Format(SharedStringResource.taskDlgEditDuplicateEntryMessage, colName));
                    break;

                // Built like the length error, but the formatted text becomes the header and the
                // content is a fixed resource.
                case TaskDialogType.ShowGridTextHasInvalidCharError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] invalidChars = message.Split(TaskDialogHost.DialogMessageSeparator);
                    string invalidCharMsg = String.Format(invalidChars[0], invalidChars[1]);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, invalidCharMsg);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidCharMessage);
                    break;

                // This and the next several cases use only fixed resources for all three parts and
                // ignore the message.
                case TaskDialogType.ShowGridPinsInvalidError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgInvalidPinlistHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidPinlistMessage);
                    break;

                case TaskDialogType.ShowGridLevelsInvalidError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgInvalidLevelHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidLevelMessage);
                    break;

                case TaskDialogType.ShowGridTermWpcInvalidError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidEntryTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgInvalidTermWPCHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidTermWPCMessage);
                    break;

                case TaskDialogType.ShowUnsupportedCommand:
                    fileName = "CatalogBrowser.UnsupportedCommand";
                    break;

                case TaskDialogType.CatalogBrowserCopyCommand:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidCopyCmdTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgInvalidCopyCmdHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidCopyCmdMessage);
                    break;

                case TaskDialogType.CatalogBrowserDbAccessDenied:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidDbAuthenticationTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgInvalidDbAuthenticationHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgInvalidDbAuthenticationMessage);
                    break;

                // Expects "header<sep>content" under the invalid-database title.
                case TaskDialogType.InvalidCatDatabase:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] messageInvalidDB = message.Split(TaskDialogHost.DialogMessageSeparator);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgInvalidDbTitle);
                    paramToString.Add(TaskDialogHeader, messageInvalidDB[0]);
                    paramToString.Add(TaskDialogMessage, messageInvalidDB[1]);
                    break;

                case TaskDialogType.DatabaseInaccessible:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // The caller's text comes first, then a blank line, then the fixed
                    // explanation. For example, "X" becomes "X\n\n" plus the resource.
                    string dbInaccessibleMessage = message + "\n\n" + SharedStringResource.taskDlgDbInaccessibleErrorMessage;
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgDbInaccessibleErrorTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgDbInaccessibleErrorHeader);
                    paramToString.Add(TaskDialogMessage, dbInaccessibleMessage);
                    break;

                case TaskDialogType.ConnectionError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgConnectionErrorTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgConnectionErrorHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgConnectionErrorMessage);
                    break;

                case TaskDialogType.SQLPermissionDenied:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgSqlPermissionDeniedTitle);
                    paramToString.Add(TaskDialogHeader, SharedStringResource.taskDlgSqlPermissionDeniedHeader);
                    paramToString.Add(TaskDialogMessage, SharedStringResource.taskDlgSqlPermissionDeniedMessage);
                    break;

                // Expects "header<sep>content". The first part becomes the header under the
                // generic SQL error title.
                case TaskDialogType.SQLGenericError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    string[] messageSqlError = message.Split(TaskDialogHost.DialogMessageSeparator);
                    paramToString.Add(TaskDialogTitle, SharedStringResource.taskDlgSqlGenericErrorTitle);
                    paramToString.Add(TaskDialogHeader, messageSqlError[0]);
                    paramToString.Add(TaskDialogMessage, messageSqlError[1]);
                    break;
            }


            var hWnd = hWndParent;
            // A zero handle means the caller gave no owner, so the dialog is parented to the
            // AutoCAD main window instead.
            if (hWnd == IntPtr.Zero)
            {
                hWnd = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;
            }

            // The definition named in fileName is loaded from the shared task-dialog source, and
            // the dictionary fills its named text slots.
            var td = Autodesk.Windows.TaskDialog.CreateFromFile(Autodesk.ACE.AceTaskDialogsRef.Source(), fileName, paramToString);


            // Only the corrupted-database dialog gets the hyperlink callback, and it must be set
            // before Show, which runs the dialog.
            if (type == TaskDialogType.InvalidAccessDbFile)
            {
                CorrupDetailsDialogMakeup(td);
            }
            return td.Show(hWnd);
        }

        /// <summary>
        /// A null dialog is left untouched. Otherwise its callback is replaced with the hyperlink
        /// handler.
        /// </summary>
        private void CorrupDetailsDialogMakeup(Autodesk.Windows.TaskDialog td)
        {
            if (td == null)
            {
                return;
            }
            td.Callback = CorruptDetailsCallBack;
        }

        /// <summary>
        /// Runs for dialog notifications. It returns true only after handling a hyperlink click and
        /// false for every other notification or for null args.
        /// </summary>
        private bool CorruptDetailsCallBack(Autodesk.Windows.ActiveTaskDialog taskDialog, Autodesk.Windows.TaskDialogCallbackArgs args, object mpCallbackData)
        {
            if (args == null)
            {
                return false;
            }

            if (args.Notification == Autodesk.Windows.TaskDialogNotification.HyperlinkClicked)
            {
                // With no active document, the editor is null, and the null-conditional calls
                // below then skip the echo lines.
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;

                // Echoes the clicked link text to the command line before trying to open it.
                ed?.WriteMessage(args.Hyperlink);

                // The link is handed to the shell, so its registered handler opens it. A launch
                // failure is caught and its message written to the editor instead of escaping the
                // dialog callback.
                try
                {
                    Process.Start(new ProcessStartInfo(args.Hyperlink)
                    { UseShellExecute = true });
                }
                catch (Exception exc)
                {
                    ed?.WriteMessage(exc.Message);
                }

                // Returned even when the launch failed, since the click itself was handled.
                return true;
            }

            return false;
        }

        #endregion
    }
}
