/*
 * Holds fixed lists of attribute tag strings that the DWG validator uses to sort blocks into kinds
 * and check their tags. The lists cover the tag-strip tag, the tags expected on panel terminal
 * blocks, the key tags and expected tag of other panel blocks, wire tags, and a combined list of
 * accepted tags. Each list is built once as a List and exposed through AsReadOnly, so callers can
 * read entries but not add or remove them.
 */
using System.Collections.ObjectModel;

namespace Autodesk.Electrical.Eclass.ValidationRealDWG
{
    internal class AttributeConstants
    {
        public const string TagStrip = "P_TAGSTRIP";
        public static ReadOnlyCollection<string> KnownPanelTermAttTags { get; } = new List<string>
        {
            TagStrip,
            "LOC", "INST", "TERM",
            "WIRENO",
            "MFG", "CAT", "ASSYCODE", "WDBLKNAM", "FP", "FPT", "WIRENOL", "WIRENOR"
        }.AsReadOnly();

        public static ReadOnlyCollection<string> PanelWithAttKeyTags { get; } = new List<string>
        {
            "P_TAG1",
            "TAG1", "TAG2", "TAG1_PART(.*)", "TAG2_PART(.*)"
        }.AsReadOnly();

        public static ReadOnlyCollection<string> KnownPanelAttTags { get; } = new List<string>
        {
            "COLOR"
        }.AsReadOnly();

        /// <summary>
        /// Covers WIRENOL and WIRENOR with their L02 to L06 numbered variants.
        /// </summary>
        public static ReadOnlyCollection<string> WireAttributesToCheck { get; } = new List<string>
        {
            "WIRENOL", "L02WIRENOL", "L03WIRENOL", "L04WIRENOL", "L05WIRENOL", "L06WIRENOL",
            "WIRENOR", "L02WIRENOR", "L03WIRENOR", "L04WIRENOR", "L05WIRENOR", "L06WIRENOR"
        }.AsReadOnly();

        /// <summary>
        /// Extends the terminal tags with L02 to L05 variants of TERM, WIRENO, WIRENOL and WIRENOR,
        /// the L01 to L05 pin tags, and COLOR. The validator passes this list as the accepted-tag
        /// list in both of its block branches.
        /// </summary>
        public static ReadOnlyCollection<string> AttributesToCheck { get; } = new List<string>
        {
            "P_TAGSTRIP",
            "LOC", "INST",
            "TERM", "L02TERM", "L03TERM", "L04TERM", "L05TERM",
            "WIRENO", "L02WIRENO", "L03WIRENO", "L04WIRENO", "L05WIRENO",
            "MFG", "CAT", "ASSYCODE", "WDBLKNAM", "FP", "FPT", "WIRENOL", "L02WIRENOL", "L03WIRENOL", "L04WIRENOL", "L05WIRENOL",
            "WIRENOR", "L02WIRENOR", "L03WIRENOR", "L04WIRENOR", "L05WIRENOR",
            "L01PINL", "L02PINL", "L03PINL", "L04PINL", "L05PINL",
            "L01PINR", "L02PINR", "L03PINR", "L04PINR", "L05PINR",
            "COLOR"
        }.AsReadOnly();
    }
}
