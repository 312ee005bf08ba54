/*
 * Feature group entity. The base fills GroupIRDI from REFERENCE_FEATURE_GROUP_ID, and the override
 * builds an EclassFeature from each FEATURE child.
 */
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class EclassFeatureGroup : BMEcatEntityBase
    {
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine($"Feature Group: {GroupIRDI}");

            if (Features != null)
            {
                foreach (var feature in Features)
                {
                    builder.AppendLine($"{feature}");
                    builder.AppendLine();
                }
            }

            return builder.ToString();
        }

        protected override void Initialize(XElement element)
        {
            base.Initialize(element);

            // Features is a list, so the reflection pass skips it and it is filled only here. When
            // no children are found it is an empty list.
            var childs = element.GetAllChildrenByName("FEATURE")?.Select(x => FromXElement<EclassFeature>(x))?.ToList();

            Features = childs ?? new List<EclassFeature>();
        }

        /// <summary>
        /// The '-1' default remains only for groups created with new and never initialized, such as
        /// ProductFeatureSystem's first group. Initialize sets null when the child is absent.
        /// </summary>
        [BMEcatEntity("REFERENCE_FEATURE_GROUP_ID")]
        public string GroupIRDI { get; protected set; } = "-1";

        public List<EclassFeature> Features { get; protected set; } = new();
    }
}
