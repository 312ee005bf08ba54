using System.ComponentModel;

namespace Autodesk.Electrical.Eclass.Common.Enums
{
    /// <summary>
    /// The result of validating a component or one of its files.
    /// </summary>
    public enum ValidationStatus
    {
        /// <summary>Not valid, or not validated: a component is imported only when Correct.</summary>
        [Description("Incorrect")]
        Incorrect = 0,

        [Description("Skipped")]
        Skipped,

        [Description("Correct")]
        Correct,

        /// <summary>The same status as Correct, as the reports count it.</summary>
        Success = Correct
    }

    /// <summary>
    /// The stage of the import an error comes from.
    /// </summary>
    public enum ImportStages
    {
        [Description("Initialization")]
        Initialization,

        [Description("Resource loading")]
        ResourceLoading,

        [Description("Database connection")]
        DBConnection,

        [Description("Value converter")]
        DynamicConverter,

        [Description("Import")]
        UnknownStage
    }

    /// <summary>
    /// What went wrong in an import.
    /// </summary>
    public enum ImportErrorCode
    {
        [Description("The file cannot be opened.")]
        CannotOpenFile,

        [Description("The category configuration is not loaded.")]
        CategoryConfigNotLoaded,

        [Description("The category map is not valid.")]
        CategoryMapInvalid,

        [Description("The category map cannot be written.")]
        CategoryMapNoPermission,

        [Description("A configuration file is missing or corrupted.")]
        ConfigMissingOrCorrupted,

        [Description("A value converter cannot be created.")]
        DynamicConverter,

        [Description("The library folder does not exist.")]
        LibraryDirNotExist,

        [Description("The file cannot be parsed.")]
        ParseFailure,

        [Description("The file to parse is not found.")]
        ParseFileNotFound,

        [Description("The database transaction failed.")]
        TransactionFailed
    }
}
