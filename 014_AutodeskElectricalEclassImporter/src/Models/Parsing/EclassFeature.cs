/*
 * Feature entity read from FID, FPARENT_ID, FVALUE, FVALUE_DETAILS and FUNIT, plus a nested
 * FTEMPLATE whose name and IRDI it exposes. The string defaults become null when a child element
 * is missing.
 */
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.Creators;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class EclassFeature : BMEcatEntityBase
    {
        [BMEcatEntity("FID")]
        public string FeatureID { get; protected set; } = string.Empty;

        [BMEcatEntity("FPARENT_ID")]
        public string FeatureParentID { get; protected set; } = string.Empty;

        [BMEcatEntity("FVALUE")]
        public string Value { get; protected set; } = string.Empty;

        [BMEcatEntity("FVALUE_DETAILS")]
        public string Details { get; protected set; } = string.Empty;

        [BMEcatEntity("FTEMPLATE")]
        public BMEcatFeatureTemplate FeatureTemplate { get; protected set; }

        [BMEcatEntity("FUNIT")]
        public string Unit { get; protected set; }

        public string Name => FeatureTemplate?.Name;

        public string IRDI => FeatureTemplate?.IRDI;

        /// <summary>
        /// Returns class and PropertyID in Item code format
        /// </summary>
        public string ItemCode
        {
            // Empty when there is no IRDI, and otherwise derived by BMEcatParser.GetItemCode. This
            // is the key that ResolveFeatureWithHierarchy matches on.
            get => string.IsNullOrWhiteSpace(IRDI) ? string.Empty : BMEcatParser.GetItemCode(IRDI);
        }

        public override string ToString()
        {
            return $"\tName: {Name}\n" +
                   $"\tIRDI: {IRDI}\n" +
                   $"\tValue: {Value}\n" +
                   $"\tDetails: {Details}";
        }

        /// <summary>
        /// Overwrites Value in place, so calling this twice converts already converted text.
        /// </summary>
        public void ApplyConverter(IParsingStringConverter converter, BMEcatProduct product)
        {
            Value = converter.Convert(Value, product);
        }
    }
}
