/*
 * Marks a property as a database column and lists the item codes whose values feed it, with flags
 * for mandatory, trimmable and first-match handling.
 */
using System;

namespace Autodesk.Electrical.Eclass.Importer.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class DbPropertyAttribute : Attribute
    {
        public long MaxLenght { get; set; } = -1;
        public string ColumnName { get; set; }
        public string[] ItemCodes { get; set; }
        public bool IsMandatory { get; set; }
        public bool UseFirstMatch { get; set; } // priority per property (item codes) instead of a priority of lists provided in the XML
        public bool IsTrimmable { get; set; }

        /// <summary>
        /// Item codes come last as params; XmlParser passes isTrimmable false and sets
        /// UseFirstMatch afterwards through an object initializer.
        /// </summary>
        public DbPropertyAttribute(string columnName, bool isMandatory = false, bool isTrimmable = true, params string[] itemCodes)
        {
            ColumnName = columnName;
            ItemCodes = itemCodes;
            IsMandatory = isMandatory;
            IsTrimmable = isTrimmable;
        }
    }
}
