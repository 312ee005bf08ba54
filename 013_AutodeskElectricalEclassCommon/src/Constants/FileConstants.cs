using System.Collections.Generic;

namespace Autodesk.Electrical.Eclass.Common.Constants
{
    /// <summary>
    /// Where the importer finds the product's folders (the registry keys the product writes) and
    /// its own files.
    /// </summary>
    public static class FileConstants
    {
        /// <summary>The product's user key: RoamingUserMyDocsAcadeFolder, the user's documents folder of the product.</summary>
        public const string CatalogsPathKey = @"HKEY_CURRENT_USER\Software\Ace\Eclass";

        /// <summary>The key of LastLaunchedLanguage, the locale the product last ran in.</summary>
        public const string LocaleKey = @"HKEY_CURRENT_USER\Software\Ace\Eclass";

        /// <summary>The key of SharedSymbol, PublicAeFolder and PublicAeLibsFolder, the product's public folders.</summary>
        public const string PanelsPathKey = @"HKEY_CURRENT_USER\Software\Ace\Eclass";

        /// <summary>The product's folder in the user's documents, when the registry names none.</summary>
        public const string AeDocumentsFolderName = "Electrical";

        /// <summary>The product's folder in the public documents, when the registry names none.</summary>
        public const string AePublicFoldersPath = "Electrical";

        /// <summary>The folder, under the imported folder, of the validation reports.</summary>
        public const string PathToValidationReports = "Validation Reports";

        /// <summary>The folder, under the imported folder, of the import reports.</summary>
        public const string PathToImportReports = "Import Reports";

        /// <summary>
        /// The category map of each classification release, by the name that a BMEcat file gives
        /// in REFERENCE_FEATURE_SYSTEM_NAME (upper-cased as the parser reads it).
        /// </summary>
        public static Dictionary<string, string> CategoryMapFileName { get; } = new Dictionary<string, string>
        {
            ["ECLASS-13.0"] = @"Resources\CategoryMap.xml"
        };
    }
}
