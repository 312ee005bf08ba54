namespace Autodesk.Electrical.Eclass.Importer.Constants
{
    internal class UnitDictionary
    {
        /// <summary>
        /// Keys are unit IRDIs without their trailing "#version" part, so that any version of a
        /// unit maps to the same symbol.
        /// </summary>
        public static IReadOnlyDictionary<string, string> UnitMappings { get; } = new Dictionary<string, string>
        {
            { "0173-1#05-AAA480", "mm" },   // length mm
            { "0173-1#05-AAA313", "ft" },   // length ft
            { "0173-1#05-AAA153", "V" },    // voltage V
            { "0173-1#05-AAA220", "A" },    // current A
            { "0173-1#05-AAA731", "kg" },   // weight kg
            { "0173-1#05-AAA728", "g" },    // weight g
            { "0173-1#05-AAA295", "mm²" },  // area mm²
            { "0173-1#05-AAA403", "ft²" },  // area ft²
            { "0173-1#05-AAA351", "Hz" },    // frequency Hz
            {"0173-1#05-AAA463", "HP"}, // hp_mek
            {"0173-1#05-AAA880", "HP"}, // hp_elec
            {"0173-1#05-AAA756", "kW"}, // kW
            {"0173-1#05-AAA567", "°C"}, // temperature °C
            {"0173-1#05-AAA739", "°F"} // temperature °F

        };
        /// <summary>
        /// For example, "0173-1#05-AAA480#002" is cut at its last '#' to "0173-1#05-AAA480", which
        /// gives "mm".
        /// </summary>
        public static string? GetValue(string eclassIRDI)
        {
            // With no '#' the index is -1 and Substring throws, so the input must contain at least
            // one '#'.
            var lastIndex = eclassIRDI.LastIndexOf('#');
            var unitIrdi = eclassIRDI.Substring(0, lastIndex);

            // An unknown unit gives null rather than an exception, so callers must handle a
            // missing unit.
            if (!UnitMappings.TryGetValue(unitIrdi, out var unit)) return null;

            return unit;
        }
    }
}
