using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Models.DbEntities;

namespace Autodesk.Electrical.Eclass.Importer.Models
{
    /// <summary>
    /// This class encapsulates the headerEntity and footprint path associated with it. Use Footprint path to get footprint data from footprint database.
    /// </summary>
    internal sealed class ImportObject
    {
        private readonly ComponentInfo _componentInfo;
        /// <summary>
        /// Neither argument is checked for null; a null componentInfo surfaces only when a path or
        /// number property is read.
        /// </summary>
        public ImportObject(ACADeCatalogEntity entity, ComponentInfo componentInfo)
        {
            _componentInfo = componentInfo;
            Entity = entity;
        }
        public ACADeCatalogEntity Entity { get; }

        public string FootprintPath => _componentInfo.FootprintPath;
        public string FootprintPath_mm => _componentInfo.FootprintPath_mm;
        public string PartPath => _componentInfo.PartFilePath;
        /// <summary>
        /// DbPIDNumber wins whenever it is non-null, even if empty; only a null database number
        /// falls back to the component's own UniquePIDNumber.
        /// </summary>
        public string UniquePIDNumber => _componentInfo.DbPIDNumber ?? _componentInfo.UniquePIDNumber;

        public string EclassVersion => _componentInfo.EclassVersion;
    }
}
