using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using Autodesk.Electrical.Database;

using Autodesk.Electrical.Eclass.Importer.Models.Parsing;
using Autodesk.Electrical.Eclass.Importer.Constants;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.Helpers;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;

using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using System.Text;
using System.Text.RegularExpressions;

namespace Autodesk.Electrical.Eclass.Importer.Models.DbEntities
{
    /// <summary>
    /// Represents an entity in the ACADe catalog database with comprehensive product information.
    /// This class provides the mapping between ECLASS BMEcat product data and ACADE electrical
    /// catalog database schema, handling feature extraction, validation, and catalog operations.
    /// 
    /// Key Features:
    /// - Maps database properties to ECLASS features using DbProperty attributes
    /// - Supports multi-feature concatenation for properties mapped to several features
    /// - Implements catalog validation including length limits, mandatory fields, and duplicate detection
    /// - Handles special cases like amperage extraction and rating fallbacks
    /// - Provides description fallback logic for products missing primary descriptions
    /// 
    /// Database Schema Mapping:
    /// - Catalog/Manufacturer: Product identification
    /// - Symbol2D/Symbol3D/AssemblyCode: Product characteristics
    /// - Description: Product description with fallback logic
    /// - Type/Style/Rating: Electrical specifications
    /// - Coil/Voltage: Coil-related properties (Coil gets a VDC/VAC suffix when using the first match)
    /// - Contacts/Pins: Contact configuration properties
    /// - Additional specification properties for comprehensive product data
    /// 
    /// Validation Features:
    /// - Mandatory property mapping validation (CATALOG, MANUFACTURER, DESCRIPTION)
    /// - Database column existence checking
    /// - Property value length validation
    /// - Invalid character validation in catalog numbers
    /// - Duplicate catalog entry detection
    /// 
    /// Special Case Handling:
    /// - Amperage extraction for CB/DS/FU categories from rating values
    /// - Rating fallback logic when primary rating is unavailable
    /// - Multi-value property concatenation using '`~' delimiter
    /// - Default value setting for non-mandatory properties
    /// </summary>
    internal class ACADeCatalogEntity : AceDbEntityBase 
    {
        /// <summary>
        /// Special case mapping for product categories that require amperage extraction and rating fallback.
        /// Maps product category codes to lists of ECLASS features that contain amperage information.
        /// 
        /// Special Case Categories:
        /// - CB (Circuit Breakers): AAW338
        /// - DS (Disconnect Switches): AAW338, AAU734
        /// - FU (Fuses): AAC824, AAW338
        /// 
        /// The mapped features are checked when the primary Rating property is empty, allowing
        /// the system to extract amperage values and populate both Rating property (as "XA" format)
        /// and TEXTVALUE property (as "RATING1=XA" format) for these specific electrical device categories.
        /// 
        /// Example: A Circuit Breaker with empty Rating but AAW338 = "20 A" → Rating = "20A", TEXTVALUE = "RATING1=20A"
        /// </summary>
        private static readonly Dictionary<string, string[]> _specialCaseMapping = new Dictionary<string, string[]>
        {
            { "CB", new string[] { "AAW338" } },                      // Circuit Breaker
            { "DS", new string[] { "AAW338", "AAU734" } },            // Disconnect Switch
            { "FU", new string[] { "AAC824", "AAW338" } }             // Fuse
        };
        
        /// <summary>
        /// List of mandatory database properties whose mapping must be present in the category configuration.
        /// These properties are validated during import to ensure data integrity and prevent
        /// incomplete entries in the final ACADe catalog database.
        /// 
        /// Mandatory Properties:
        /// - CATALOG: Primary identifier for the electrical component (catalog number)
        /// - MANUFACTURER: Company or brand identifier for product sourcing
        /// - DESCRIPTION: Human-readable product description with fallback chain
        /// </summary>
        private static readonly List<string> _mandatoryProperties = new List<string>
        {
            "CATALOG",                  // Primary catalog number/identifier
            "MANUFACTURER",             // Manufacturer/brand name
            "DESCRIPTION"               // Product description (with fallback logic)
        };
        /// <summary>
        /// Used only to join missing column names in the validation message.
        /// </summary>
        private static readonly string _separator = ", ";// Separator for joining missing column names
        public ACADeCatalogEntity() : base()
        {
            // Non-null start values; TableName is later set from the category during mapping.
            TableName = string.Empty;
            Catalog = string.Empty;
            Manufacturer = string.Empty;            
        }
        
