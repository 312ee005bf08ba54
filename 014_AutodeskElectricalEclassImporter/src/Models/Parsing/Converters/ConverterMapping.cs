/*
 * Pairs a string converter with the item codes it applies to, taking either a ready instance or a
 * class name to instantiate. Construction by name throws an EclassImportException at the
 * DynamicConverter stage when the type cannot be found or created.
 */
using System;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Localizable.Properties;

namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters
{
    internal sealed class ConverterMapping
    {
        public IParsingStringConverter Converter { get; }
        public string[] ItemCodes { get; }

        public ConverterMapping(IParsingStringConverter converter, string[] itemCodes)
        {
            Converter = converter;
            ItemCodes = itemCodes;
        }

        public ConverterMapping(string converterName, string[] itemCodes)
        {
            ItemCodes = itemCodes;
            Type type = typeof(IParsingStringConverter);
            // The name replaces IParsingStringConverter's simple name within its full name, so the
            // class must share that namespace. Without an assembly name, Type.GetType searches
            // only the calling assembly and the core library.
            var converterType = Type.GetType(type.FullName?.Replace(type.Name, converterName)!);
            if (converterType == null)
            {
                throw new EclassImportException(
                   ImportStages.DynamicConverter,
                   ImportErrorCode.DynamicConverter,
                   string.Format(Resources.CONVERTER_VALUE_INVALID_ERROR_FORMAT, converterName),
                   null);
            }

            var converter = Activator.CreateInstance(converterType);
            if (converter == null)
            {
                throw new EclassImportException(
                   ImportStages.DynamicConverter,
                   ImportErrorCode.DynamicConverter,
                   string.Format(Resources.CONVERTER_CREATE_ERROR_FORMAT, converterName),
                   null);
            }

            // The cast throws InvalidCastException if the named type does not implement the
            // interface.
            Converter = (IParsingStringConverter)converter;
        }
    }
}
