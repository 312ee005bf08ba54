/*
 * Holds a product's feature system: its system name, group ID, and features arranged in groups.
 * Initialize puts FEATURE elements found directly under the element into a first, unnamed group
 * and turns each FEATURE_GROUP into its own group. GetAllFeatures flattens the groups in that
 * order. ResolveFeatureWithHierarchy picks one feature by item code from the flattened list.
 */
using System.Collections.Generic;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class ProductFeatureSystem : BMEcatEntityBase
    {
        [BMEcatEntity("REFERENCE_FEATURE_SYSTEM_NAME")]
        public string FeatureSystemName { get; protected set; } = string.Empty;

        [BMEcatEntity("REFERENCE_FEATURE_GROUP_ID")]
        public string FeatureGroupID { get; protected set; } = string.Empty;

        /// <summary>
        /// Null until Initialize runs, so every reader falls back to an empty sequence.
        /// </summary>
        public List<EclassFeatureGroup> FeatureGroups { get; protected set; }

        /// <summary>
        /// Enumerates all features from all groups
        /// </summary>
        /// <returns>Enumerator of EclassFeature</returns>
        public IEnumerable<EclassFeature> GetAllFeatures()
        {
            // Yields the first group's loose features first, then each FEATURE_GROUP's features in
            // document order.
            foreach (var group in FeatureGroups ?? Enumerable.Empty<EclassFeatureGroup>())
            {
                foreach (var feature in group.Features)
                {
                    yield return feature;
                }
            }
        }

        /// <summary>
        /// Resolves feature by item code with proper hierarchy traversal
        /// </summary>
        /// <param name="itemCode">Item code to search for</param>
        /// <returns>Resolved EclassFeature or null if not found</returns>
        public EclassFeature ResolveFeatureWithHierarchy(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return null;

            // Get all features that match the item code
            var allFeatures = GetAllFeatures().ToList();
            // Matching ignores case. Features without an IRDI have an empty ItemCode and never
            // match a non-empty code.
            var matchingFeatures = allFeatures.Where(f =>
                string.Equals(itemCode, f.ItemCode, System.StringComparison.OrdinalIgnoreCase)).ToList();

            if (!matchingFeatures.Any())
                return null;

            // Special handling for AAO676 (Manufacturer property)
            if (string.Equals(itemCode, "AAO676", System.StringComparison.OrdinalIgnoreCase))
            {
                // Find root level manufacturer
                var rootLevelManufacturer = allFeatures.FirstOrDefault(f =>
                    string.Equals(f.ItemCode, "AAQ373", System.StringComparison.OrdinalIgnoreCase) &&
                    f.FeatureParentID == "-1");
                
                // A root AAQ373 with an empty FeatureID is ignored. For example, A (AAQ373, FID
                // '7', parent '-1'), B (AAO676, parent '3') and C (AAO676, parent '7') resolve to
                // C although B comes first. Without A, a match whose parent is '-1' is preferred,
                // otherwise the first match.
                if (rootLevelManufacturer != null && !string.IsNullOrEmpty(rootLevelManufacturer.FeatureID))
                {
                    // Check if any manufacturer item has the root level manufacturer as parent
                    var hierarchicalFeature = matchingFeatures.FirstOrDefault(f => 
                        f.FeatureParentID == rootLevelManufacturer.FeatureID);
                    
                    if (hierarchicalFeature != null)
                        return hierarchicalFeature;
                }
                
                // If no hierarchical match found, prefer root level manufacturer (parent ID = -1)
                var rootLevelFeature = matchingFeatures.FirstOrDefault(f => f.FeatureParentID == "-1");
                if (rootLevelFeature != null)
                    return rootLevelFeature;
            }

            // Default behavior: return the first match
            return matchingFeatures.First();
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"Eclass version: {FeatureSystemName}");
            builder.AppendLine($"Eclass subgroup: {FeatureGroupID}");
            builder.AppendLine();
            builder.AppendLine("Features:");
            builder.AppendLine();

            foreach (var group in FeatureGroups ?? Enumerable.Empty<EclassFeatureGroup>())
            {
                builder.AppendLine(group.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Only direct children are scanned, compared by local name, and other elements are
        /// ignored. The first group is created with new, so its GroupIRDI stays '-1' and it exists
        /// even when empty.
        /// </summary>
        protected override void Initialize(XElement element)
        {
            base.Initialize(element);
            FeatureGroups = new List<EclassFeatureGroup>();
            var group = new EclassFeatureGroup();
            FeatureGroups.Add(group);
            foreach (var childElement in element.Elements())
            {
                if (string.Equals(childElement.Name.LocalName, "FEATURE"))
                {
                    group.Features.Add(FromXElement<EclassFeature>(childElement));
                }
                else if (string.Equals(childElement.Name.LocalName, "FEATURE_GROUP"))
                {
                    FeatureGroups.Add(FromXElement<EclassFeatureGroup>(childElement));
                }
            }
        }
    }
}
