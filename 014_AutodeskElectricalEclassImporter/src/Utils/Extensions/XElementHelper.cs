/*
 * Extension methods that find the direct child elements of an XML element by local name, ignoring
 * any namespace. A null parent returns null rather than throwing.
 */
namespace Autodesk.Electrical.Eclass.Importer.Utils.Extensions
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;

    public static class XElementHelper
    {
        public static XElement GetChildByName(this XElement parent, string name)
        {
            if (parent == null)
            {
                return null;
            }

            // check the direct children
            return parent.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, name));
        }

        public static IEnumerable<XElement> GetAllChildrenByName(this XElement parent, string name)
        {
            if (parent == null)
            {
                return null;
            }

            // The sequence is lazy, and matching is ordinal and case-sensitive, so names must
            // match exactly.
            return parent.Elements().Where(x => string.Equals(x.Name.LocalName, name));
        }
    }
}
