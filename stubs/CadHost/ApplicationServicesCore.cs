// Stand-in for the CAD host's core application API (Autodesk.AutoCAD.ApplicationServices.Core):
// LISP calls answered by the host's LISP environment (CadHost.Lisp); the documents, main window
// and system variables are those of Autodesk.AutoCAD.ApplicationServices.Application; WPF
// windows shown modally.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager
        {
            get { return ApplicationServices.Application.DocumentManager; }
        }

        public static Windows.Window MainWindow
        {
            get { return ApplicationServices.Application.MainWindow; }
        }

        /// <summary>Shows a WPF window modally (WPF can't run under Mono).</summary>
        public static bool? ShowModalWindow(System.Windows.Window window)
        {
            return window.ShowDialog();
        }

        /// <summary>Calls a LISP function: the first value names it, the others are its arguments.</summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            return CadHost.Lisp.Invoke(args);
        }

        /// <summary>The value of a system variable; null when there is none of that name.</summary>
        public static object TryGetSystemVariable(string name)
        {
            return ApplicationServices.Application.TryGetSystemVariable(name);
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { ApplicationServices.Application.SystemVariableChanged += value; }
            remove { ApplicationServices.Application.SystemVariableChanged -= value; }
        }
    }
}
