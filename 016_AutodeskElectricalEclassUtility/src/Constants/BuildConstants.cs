namespace Autodesk.Electrical.Eclass.Utility.Constants
{
    /// <summary>
    /// Build-time constants used by the Importer project.
    /// </summary>
    internal static class BuildConstants
    {
        /// <summary>
        /// AutoCAD version identifier (e.g., "R26.0").
        /// </summary>
        public const string AcadVersion = "R26.0";
        
        /// <summary>
        /// Product release name (e.g., "2027").
        /// </summary>
        public const string ReleaseName = "2027";
        
        /// <summary>
        /// Release year for the product (e.g., "2027").
        /// </summary>
        public const string ReleaseYear = "2027";
    }
}
