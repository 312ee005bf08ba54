/*
 * Builds one relative help Uri from a shared file name when the type initializes, and returns that
 * same instance on every read.
 */
using System;
namespace Autodesk.Electrical.Ribbon
{
    public class UIUtils
    {
        private static Uri mHelpSource = new Uri(AceCommonWrapper.Common.ACE_HELPFILENAME, System.UriKind.Relative);

        public static Uri AceHelpSource
        {
            get { return mHelpSource; }
        }
    }
}
