// Stand-in for the CAD host's core application API (Autodesk.AutoCAD.ApplicationServices.Core):
// LISP calls answered by the host's LISP environment (CadHost.Lisp); system variables, the main
// window and alert boxes of the application.
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>Calls a LISP function: the first value names it, the others are its arguments.</summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            return CadHost.Lisp.Invoke(args);
        }

        public static Windows.Window MainWindow => ApplicationServices.Application.MainWindow;

        public static object GetSystemVariable(string name) => ApplicationServices.Application.GetSystemVariable(name);

        public static void SetSystemVariable(string name, object value) => ApplicationServices.Application.SetSystemVariable(name, value);

        /// <summary>The host's alert box, shown on the console.</summary>
        public static void ShowAlertDialog(string message)
        {
            System.Console.WriteLine("[Alert] " + message);
        }
    }
}