        public string TableName { get; set; }
        
        [DbProperty("CATALOG")]
        public string Catalog { get; set; }
        
        [DbProperty("MANUFACTURER")]
        public string Manufacturer { get; set; }
        
        [DbProperty("SYMBOL3D", false, true)]
        public string Symbol3D { get; set; }
        
        [DbProperty("SYMBOL2D", false, true)]
        public string Symbol2D { get; set; }
        
        [DbProperty("ASSEMBLYCODE", false, true)]
        public string AssemblyCode { get; set; }
        
        [DbProperty("DESCRIPTION", false, true)]
        public string Description { get; private set; }
        
        [DbProperty("TYPE", false, true)]
        public string Type { get; private set; }
        
        [DbProperty("STYLE", false, true)]
        public string Style { get; private set; }
        
        [DbProperty("RATING", false, true)]
        public string Rating { get; private set; }
        
        [DbProperty("PINS", false, true)]
        public string Pins { get; private set; }
        
        [DbProperty("PINLIST", false, true)]
        public string Pinlist { get; private set; }
        
        [DbProperty("COIL", false, true)]
        public string Coil { get; private set; }
        
        [DbProperty("VOLTAGE", false, true)]
        public string Voltage { get; private set; }
        
        [DbProperty("HP", false, true)]
        public string HP { get; private set; }
        
        [DbProperty("COLORAND_", false, true)]
        public string Colorand { get; private set; }
        
        [DbProperty("SERIES", false, true)]
        public string Series { get; private set; }
        
        [DbProperty("GUAGE", false, true)]
        public string Guage { get; private set; }
        
        [DbProperty("MISC1", false, true)]
        public string Misc1 { get; private set; }
        
        [DbProperty("MISC2", false, true)]
        public string Misc2 { get; private set; }
        
        [DbProperty("MISCELLANEOUS1", false, true)]
        public string Miscellaneous1 { get; private set; }
        
        [DbProperty("MISCELLANEOUS2", false, true)]
        public string Miscellaneous2 { get; private set; }

        [DbProperty("COILPINS", false, true)]
        public string CoilPins { get; private set; }

        [DbProperty("PEER_COILPINS", false, true)]
        public string PeerCoilPins { get; private set; }

        [DbProperty("PEER_PINLIST", false, true)]
        public string PEER_PINLIST { get; private set; }

        [DbProperty("CONTACTS", false, true)]
        public string Constacts { get; private set; }

        [DbProperty("WEBLINK", false, true)]
        public string WebLink { get; private set; }

        [DbProperty("TEXTVALUE", false, true)]
        public string TEXTVALUE { get; private set; }

        [DbProperty("ASSEMBLYLIST", false, true)]
        public string AssemblyList { get; private set; }

        [DbProperty("ASSEMBLYQUANTITY", false, true)]
        public string AssemblyQuantity { get; private set; }

        [DbProperty("QUERY2", false, true)]
        public string Query2 { get; private set; }

        [DbProperty("QUERY3", false, true)]
        public string Query3 { get; private set; }

        [DbProperty("USER1", false, true)]
        public string User1 { get; private set; }

        [DbProperty("USER2", false, true)]
        public string User2 { get; private set; }

