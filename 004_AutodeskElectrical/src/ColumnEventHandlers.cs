/*
 * Declares three delegate types for column rename, removal and copy events; each takes the sender
 * and the matching EventArgs class defined alongside.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

                
namespace Autodesk.Electrical
{
	public delegate void AfterEditColumnNameEventHandler(object sender, ColumnRenameEventArgs e);
    public delegate void UserDeletingColumnEventHandler(object sender, UserRemovingColumnEventArgs e);
    public delegate void UserCopyingColumnEventHandler(object sender, UserCopyingColumnEventArgs e);
}
