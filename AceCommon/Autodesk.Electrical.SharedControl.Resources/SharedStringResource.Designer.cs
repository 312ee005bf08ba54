namespace Autodesk.Electrical.SharedControl.Resources
{
    /// <summary>The shared catalog pieces' strings (SharedStringResource.resx).</summary>
    public class SharedStringResource
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SharedStringResource()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Autodesk.Electrical.SharedControl.Resources.SharedStringResource", typeof(SharedStringResource).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string catalogBrowserTitle
        {
            get { return ResourceManager.GetString("catalogBrowserTitle", resourceCulture); }
        }

        public static string catalogBrowserTitleEditFmt
        {
            get { return ResourceManager.GetString("catalogBrowserTitleEditFmt", resourceCulture); }
        }

        public static string catalogBrowserTitleEditModeSuffix
        {
            get { return ResourceManager.GetString("catalogBrowserTitleEditModeSuffix", resourceCulture); }
        }

        public static string editCDRList
        {
            get { return ResourceManager.GetString("editCDRList", resourceCulture); }
        }

        public static string editCol2DBlock
        {
            get { return ResourceManager.GetString("editCol2DBlock", resourceCulture); }
        }

        public static string editCol3DPart
        {
            get { return ResourceManager.GetString("editCol3DPart", resourceCulture); }
        }

        public static string editColPins
        {
            get { return ResourceManager.GetString("editColPins", resourceCulture); }
        }

        public static string taskDlgACEHelpMessage
        {
            get { return ResourceManager.GetString("taskDlgACEHelpMessage", resourceCulture); }
        }

        public static string taskDlgAccessDbCorruptedTitle
        {
            get { return ResourceManager.GetString("taskDlgAccessDbCorruptedTitle", resourceCulture); }
        }

        public static string taskDlgCommandStillRunning
        {
            get { return ResourceManager.GetString("taskDlgCommandStillRunning", resourceCulture); }
        }

        public static string taskDlgCommandStillRunningTitle
        {
            get { return ResourceManager.GetString("taskDlgCommandStillRunningTitle", resourceCulture); }
        }

        public static string taskDlgConnectionErrorHeader
        {
            get { return ResourceManager.GetString("taskDlgConnectionErrorHeader", resourceCulture); }
        }

        public static string taskDlgConnectionErrorMessage
        {
            get { return ResourceManager.GetString("taskDlgConnectionErrorMessage", resourceCulture); }
        }

        public static string taskDlgConnectionErrorTitle
        {
            get { return ResourceManager.GetString("taskDlgConnectionErrorTitle", resourceCulture); }
        }

        public static string taskDlgDBAccessErrCatDbTitle
        {
            get { return ResourceManager.GetString("taskDlgDBAccessErrCatDbTitle", resourceCulture); }
        }

        public static string taskDlgDbInaccessibleErrorHeader
        {
            get { return ResourceManager.GetString("taskDlgDbInaccessibleErrorHeader", resourceCulture); }
        }

        public static string taskDlgDbInaccessibleErrorMessage
        {
            get { return ResourceManager.GetString("taskDlgDbInaccessibleErrorMessage", resourceCulture); }
        }

        public static string taskDlgDbInaccessibleErrorTitle
        {
            get { return ResourceManager.GetString("taskDlgDbInaccessibleErrorTitle", resourceCulture); }
        }

        public static string taskDlgDuplicatedEntryHeader
        {
            get { return ResourceManager.GetString("taskDlgDuplicatedEntryHeader", resourceCulture); }
        }

        public static string taskDlgDuplicatedEntryMessage1
        {
            get { return ResourceManager.GetString("taskDlgDuplicatedEntryMessage1", resourceCulture); }
        }

        public static string taskDlgDuplicatedEntryMessage2
        {
            get { return ResourceManager.GetString("taskDlgDuplicatedEntryMessage2", resourceCulture); }
        }

        public static string taskDlgDuplicatedEntryMessage3
        {
            get { return ResourceManager.GetString("taskDlgDuplicatedEntryMessage3", resourceCulture); }
        }

        public static string taskDlgDuplicatedEntryTitle
        {
            get { return ResourceManager.GetString("taskDlgDuplicatedEntryTitle", resourceCulture); }
        }

        public static string taskDlgEditDuplicateEntryHeader
        {
            get { return ResourceManager.GetString("taskDlgEditDuplicateEntryHeader", resourceCulture); }
        }

        public static string taskDlgEditDuplicateEntryMessage
        {
            get { return ResourceManager.GetString("taskDlgEditDuplicateEntryMessage", resourceCulture); }
        }

        public static string taskDlgExceedCharLengthHeader
        {
            get { return ResourceManager.GetString("taskDlgExceedCharLengthHeader", resourceCulture); }
        }

        public static string taskDlgInvalidCatDbHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidCatDbHeader", resourceCulture); }
        }

        public static string taskDlgInvalidCatDbMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidCatDbMessage", resourceCulture); }
        }

        public static string taskDlgInvalidCharMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidCharMessage", resourceCulture); }
        }

        public static string taskDlgInvalidCopyCmdHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidCopyCmdHeader", resourceCulture); }
        }

        public static string taskDlgInvalidCopyCmdMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidCopyCmdMessage", resourceCulture); }
        }

        public static string taskDlgInvalidCopyCmdTitle
        {
            get { return ResourceManager.GetString("taskDlgInvalidCopyCmdTitle", resourceCulture); }
        }

        public static string taskDlgInvalidDbAuthenticationHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidDbAuthenticationHeader", resourceCulture); }
        }

        public static string taskDlgInvalidDbAuthenticationMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidDbAuthenticationMessage", resourceCulture); }
        }

        public static string taskDlgInvalidDbAuthenticationTitle
        {
            get { return ResourceManager.GetString("taskDlgInvalidDbAuthenticationTitle", resourceCulture); }
        }

        public static string taskDlgInvalidDbTitle
        {
            get { return ResourceManager.GetString("taskDlgInvalidDbTitle", resourceCulture); }
        }

        public static string taskDlgInvalidEntryTitle
        {
            get { return ResourceManager.GetString("taskDlgInvalidEntryTitle", resourceCulture); }
        }

        public static string taskDlgInvalidLevelHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidLevelHeader", resourceCulture); }
        }

        public static string taskDlgInvalidLevelMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidLevelMessage", resourceCulture); }
        }

        public static string taskDlgInvalidPinlistHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidPinlistHeader", resourceCulture); }
        }

        public static string taskDlgInvalidPinlistMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidPinlistMessage", resourceCulture); }
        }

        public static string taskDlgInvalidTermWPCHeader
        {
            get { return ResourceManager.GetString("taskDlgInvalidTermWPCHeader", resourceCulture); }
        }

        public static string taskDlgInvalidTermWPCMessage
        {
            get { return ResourceManager.GetString("taskDlgInvalidTermWPCMessage", resourceCulture); }
        }

        public static string taskDlgMissingDBCatDbHeader
        {
            get { return ResourceManager.GetString("taskDlgMissingDBCatDbHeader", resourceCulture); }
        }

        public static string taskDlgMissingDBCatDbMessage
        {
            get { return ResourceManager.GetString("taskDlgMissingDBCatDbMessage", resourceCulture); }
        }

        public static string taskDlgMissingFieldsHeader
        {
            get { return ResourceManager.GetString("taskDlgMissingFieldsHeader", resourceCulture); }
        }

        public static string taskDlgMissingFieldsTitle
        {
            get { return ResourceManager.GetString("taskDlgMissingFieldsTitle", resourceCulture); }
        }

        public static string taskDlgSqlGenericErrorTitle
        {
            get { return ResourceManager.GetString("taskDlgSqlGenericErrorTitle", resourceCulture); }
        }

        public static string taskDlgSqlPermissionDeniedHeader
        {
            get { return ResourceManager.GetString("taskDlgSqlPermissionDeniedHeader", resourceCulture); }
        }

        public static string taskDlgSqlPermissionDeniedMessage
        {
            get { return ResourceManager.GetString("taskDlgSqlPermissionDeniedMessage", resourceCulture); }
        }

        public static string taskDlgSqlPermissionDeniedTitle
        {
            get { return ResourceManager.GetString("taskDlgSqlPermissionDeniedTitle", resourceCulture); }
        }

        public static string taskDlgUnableToOpenWeblinkHeader
        {
            get { return ResourceManager.GetString("taskDlgUnableToOpenWeblinkHeader", resourceCulture); }
        }

        public static string taskDlgUnableToOpenWeblinkMessage
        {
            get { return ResourceManager.GetString("taskDlgUnableToOpenWeblinkMessage", resourceCulture); }
        }

        public static string taskDlgUnableToOpenWeblinkTitle
        {
            get { return ResourceManager.GetString("taskDlgUnableToOpenWeblinkTitle", resourceCulture); }
        }
    }
}