        [DbProperty("USER3", false, true)]
        public string User3 { get; private set; }
        public virtual void Initialize(BMEcatProduct product, XmlCategory category)
        {            
            var properties = InitializeProperties(category);
            SetFeatures(product, properties);
            ApplyDescriptionFallback(product, properties);
            // Order matters: the rating fallback must run before PopulateTextValue, which reads
            // Rating, and before defaults are applied, which would fill Rating with the
            // empty-database value and block the fallback.
            PopulateRatingFallback(product, category);            
            PopulateTextValue(category, properties);
            // Defaults come after all fallbacks so that a fallback value is never hidden by a
            // placeholder; cleanup runs last so it also covers the default values.
            SetDefaultValueForNotMandatoryFeatures(properties);
            CleanUpPropertyValues(properties);
        }
        public virtual bool ValidateProperties(BMEcatProduct product, XmlCategory category, out StringBuilder error, out StringBuilder warnings)
        {
            try
            {
                error = new StringBuilder();
                warnings = new StringBuilder();
                bool isValid = true;
                bool isCatalogValueValid = true;
                if (category != null)
                {
                    // Check if all mandatory properties are present in the XML category configuration
                    if (category.Properties != null)
                    {
                        var mappedColumnNames = category.Properties.Select(p => p.ColumnName).ToList();
                        var missingFromXml = _mandatoryProperties.Where(mandatory => !mappedColumnNames.Contains(mandatory)).ToList();
                        foreach (var mandatory in missingFromXml)
                        {
                            error.AppendLine(string.Format(Resources.VALIDATION_REPORT_NOPROP_MAPPING_IN_XML, mandatory, product.SupplierPID));
                            Logger.Error($"The mandatory property {mandatory} mapping is missing in CategoryMAP.xml for {product.SupplierPID}");
                            isValid = false;
                        }
                    }

                    if (category.Properties != null)
                    {
                        // Check if all mandatory properties columns are present in the database table
                        if (!DatabaseHelper.CheckforCatalogDbTableColumns(category.CategoryName, category.Properties.Where(p => p.IsMandatory).ToList(), out List<string> missingColumns))
                        {
                            string missingColumnsString = string.Join(_separator, missingColumns);
                            error.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_COLUMNS_NOT_PRESENT_IN_DB, missingColumnsString, product.SupplierPID));
                            Logger.Error("Columns for mandatory properties are not present in the DB table");
                            isValid = false;
                        }
                    }

                    // Reinitialize properties to populate actual values from product features
                    // This is needed since this method might be called after Initialize()
                    var properties = InitializeProperties(category);
                    SetFeatures(product, properties);
                    ApplyDescriptionFallback(product, properties);
                    
                    // Check if all mandatory properties are populated with values
                    foreach (var prop in properties.Where(p => p.Value.IsMandatory))
                    {
                        if (string.IsNullOrEmpty(prop.Key.GetValue(this) as string))
                        {
                            var itemCodes = string.Join(", ", prop.Value.ItemCodes);
                            error.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_NO_MANDATORY_PROPS_ERROR_FORMAT, product.SupplierPID, prop.Value.ColumnName, itemCodes));
                            Logger.Error($"Mandatory property {prop.Key.Name} ({prop.Value.ColumnName}) is missing (ItemCodes: {itemCodes})");
                            isValid = false;
                        }
                    }
                    if (string.IsNullOrEmpty(error.ToString()))
                    {
                        Logger.Info("All mandatory properties are present");
                    }

                    // Set max length for each property from database schema
                    Logger.Info("Start validation for maximum length of each property");
                    // Fills MaxLenght on each mapped attribute from the table schema; a value of
                    // -1 means no limit is known, and those properties are skipped below.
                    DatabaseHelper.SetDBTableColumnMaxLenght(category.CategoryName, properties.Select(p => p.Value));

