/*
 * Loads a BMEcat XML file into BMEcatProduct objects, then applies the converters configured for
 * each product's category. Structure is checked before any product is read: a BMECAT root, a
 * supported version attribute, a HEADER element and a T_NEW_CATALOG holding only PRODUCT children.
 * Any exception inside the main try, including the structure checks' own EclassImportException, is
 * rewrapped as a ParseFailure with the original as inner exception. Converter lookup goes through
 * EclassMappings, so the category lists for the file's eClass version must already be cached.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer.Constants;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing;
using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Creators
{
    internal static class BMEcatParser
    {
        public static IEnumerable<BMEcatProduct> Parse(string path)
        {
            Logger.Info($"Parsing BMEcat file: {path}");
            // Checked before the try block, so this exception reaches the caller without being
            // rewrapped.
            if (!File.Exists(path))
            {
                string msg = string.Format(Resources.VALIDATION_REPORT_PARSE_FILE_NOT_FOUND_FORMAT, path);
                Logger.Error(msg);
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFileNotFound, msg);
            }

            try
            {
                XElement root = XElement.Load(path);

                if (root.Name.LocalName != "BMECAT")
                {
                    throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, Resources.VALIDATION_REPORT_NOT_BMECAT);
                }

                // Elements and attributes are matched by local name only, ignoring any XML
                // namespace.
                XAttribute xAttVersion = root.Attributes().FirstOrDefault(x => string.Equals(x.Name.LocalName, "version"));
                if (xAttVersion?.Value == null || !BMEcatConstants.IsSupportedVersion(xAttVersion.Value))
                {
                    throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, Resources.VALIDATION_REPORT_WRONG_BMECAT_VERSION);
                }

                XElement header = root.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, "HEADER"));
                XElement products = root.Elements().FirstOrDefault(x => string.Equals(x.Name.LocalName, "T_NEW_CATALOG"));

                if (header == null)
                {
                    throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, string.Format(Resources.VALIDATION_REPORT_PARSING_NO_TAG_FORMAT, "HEADER"));
                }

                if (products == null)
                {
                    throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, string.Format(Resources.VALIDATION_REPORT_PARSING_NO_TAG_FORMAT, "T_NEW_CATALOG"));
                }

                // An empty catalog, or even one child other than PRODUCT, rejects the whole file.
                if (!products.Elements().Any() || products.Elements().Any(x => !string.Equals(x.Name.LocalName, "PRODUCT")))
                {
                    throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, string.Format(Resources.VALIDATION_REPORT_PRODUCT_TAG_ISSUE_FORMAT, "PRODUCT"));
                }

                // ToList materializes the products, so ApplyConvertors changes the same objects
                // that are returned.
                var results = products.Elements().Select(x => BMEcatEntityBase.FromXElement<BMEcatProduct>(x)).ToList();

                ApplyConvertors(results);

                return results;
            }
            catch (FormatException ex)
            {
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, null, ex);
            }
            catch (Exception ex)
            { 
                throw new EclassImportException(ImportStages.ResourceLoading, ImportErrorCode.ParseFailure, null, ex);
            }
        }

        #region Private methods

        /// <summary>
        /// Returns the second '#'-separated part minus its first three characters: "P#XX-ABC#Z"
        /// gives "ABC". Null input, input with no '#' or a part shorter than three characters
        /// returns an empty string.
        /// </summary>
        public static string GetItemCode(string irdi)
        {
            try
            {
                return irdi.Split('#')[1].Substring(3);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static void ApplyConvertors(IEnumerable<BMEcatProduct> products)
        {
            foreach (var product in products)
            {
                // Returns null, after logging, when the version is not cached, so such products
                // get no conversion.
                XmlCategory categoryConfig = EclassMappings.GetCategoryFromGroupID(product.FeatureSystem.FeatureGroupID, product.FeatureSystem.FeatureSystemName);
                if (product.FeatureSystem.FeatureGroups != null && categoryConfig != null && categoryConfig.Converters.Any())
                {
                    foreach (EclassFeature feature in product.FeatureSystem.GetAllFeatures())
                    {
                        // Only the first mapping that lists the feature's item code is applied, in
                        // configuration order.
                        var c = categoryConfig.Converters.FirstOrDefault(m => m.ItemCodes.Contains(feature.ItemCode));
                        if (c != null)
                        {
                            feature.ApplyConverter(c.Converter, product);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
