using System.Reflection;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.Helpers;

namespace Autodesk.Electrical.Eclass.Importer.Models.DbEntities;

/// <summary>
/// Base class for Autodesk Electrical database entities that need to be populated with data from a BMEcatProduct.
/// </summary>
internal abstract class AceDbEntityBase
{
    /// <summary>
    /// Attemps to get the property values for the given table name.
    /// This will fix the <see cref="DbPropertyAttribute.MaxLenght"/> if that's lower then the column name definition.
    /// </summary>
    /// <param name="tableName">The table name.</param>
    /// <param name="properties">The output property names and values.</param>
    /// <returns>False if any exception occurs.</returns>
    public bool TryGetPropertySet(string tableName, out Dictionary<string, string> properties)
    {
        // Stays empty when the type has no public property marked with DbPropertyAttribute, and
        // the method then returns true.
        properties = new Dictionary<string, string>();

        foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            // Public instance properties without the attribute are skipped and never reach the
            // database.
            if (property?.GetCustomAttributes(typeof(DbPropertyAttribute), true)?.FirstOrDefault() is not DbPropertyAttribute attribute)
            {
                continue;
            }

            // A failure on one property is logged, and only stops the whole set when that property
            // is mandatory.
            try
            {
                // Before getting the property value, we need to fix the attribute MaxLenght if that's lower then the column name definition.
                DatabaseHelper.SetDBTableColumnMaxLenght(tableName, [attribute]);

                string columnName = attribute.ColumnName;
                string value = property.GetValue(this) as string;

                // Not null. In most cases null values will be used to update the database.
                if (value is not null)
                {
                    // A MaxLenght of -1 means no limit, so nothing is trimmed. With a limit of 20,
                    // a 25-character value keeps its first 20 characters.
                    if (attribute.IsTrimmable && attribute.MaxLenght != -1L && value.Length > attribute.MaxLenght)
                    {
                        Logger.Warning($"Property {property.Name} ({attribute.ColumnName}) value was trimmed from {value.Length} to {attribute.MaxLenght} characters. Original value: '{value}'");
                        // The cast to int relies on column limits staying within int range.
                        value = value.Substring(0, (int)attribute.MaxLenght);
                    }

                    // Add throws if two properties map to the same column, so each column name
                    // must be used only once per entity.
                    properties.Add(columnName, value);
                    continue;
                }
                else if (attribute.IsMandatory)
                {
                    // A null value on a mandatory property makes the whole set invalid. The caller
                    // gets false and a partly filled dictionary.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The attribute is already known here, because only attributed properties reach
                // the try block.
                Logger.Error(ex, $"Unable to get the property {property?.Name}");

                // Return false on exception only for mandatory properties. The database update will fail anyway.
                if (attribute.IsMandatory)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Attemps to get the row value pair for the given property name.
    /// </summary>
    /// <param name="propertyName">The property name.</param>
    /// <param name="rowValue">The output row value pair.</param>
    /// <returns>True if the property is not null and defined.</returns>
    protected bool TryGetRowValue(string propertyName, out KeyValuePair<string, string> rowValue)
    {
        // Default pair with null key and value, returned on every false path.
        rowValue = new KeyValuePair<string, string>();

        // Returns false for an unknown property name as well as for a property without
        // DbPropertyAttribute.
        if (GetType().GetProperty(propertyName)?.GetCustomAttributes(typeof(DbPropertyAttribute), true)?.FirstOrDefault() is not DbPropertyAttribute entityAttribute)
        {
            return false;
        }

        // Unlike TryGetPropertySet, any value type is accepted here through ToString, and no
        // trimming is applied.
        string propertyValue = GetType().GetProperty(propertyName)?.GetValue(this)?.ToString();
        if (propertyValue is null)
        {
            return false;
        }

        rowValue = new KeyValuePair<string, string>(entityAttribute.ColumnName, propertyValue);

        return true;
    }

    /// <summary>
    /// Gets the properties used to uniquelly define an item in database.
    /// </summary>
    /// <param name="properties">The output property names and values.</param>
    /// <returns>True if the defining properties are not empty / null.</returns>
    public abstract bool TryGetDefiningProperties(out Dictionary<string, string> properties);
}
