/*
 * Feature template read from FT_NAME and FT_ID. The empty defaults become null when those children
 * are missing.
 */
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal class BMEcatFeatureTemplate : BMEcatEntityBase
    {
        public BMEcatFeatureTemplate()
        {
            Name = string.Empty;
            IRDI = string.Empty;
        }

        [BMEcatEntity("FT_NAME")]
        public string Name { get; protected set; }

        [BMEcatEntity("FT_ID")]
        public string IRDI { get; protected set; }
    }
}
