using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.ACE;
using Autodesk.Windows;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// The utility's task dialogs, defined by name in the product's task dialog definitions.
/// </summary>
public static class TaskDlg
{
    /// <summary>Shows a named dialog, whose text may name the parameters as %name%, and gives back
    /// the DialogResult of the chosen button.</summary>
    public static int Show(IWin32Window owner, string name, Dictionary<string, string> parameters = null)
    {
        return TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), name, parameters).Show(owner);
    }

    /// <summary>Shows a plain message, such as an error's.</summary>
    public static void ShowDialog(IWin32Window owner, string message)
    {
        TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceMigrationUtil.Message",
            new Dictionary<string, string> { { "message", message } }).Show(owner);
    }
}
