/*
 * String constants naming the elements read from the category mapping XML. The class holds only
 * const members, so callers read them by type name, as in MappingXMLConstants.CategoryTag, without
 * creating an instance.
 */
using System;

namespace Autodesk.Electrical.Eclass.Importer.Constants
{
    internal class MappingXMLConstants
    {
        public const string CategoryMapTag = "CategoryMap";
        public const string CategoryTag = "Category";
        public const string CategoryNameTag = "CategoryName";
        public const string CategorydescriptionTag = "CategoryDescription";
        public const string ColumnNameTag = "ColumnName";
        public const string EclassIdentifiersTag = "EclassIdentifiers";
        public const string PropertyTag = "Property";
        public const string IsMandatoryTag = "IsMandatory";
        public const string ItemCodesTag = "ItemCodes";
        public const string Converter = "Converter";
    }
}