                    // Validate max length for each property
                    foreach (var prop in properties.Where(p => p.Value.MaxLenght != -1 && !p.Value.IsTrimmable))
                    {
                        // Check if the property value is not null or empty and exceeds the max length
                        var value = prop.Key.GetValue(this) as string;
                        if (!string.IsNullOrEmpty(value) && value.Length > prop.Value.MaxLenght)
                        {
                            // Check if it's manufacturer from mapping list to show appropriate error message
                            if (prop.Value.ColumnName == "MANUFACTURER" && ManufacturerMappingConverter.IsManufacturerFromMapping(value))
                            {
                                error.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_TOO_LONG_MANUFACTURER_FROM_MAPPING_ERROR_FORMAT, value, prop.Value.MaxLenght));
                                Logger.Error($"Property {prop.Key.Name} value lenght {prop.Value} is exceed database limit that is {prop.Value.MaxLenght} symbols.");
                                isCatalogValueValid = false;
                            }
                            else
                            {
                                error.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_TOO_LONG_PROPS_ERROR_FORMAT, value, prop.Value.MaxLenght));
                                Logger.Error($"Property {prop.Key.Name} value lenght {prop.Value} is exceed database limit that is {prop.Value.MaxLenght} symbols.");
                                // Length errors mark the catalog values invalid but checking
                                // continues, so every problem appears in one report.
                                isCatalogValueValid = false;
                            }
                        }
                    }

                    // Check trimmable properties for warnings
                    foreach (var prop in properties.Where(p => p.Value.MaxLenght != -1 && p.Value.IsTrimmable))
                    {
                        var value = prop.Key.GetValue(this) as string;
                        if (!string.IsNullOrEmpty(value) && value.Length > prop.Value.MaxLenght)
                        {
                            warnings.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_PROPERTY_TRIMMED_WARNING_FORMAT, prop.Value.ColumnName, value.Length, prop.Value.MaxLenght));
                            Logger.Warning($"Property {prop.Key.Name} ({prop.Value.ColumnName}) value was trimmed from {value.Length} to {prop.Value.MaxLenght} characters during validation check.");
                        }
                    }
                    
                    // Check if catalog value contains invalid characters
                    string catalog = Catalog ?? string.Empty;
                    if (!string.IsNullOrWhiteSpace(catalog))
                    {
                        // A catalog number containing any of these characters makes the product
                        // invalid; an empty or whitespace catalog is left to the mandatory check
                        // above.
                        char[] invalidChars = { '[', ']', '`', '#', '@', '.', '?', '*', '~', ',', '\'', '!', '%', '^', '&', '(', ')', '+', '=', '{', '}', '|', '\\', ':', ';', '"', '<', '>' };
                        if (catalog.IndexOfAny(invalidChars) != -1)
                        {
                            error.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_CATALOG_INVALID_CHARS_ERROR_FORMAT, catalog, product.SupplierPID));
                            Logger.Error($"Catalog number '{catalog}' contains invalid characters for product {product.SupplierPID}");
                            isCatalogValueValid = false;
                        }
                    }

                    // Check if existing catalog detected
                    try
                    {
                        string manufacturer = Manufacturer ?? string.Empty;
                        // Null means the category maps no ASSEMBLYCODE column; it is still sent as
                        // "" in the lookup key, but the warning text then omits the assembly code.
                        string assemblyCode = properties.Any(p => string.Equals(p.Value.ColumnName, "ASSEMBLYCODE", StringComparison.OrdinalIgnoreCase)) ? (AssemblyCode ?? string.Empty) : null;
                        if (!string.IsNullOrWhiteSpace(catalog) && !string.IsNullOrWhiteSpace(manufacturer))
                        {
                            var id = new CatalogItemID
                            {
                                CatalogNumber = catalog,
                                Manufacturer = manufacturer,
                                AssemblyCode = assemblyCode ?? ""
                            };
                            var dt = DatabaseHelper.GetCatalogStore(EclassImporter.CatalogDbFile).getCatalogEntries(category.CategoryName, new[] { id });
                            // An existing row is only a warning, because import updates the
                            // existing record instead of adding a new one.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                string keyDisplay = assemblyCode == null || string.IsNullOrWhiteSpace(assemblyCode)
                                    ? $"CATALOG='{catalog}', MANUFACTURER='{manufacturer}'"
                                    : $"CATALOG='{catalog}', MANUFACTURER='{manufacturer}', ASSEMBLYCODE='{assemblyCode}'";
                                warnings.AppendLine(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DUPLICATE_KEY_UPDATE_WARNING_FORMAT, keyDisplay));
                                Logger.Warning($"Existing catalog entry detected for key ({keyDisplay}). Import will update the existing data.");
                                // Not marking as invalid, import logic will update existing record
                            }
                        }
                    }
                    catch (Exception dupEx)
                    {
                        Logger.Warning($"Duplicate check skipped due to error: {dupEx.Message}");
                    }
                }
                // Both flags must hold: mapping and column errors clear isValid, value errors
                // clear isCatalogValueValid.
                return isValid && isCatalogValueValid;
            }
            catch (EclassImportException)
            {
                // Re-throw EclassImportException directly without wrapping it
                throw;
            }
        }
        public override bool TryGetDefiningProperties(out Dictionary<string, string> properties)
        {
            properties = new Dictionary<string, string>();
            // Returns true only when both Catalog and Manufacturer have row values; the dictionary
            // then holds exactly those two entries, otherwise it is left empty.
            if (TryGetRowValue(nameof(Catalog), out var keyPair) &&
                TryGetRowValue(nameof(Manufacturer), out var valuePair))
            {
                properties[keyPair.Key] = keyPair.Value;
                properties[valuePair.Key] = valuePair.Value;
                return true;
            }
            return false;
        }
        
        public string GetDescription() 
        {
            // Reads Description through reflection on the runtime type, so a derived type's public
            // string property named Description is used; returns an empty string when none is
            // found or its value is null.
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => string.Equals(x.Name, nameof(Description)) && x.PropertyType == typeof(string))?.GetValue(this) is string val 
                ? val : string.Empty;
        }
        public void SetSymbol3D(string symbol3D) 
        {
            Symbol3D = symbol3D;            
        }
        private static string GetValueFromRating(string rating)
        {
            // Matches a number with an "A" suffix, optionally a range such as "10-16 A", and only
            // when it stands alone: preceded by start, whitespace, '=' or '_', and followed by
            // end, whitespace, ',' or '_'. Example: "RATING1=20A" yields "20"; "20 A" yields "20";
            // "20AB" does not match.
            var re = new Regex(@"((?<=^)|(?<=\s)|(?<=\=)|(?<=[_]))(\d+(\.|\,)?\d*\s?-\s?)?\d+(\.|\,)?\d*\s?A((?=$)|(?=\s)|(?=\,)|(?=[_]))");
            var m = re.Match(rating);
            if (!m.Success)
            {
                return null;
            }
            // Returns the matched number without the "A" and surrounding spaces; callers add "A"
            // back, so "20 A" becomes "20A".
            return m.Value.TrimEnd('A').Trim();
        }
        private Dictionary<PropertyInfo, DbPropertyAttribute> InitializeProperties(XmlCategory category)
        {
            var result = new Dictionary<PropertyInfo, DbPropertyAttribute>();
            foreach (var prop in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only properties whose column is mapped in the category are included; their
                // attribute is overwritten with the category's mandatory flag, item codes and
                // first-match flag.
                if (prop?.GetCustomAttributes(typeof(DbPropertyAttribute), true).FirstOrDefault() is DbPropertyAttribute attr)
                {
                    var equivalentProperty = category?.Properties?.FirstOrDefault(p => p.ColumnName == attr.ColumnName);
                    if (equivalentProperty != null)
                    {
                        attr.IsMandatory = equivalentProperty.IsMandatory;
                        attr.ItemCodes = equivalentProperty.ItemCodes;
                        attr.UseFirstMatch = equivalentProperty.UseFirstMatch;
                        result.Add(prop, attr);
                    }
                }
                else if (prop?.Name == nameof(TableName))
                {
                    // TableName carries no DbProperty attribute and is set to the category name
                    // here; a null category gives a null TableName.
                    prop.SetValue(this, category?.CategoryName); // Set actual table name
                }
            }
            return result;
        }
        private void SetFeatures(BMEcatProduct product, Dictionary<PropertyInfo, DbPropertyAttribute> properties)
        {
            foreach (var property in properties)
            {
                foreach (var itemCode in property.Value.ItemCodes)
                {
                    // Item codes are tried in configured order. With UseFirstMatch the first
                    // resolved feature wins; otherwise every resolved feature is written, each
                    // into its own slot or, for a single code, overwriting the value.
                    var feature = product.FeatureSystem.ResolveFeatureWithHierarchy(itemCode);
                    if (feature != null)
                    {
                        SetPropertyValue(property, feature);
                        if(property.Value.UseFirstMatch)
                        {
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Implements description fallback logic for products with missing or empty descriptions.
        /// Uses Details.DescriptionShort first, then falls back to Details.DescriptionLong if short is unavailable.
        /// </summary>
        /// <param name="product">The BMEcat product containing ECLASS feature information</param>
        /// <param name="properties">Dictionary mapping PropertyInfo to DbPropertyAttribute, containing database schema information</param>
        private void ApplyDescriptionFallback(BMEcatProduct product, Dictionary<PropertyInfo, DbPropertyAttribute> properties)
        {
            if (product?.Details == null)
                return;
                
            // Find the Description property mapping
            var descriptionProperty = properties.Where(p => p.Value.ColumnName.Equals("DESCRIPTION", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            // A default KeyValuePair has a null Key, which means DESCRIPTION is not mapped for
            // this category, so there is nothing to fill.
            if (descriptionProperty.Key == null)
                return;
                
            // Only apply fallback if Description is not already set
            if (!string.IsNullOrWhiteSpace(descriptionProperty.Key.GetValue(this) as string))
                return;
                
            string descriptionToUse = null;
            
            // Use DescriptionShort first if available
            if (!string.IsNullOrWhiteSpace(product.Details.DescriptionShort))
            {
                descriptionToUse = product.Details.DescriptionShort;
                Logger.Info($"Applied DESCRIPTION_SHORT fallback for product {product.SupplierPID}: '{descriptionToUse}'");
            }
            // Fall back to DescriptionLong if DescriptionShort is not available
            else if (!string.IsNullOrWhiteSpace(product.Details.DescriptionLong))
            {
                descriptionToUse = product.Details.DescriptionLong;
                Logger.Info($"Applied DESCRIPTION_LONG fallback for product {product.SupplierPID}: '{descriptionToUse}'");
            }
            
            // Set the fallback description if one was found
            if (!string.IsNullOrWhiteSpace(descriptionToUse))
            {
                descriptionProperty.Key.SetValue(this, descriptionToUse);
            }
        }

        private void SetDefaultValueForNotMandatoryFeatures(Dictionary<PropertyInfo, DbPropertyAttribute> properties)
        {
            // Mandatory properties are left empty so validation can report them; others get the
            // empty-database value so every mapped column has a value.
            foreach (var property in properties.Where(p => !p.Value.IsMandatory))
            {
                if (string.IsNullOrEmpty(property.Key.GetValue(this) as string))
                {
                    property.Key.SetValue(this, Resources.EMPTYDATABASEVALUE); // Set default value
                }
            }
        }

        /// <summary>
        /// Sets the property value on this entity, handling multi-feature concatenation using '`~' delimiter.
        /// Special handling for Coil property with UseFirstMatch flag.
        /// </summary>
        /// <param name="property">The property mapping containing PropertyInfo and DbPropertyAttribute</param>
        /// <param name="feature">The ECLASS feature containing the value to set</param>
        private void SetPropertyValue(KeyValuePair<PropertyInfo, DbPropertyAttribute> property, EclassFeature feature)
        {
            // The count decides whether the value goes into a delimited slot (more than one item
            // code) or replaces the whole value.
            var itemCodesCount = property.Value.ItemCodes.Length;
            // Use feature.Value if present, otherwise use feature.Details
            string value = string.IsNullOrWhiteSpace(feature.Value) ? feature.Details : feature.Value;
            
            // Special handling for Coil property with UseFirstMatch
            if (property.Key.Name == "Coil" && property.Value.UseFirstMatch)
            {
                // The suffix depends on which item code matched: AAB960 gives "VDC", AAB958 and
                // AAB959 give "VAC". Example: value "24" from AAB960 becomes "24VDC". No unit is
                // appended on this path.
                if (feature.ItemCode == "AAB960")
                {
                    value += "VDC";
                }
                else if (feature.ItemCode == "AAB958" || feature.ItemCode == "AAB959")
                {
                    value += "VAC";
                }
                property.Key.SetValue(this, value);
                return;
            }
            
            // The unit code is turned into a display unit through UnitDictionary and joined with a
            // space, for example "20" plus its unit becomes "20 " followed by the unit text.
            if (!string.IsNullOrWhiteSpace(feature.Unit))
            {
                string unit = UnitDictionary.GetValue(feature.Unit);
                value = (value + " " + unit);
            }
            if (itemCodesCount > 1 && !property.Value.UseFirstMatch)
            {
                // Get current value or initialize with separator delimiters if empty
                string currentValue = property.Key.GetValue(this) as string ?? string.Empty;
                if (string.IsNullOrWhiteSpace(currentValue))
                {
                    // Initialize with empty elements separated by delimiters
                    currentValue = string.Join(string.Empty, Enumerable.Repeat("`~", property.Value.ItemCodes.Count() - 1));
                }
                
                // Split current value by delimiter
                var values = currentValue.Split(new[] { "`~" }, StringSplitOptions.None);
                if (values.Length != property.Value.ItemCodes.Length)
                {
                    // A value already cleaned of delimiters is rebuilt with one slot per item code
                    values = new string[property.Value.ItemCodes.Length];
                }
                
                // Find index of current feature and set the value
                int index = Array.IndexOf(property.Value.ItemCodes, feature.ItemCode);
                // The index is the position of the feature's own item code in ItemCodes, so values
                // from several features keep the configured order regardless of the order they are
                // resolved in. Example: codes {X, Y} with only Y found give "`~20 V", cleaned
                // later to "20 V".
                values[index] = value;

                // Put values back together
                property.Key.SetValue(this, string.Join("`~", values));
            }
            else
            {
                property.Key.SetValue(this, value);
            }
        }

        /// <summary>
        /// Cleans up property values by removing markup delimiters and trimming whitespace.
        /// Replaces '`~' delimiters used in multi-feature properties with spaces.
        /// </summary>
        /// <param name="properties">Dictionary of property mappings to clean up</param>
        private void CleanUpPropertyValues(Dictionary<PropertyInfo, DbPropertyAttribute> properties)
        {
            foreach (var property in properties)
            {
                var value = property.Key.GetValue(this)?.ToString();
                if (value != null)
                {
                    // Runs after defaults and fallbacks, so every multi-feature value loses its
                    // delimiters before storage. Empty slots leave extra spaces inside the text;
                    // only the ends are trimmed.
                    value = value.Replace("`~", " ").Trim();
                    property.Key.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// Populates the Rating property using fallback logic for special categories (CB, DS, FU).
        /// Extracts amperage values from alternative ECLASS features when primary rating is unavailable.
        /// Expected amperage formats: "XA" where X is a number (e.g., "10A", "32A", "160A").
        /// </summary>
        /// <param name="product">The BMEcat product containing ECLASS feature groups</param>
        /// <param name="category">The category configuration containing category code</param>
        private void PopulateRatingFallback(BMEcatProduct product, XmlCategory category)
        {
            // A Rating already taken from a mapped feature is kept; the fallback only fills an
            // empty Rating.
            if (!string.IsNullOrEmpty(Rating))
            {
                return; // Already has rating value
            }

            // Only categories with a special case mapping need amperage extraction
            if (!_specialCaseMapping.TryGetValue(category.CategoryName, out var fallbackCodes))
            {
                return; // Not a special case category
            }

            // Try to extract amperage from fallback features
            foreach (var code in fallbackCodes)
            {
                // Searches feature groups directly by exact item code, without the hierarchy
                // resolution used for mapped features; a null group list gives no match.
                var feature = product.FeatureSystem.FeatureGroups?.SelectMany(m => m.Features).FirstOrDefault(m => m.ItemCode.Equals(code));
                if (feature != null && !string.IsNullOrEmpty(feature.Value))
                {
                    string amperageValue = GetValueFromRating(feature.Value);
                    if (amperageValue != null)
                    {
                        // Set the extracted amperage value with "A" suffix
                        Rating = amperageValue + "A";
                        // Codes are tried in listed order and the first one yielding an amperage
                        // wins. Example: FU tries AAC824 before AAW338.
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(Rating))
            {
                Logger.Info($"Rating fallback: No amperage value found for category '{category.CategoryName}', catalog '{Catalog}'");
            }
        }

        /// <summary>
        /// Populates the TEXTVALUE database property for CB, DS, and FU component categories using amperage extracted from the Rating property.
        /// 
        /// SPECIAL CASE LOGIC:
        /// - Applies only to component categories: CB (Circuit Breaker), DS (Disconnect Switch), FU (Fuse)
        /// - Triggers only when Rating property holds an amperage value (format: XA where X is a number)
        /// - Sets TEXTVALUE property to "RATING1=XA" format
        /// - Adds the TEXTVALUE mapping to the properties dictionary and the category configuration
        /// 
        /// Technical Flow:
        /// 1. Category validation: Check if current category is in _specialCaseMapping dictionary (CB/DS/FU)
        /// 2. Amperage extraction: Use regex pattern to extract numeric amperage from Rating property value (removes "A" suffix)
        /// 3. TEXTVALUE format: Set TEXTVALUE to "RATING1={amperage}A"
        /// </summary>
        /// <param name="category">The category configuration containing the category code to determine if special case applies</param>
        /// <param name="properties">The dictionary of property mappings to update with the TEXTVALUE mapping</param>
        private void PopulateTextValue(XmlCategory category, Dictionary<PropertyInfo, DbPropertyAttribute> properties)
        {
            // This logic is only required for CB, DS or FU categories
            if (!_specialCaseMapping.ContainsKey(category.CategoryName))
            {
                return;
            }
            
            if(string.IsNullOrEmpty(Rating))
            {
                return; // no amperage value found, cannot populate TEXTVALUE
            }
            // Rating is re-parsed because it may come from a mapped feature in any format; a
            // Rating without a standalone ampere value leaves TEXTVALUE unchanged.
            var amperageValue = GetValueFromRating(Rating);
            if (amperageValue == null)
            {
                Logger.Info($"TEXTVALUE population: Could not extract amperage from Rating '{Rating}' for category '{category.CategoryName}', catalog '{Catalog}'");
                return;
            }

            foreach (var prop in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (prop?.GetCustomAttributes(typeof(DbPropertyAttribute), true).FirstOrDefault() is DbPropertyAttribute attr && attr.ColumnName.Equals("TEXTVALUE")) 
                {
                    // The shared attribute instance is changed to non-mandatory with no item
                    // codes, so the feature mapping never overwrites the value set here.
                    attr.IsMandatory = false;
                    attr.ItemCodes = [];
                    // TEXTVALUE is added so defaults and cleanup cover it even when the category
                    // does not map it.
                    if (!properties.ContainsKey(prop))
                    {
                        properties.Add(prop, attr);
                    }
                    // Adds a TEXTVALUE mapping to the category on every call, so repeated calls
                    // add the entry again.
                    category?.Properties?.Add(new DbPropertyAttribute(attr.ColumnName, attr.IsMandatory, false, attr.ItemCodes));
                    // Example: Rating "20A" gives TEXTVALUE "RATING1=20A"; Rating "10-16 A" gives
                    // "RATING1=10-16A".
                    prop.SetValue(this,$"RATING1={amperageValue}A");
                }
            }
        }
    }

}
