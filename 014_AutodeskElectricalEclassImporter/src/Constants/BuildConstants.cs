/*
 * Release naming constants for the build; ReleaseName and ReleaseYear hold the same value.
 */
namespace Autodesk.Electrical.Eclass.Importer.Constants
{
    internal static class BuildConstants
    {
        public const string ReleaseName = "2027";
        public const string ReleaseYear = "2027";
        public const string AcadVersion = "R26.0";
    }
}
