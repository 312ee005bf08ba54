/*
 * Builds BMEcat entities from XML by reflection. FromXElement creates a subclass and calls
 * Initialize, which fills each public property tagged with a BMEcatEntity local name. String
 * properties get the joined text of matching children, narrowed to one language by GetOneLanguage,
 * run through the attribute's converter and then DatabaseHelper.ToUpperCase. Properties whose type
 * is a concrete BMEcatEntityBase subclass are built recursively from the named child. Subclasses
 * override Initialize, call the base first, and then read elements the attributes cannot describe.
 */
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;
using Autodesk.Electrical.Eclass.Importer.Utils.Attributes;
using Autodesk.Electrical.Eclass.Importer.Utils.Extensions;
using Autodesk.Electrical.Eclass.Importer.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing
{
    internal abstract class BMEcatEntityBase
    {
        /// <summary>
        /// T needs a parameterless constructor, and Initialize may overwrite whatever defaults that
        /// constructor or the initializers set.
        /// </summary>
        public static T FromXElement<T>(XElement element)
            where T : BMEcatEntityBase, new()
        {
            var entity = new T();
            entity.Initialize(element);
            return entity;
        }

        /// <summary>
        /// Each property is handled in its own try block, so a failure is logged and leaves only
        /// that property unchanged while the rest are still filled. Properties of any other type,
        /// such as lists, are skipped.
        /// </summary>
        protected virtual void Initialize(XElement element)
        {
            var properties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo property in properties)
            {
                try
                {
                    if (!(property.GetCustomAttributes(typeof(BMEcatEntityAttribute), true).FirstOrDefault() is BMEcatEntityAttribute attribute)
                        || string.IsNullOrWhiteSpace(attribute?.LocalName))
                    {
                        continue;
                    }

                    object value = null;
                    if (property.PropertyType == typeof(string))
                    {
                        var children = element.GetAllChildrenByName(attribute.LocalName) ?? Array.Empty<XElement>();

                        // Filter only one language
                        var builder = new StringBuilder();
                        var allLanguageElements = GetOneLanguage(children);
                        foreach (var item in allLanguageElements)
                        {
                            builder.Append(item.Value);
                            builder.Append(' ');
                        }
                        // With no matching children the property is set to null, which replaces an
                        // initializer default such as string.Empty. For example, children 'A' and
                        // 'B' give 'A B'.
                        value = builder.Length > 0 ? builder.ToString().TrimEnd() : null;
                    }
                    else if (typeof(BMEcatEntityBase).IsAssignableFrom(property.PropertyType) && !property.PropertyType.IsAbstract)
                    {
                        // This needs a public parameterless constructor, and the nested entity is
                        // read from the named child of this element.
                        var child = Activator.CreateInstance(property.PropertyType) as BMEcatEntityBase;
                        child?.Initialize(element.GetChildByName(attribute.LocalName));
                        value = child;
                    }
                    else
                    {
                        continue;
                    }

                    if (value is string text)
                    {
                        if (attribute.Converter != null)
                        {
                            // Only a BMEcatProduct passes itself as the product, so nested
                            // entities such as ProductDetails pass null. A null converter result
                            // keeps the original text.
                            text = ((IParsingStringConverter)Activator.CreateInstance(attribute.Converter))?.Convert(text, this as BMEcatProduct) ?? text;
                        }
                        value = DatabaseHelper.ToUpperCase(text);
                    }
                    property.SetValue(this, value);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to initialize property " + (property?.Name));
                }
            }
        }

        /// <summary>
        /// Children tagged deu, eng and eng yield the two eng elements, while deu and fra yield the
        /// deu one. Untagged elements survive only when fewer than two children carry lang, and
        /// 'eng' is matched case-sensitively.
        /// </summary>
        private static IEnumerable<XElement> GetOneLanguage(IEnumerable<XElement> children)
        {
            if (children.Count() < 1)
            {
                return children;
            }

            // This implementation takes the eng values, if they exist, otherwise those of the first language

            XName langAttribName = XName.Get("lang");
            var filteredChildren = children.Where(m => m.Attribute(langAttribName) != null).ToList();
            if (filteredChildren.Count < 2)
            {
                // There is only 1 lang field
                return children;
            }

            var validLanguages = filteredChildren.Where(m => m.Attribute(langAttribName).Value.Equals("eng")).ToList();
            if (validLanguages.Any())
            {
                return validLanguages;
            }
            string firstLanguage = filteredChildren.First().Attribute(langAttribName).Value;
            return filteredChildren.Where(m => m.Attribute(langAttribName).Value.Equals(firstLanguage)).ToList();
        }
    }
}
