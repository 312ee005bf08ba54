using System;
using System.Drawing;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;

namespace AceMgdUtils
{
    public static class General
    {
        /// <summary>
        /// The text of one of the product's LISP globals (GBL_wd_usr, WD_ACADPATHFIRST, ...) in the
        /// active drawing; empty when it is unset.
        /// </summary>
        public static string GetCachedGblValue(string name)
        {
            object value = Application.DocumentManager.MdiActiveDocument.GetLispSymbol(name);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The language folder name of the running product, such as en-US.</summary>
        public static string GetCurrentLanguage()
        {
            string name = CultureInfo.CurrentUICulture.Name;
            return name.Length > 0 ? name : "en-US";
        }

        /// <summary>The product's icon at the given size: a blank placeholder.</summary>
        public static Icon GetProductIcon(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
                return Icon.FromHandle(bitmap.GetHicon());
        }
    }
}
