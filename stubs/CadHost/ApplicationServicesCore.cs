// Stand-in for the CAD host's core application API (Autodesk.AutoCAD.ApplicationServices.Core):
// the same application as ApplicationServices.Application: its documents, main window, system
// variables, LISP calls answered by the host's LISP environment (CadHost.Lisp), WPF windows
// shown modally, and alert boxes.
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

        public static object GetSystemVariable(string name)
        {
            return ApplicationServices.Application.GetSystemVariable(name);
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

        public static void SetSystemVariable(string name, object value)
        {
            ApplicationServices.Application.SetSystemVariable(name, value);
        }

        /// <summary>The host's alert box, shown on the console.</summary>
        public static void ShowAlertDialog(string message)
        {
            System.Console.WriteLine("[Alert] " + message);
        }
    }
}
