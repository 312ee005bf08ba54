/*
 * Immutable outcome of an import: a success flag plus counts of imported components, footprints
 * and parts, each defaulting to zero so a failure can be built from the flag alone.
 */
namespace Autodesk.Electrical.Eclass.Importer
{
    public readonly struct ImportResult
    {
        public ImportResult(bool isSucceed, int componentsCount = 0, int footprintsCount = 0, int partsCount = 0)
        {
            IsSucceed = isSucceed;
            ComponentsCount = componentsCount;
            FootprintsCount = footprintsCount;
            PartsCount = partsCount;
        }

        public bool IsSucceed { get; }
        public int ComponentsCount { get; }
        public int FootprintsCount { get; }
        public int PartsCount { get; }
    }
}
