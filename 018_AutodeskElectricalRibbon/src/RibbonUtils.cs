/*
 * Reports whether the AutoCAD ribbon palette set exists and is visible, and holds a static symbol
 * builder flag that one method sets and another reads back.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Electrical.Ribbon
{
    public class RibbonUtils
    {
        private static bool m_IsSymbolBuilderActivated = false;
        public static bool IsRibbonVisible
        {
            get
            {
                // The null check runs first, so a missing palette set yields false instead of
                // throwing.
                return (RibbonServices.RibbonPaletteSet != null && RibbonServices.RibbonPaletteSet.Visible);
            }
        }

        public static bool IsSymBuilderActivated()
        {
            return m_IsSymbolBuilderActivated;
        }

        public static void ShowSymbolBuilderRibbonTab(bool bIsShow)
        {
            m_IsSymbolBuilderActivated = bIsShow;
        }
    }
}
