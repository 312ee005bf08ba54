/*
 * A footprint database row whose four string properties map to columns through DbProperty
 * attributes; TryGetDefiningProperties identifies the row by its CATALOG value alone.
 */
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;

namespace Autodesk.Electrical.Eclass.Importer.Models.DbEntities;

/// <summary>
/// Footprint entry of the Autodesk Electrical database.
/// </summary>
internal class FootprintDBEntity : AceDbEntityBase
{
    [DbProperty("CATALOG", false, false, new string[] { })]
    public string Catalog { get; set; }

    [DbProperty("ASSEMBLYCODE", false, true, new string[] { })]
    public string AssemblyCode { get; set; }

    [DbProperty("BLKNAM", false, true, new string[] { })]
    public string BlockName { get; set; }

    [DbProperty("DESCRIPTION", false, true, new string[] { })]
    public string Description { get; set; }

    /// <inheritdoc/>
    public override bool TryGetDefiningProperties(out Dictionary<string, string> properties)
    {
        // Set first because an out parameter must be assigned on every path, including the false
        // return.
        properties = new Dictionary<string, string>();

        // TryGetRowValue fails when Catalog is null, so a footprint without a catalog has no
        // defining properties and the caller gets false with an empty dictionary.
        if (TryGetRowValue(nameof(Catalog), out KeyValuePair<string, string> catalog))
        {
            properties = new Dictionary<string, string>() { [catalog.Key] = catalog.Value };
            return true;
        }

        return false;
    }
}
