/*
 * Marks a property with the BMEcat XML local name it maps to and an optional converter type, both
 * set only through the constructor.
 */
using System;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class BMEcatEntityAttribute : Attribute
    {
        public string LocalName { get; }
        public Type? Converter { get; }

        public BMEcatEntityAttribute(string localName, Type? converter = null)
        {
            LocalName = localName;
            Converter = converter;
        }
    }
}
