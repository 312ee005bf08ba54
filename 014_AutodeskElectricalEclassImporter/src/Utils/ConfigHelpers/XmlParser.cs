/*
 * Reads the category map XML into XmlCategory objects, one per valid Category element found
 * anywhere in the document. Each category is built inside its own try block, so an invalid
 * attribute is recorded as a message and only that category is dropped. The attribute helpers
 * throw EclassImportException with the element's line number, which relies on the document being
 * loaded with line info. A file that cannot be loaded yields a single report entry and an empty
 * category list.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers
{
    internal class XmlParser
    {
        /// <summary>
        /// Used for category identifiers and converter item codes, where comma and pipe are
        /// interchangeable.
        /// </summary>
        private static readonly string[] Separators = new string[] { ",", "|" };

        #region Private methods

        private static string[] GetEclassIdentifiersOrThrow(XElement element, XName attributeName)
        {
            // Upper-cases the value so that later comparisons against an upper-case 'X' wildcard
            // work; a missing attribute gives null, which the whitespace check treats like an
            // empty value.
            string identifiers = element.Attribute(attributeName)?.Value.ToUpper()!;

            if (string.IsNullOrWhiteSpace(identifiers))
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ConfigMissingOrCorrupted, string.Format(Resources.ATTRIBUTE_EMPTY_ERROR_FORMAT, attributeName.LocalName, GetlineNumber(element)));
            }

            // Empty entries are dropped, e.g. "A,,B|C" gives three codes; whitespace around codes
            // is kept.
            return identifiers.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        }

        // used by the Properties to support both xml configurations with a mix of properties with item code priority and without item codes priority (use the first list) without modifying the external configuration files.
        private static (string[] ItemCodes, bool UseFirstMatch) GetEclassIdentifiersWithMode(XElement element, XName attributeName)
        {
            string raw = element.Attribute(attributeName)?.Value.ToUpper()!;

            if (string.IsNullOrWhiteSpace(raw))
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ConfigMissingOrCorrupted,
                    string.Format(Resources.ATTRIBUTE_EMPTY_ERROR_FORMAT, attributeName.LocalName, GetlineNumber(element)));
            }

            // The separator picks the mode: "AAA111|BBB222" gives both codes with UseFirstMatch
            // true, "AAA111,BBB222" gives them with false, and a single code without a separator
            // also gives false.
            bool hasComma = raw.Contains(',');
            bool hasPipe = raw.Contains('|');

            // Mixing both separators would leave the mode undefined, so it throws.
            if (hasComma && hasPipe)
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ConfigMissingOrCorrupted,
                    string.Format(Resources.ITEM_CODES_MIXED_SEPARATORS_ERROR, GetlineNumber(element)));
            }

            string[] itemCodes = raw.Split(hasPipe ? new char[] { '|' } : new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            return (itemCodes, hasPipe); // hasPipe => use first match
        }

        private static string GetNonEmptyAttribute(XElement element, XName attributeName)
        {
            string? attribute = element.Attribute(attributeName)?.Value;
            if (string.IsNullOrWhiteSpace(attribute))
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ConfigMissingOrCorrupted, string.Format(Resources.ATTRIBUTE_EMPTY_ERROR_FORMAT, attributeName.LocalName, GetlineNumber(element)));
            }

            return attribute;
        }

        private static int GetlineNumber(XElement element)
        {
            // -1 is returned when the element carries no line info.
            int lineNumberDefault = -1;
            IXmlLineInfo? xmlInfo = element;
            if (xmlInfo != null && xmlInfo.HasLineInfo())
            {
                lineNumberDefault = xmlInfo.LineNumber;
            }

            return lineNumberDefault;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Validates the CategoryMap.xml file.
        /// </summary>
        /// <param name="xmlFilePath">The file path of the XML file.</param>
        internal static (List<string> errors, List<XmlCategory> categoryMap) ValidateCategoryMapXml(string xmlFilePath)
        {
            // Validation Report in case there are issues with category map (we cannot throw an exception because the import process should be able to continue, e.g. if there is an issue with only one category, the other ones should be imported)
            var validationReport = new List<string>();
            var validCategories = new List<XmlCategory>();

            try
            {
                // SetLineInfo is what lets GetlineNumber report real line numbers in error
                // messages.
                XDocument xmlDoc = XDocument.Load(xmlFilePath, LoadOptions.SetLineInfo);
                foreach (var element in xmlDoc.Descendants("Category"))
                {
                    // Any EclassImportException or FormatException from the helpers below skips
                    // only this category and adds its message to the report.
                    try
                    {
                        var category = new XmlCategory
                        {
                            CategoryName = GetNonEmptyAttribute(element, "CategoryName"),
                            CategoryDescription = GetNonEmptyAttribute(element, "CategoryDescription"),
                            EclassIdentifiers = GetEclassIdentifiersOrThrow(element, "EclassIdentifiers"),
                        
                            Properties = element.Elements("Property")
                            .Select(p => {
                                // Every Property needs ItemCodes and ColumnName; if one lacks
                                // either, the whole category is rejected.
                                var (itemCodes, useFirstMatch) = GetEclassIdentifiersWithMode(p, "ItemCodes");
                                // isTrimmable is passed as false for every property loaded from
                                // the map.
                                return new DbPropertyAttribute(
                                    GetNonEmptyAttribute(p, "ColumnName"),
                                    bool.Parse(p.Attribute("IsMandatory")?.Value ?? "false"),
                                    false,
                                    itemCodes)
                                {
                                    UseFirstMatch = useFirstMatch
                                };
                            })
                            .ToList(),

                            Converters = element.Elements("Property")
                            .Where(p => !string.IsNullOrEmpty(p.Attribute("Converter")?.Value))
                            .Select(m => new ConverterMapping(
                                m.Attribute("Converter")!.Value,
                                GetEclassIdentifiersOrThrow(m, "ItemCodes")))
                            .ToList(),
                        };
                        // Properties and Converters read the same Property elements; only those
                        // with a non-empty Converter attribute also become converter mappings,
                        // with their item codes split on either separator.
                        validCategories.Add(category);
                    }
                    catch (EclassImportException ex)
                    {
                        validationReport.Add(ex.Message!);
                    }
                    catch (FormatException ex)
                    {
                        validationReport.Add(ex.Message);
                    };
                }
            }
            catch (Exception ex)
            {
                // Failures outside the per-category handlers, such as a missing or malformed file,
                // become one report line.
                validationReport.Add(string.Format(Resources.CATEGORYMAP_FILE_LOAD_ERROR_FORMAT, ex.Message));
            }

            return (validationReport, validCategories);
        }

        #endregion
    }
}
