/*
 * Holds one Category entry from the category map: its name, description, the eClass identifiers it
 * applies to, the per-column property rules and the converter mappings keyed by item codes.
 */
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System;
using System.Collections.Generic;

namespace Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers
{
    internal class XmlCategory
    {
        /// <summary>
        /// Has no initializer, so it stays null unless set; ACADeEntityCreator checks for null
        /// before use.
        /// </summary>
        public List<DbPropertyAttribute> Properties{ get; set; }
        public string CategoryName { get; set; } = string.Empty;
        public string CategoryDescription { get; set; } = string.Empty;
        public string[] EclassIdentifiers { get; set; } = Array.Empty<string>();
        public List<ConverterMapping> Converters { get; set; } = new List<ConverterMapping>();
    }
}
