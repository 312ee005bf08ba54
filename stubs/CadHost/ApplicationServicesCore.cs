// Stand-in for the CAD host's core application API (Autodesk.AutoCAD.ApplicationServices.Core):
// LISP calls answered by the host's LISP environment (CadHost.Lisp).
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
    }
}
