/*
 * Exposes fixed identifier strings for the symbol builder tab set, tab and name through read-only
 * properties, so callers share one spelling of each ID.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Interop;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Electrical.Ribbon
{
    public static class SymbolBuilderTabService
    {
        private static readonly string sSymbolBuilderTabSetID = "ID_SymbolBuilderTabSet";
        private static readonly string sSymbolBuilderTabID = "ID_SymbolBuilderTab";
        private static readonly string sSymbolBuilderNameID = "ID_SymbolBuilderName";
        /// <summary>
        /// Each property returns its static readonly field, so the values cannot change after the
        /// type initializes.
        /// </summary>
        public static string SymbolBuilderTabSetID { get { return sSymbolBuilderTabSetID; } }
        public static string SymbolBuilderTabID { get { return sSymbolBuilderTabID; } }
        public static string SymbolBuilderNameID { get { return sSymbolBuilderNameID; } }
    }
}
