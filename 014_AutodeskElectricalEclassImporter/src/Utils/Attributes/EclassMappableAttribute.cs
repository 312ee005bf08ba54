/*
 * Tags an entity class with a category name and the eClass identifiers it may be mapped from;
 * ACADeEntityCreator collects these when its type initializes.
 */
using System;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class EclassMappableAttribute : Attribute
    {
        public string CategoryName { get; }
        public string[] MappableEclasses { get; }

        public EclassMappableAttribute(string categoryName, params string[] mappableEclasses)
        {
            CategoryName = categoryName;
            MappableEclasses = mappableEclasses;
        }
    }
}
