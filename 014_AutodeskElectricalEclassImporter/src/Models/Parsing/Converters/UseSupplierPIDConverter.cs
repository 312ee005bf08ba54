/*
 * Replaces the parsed text with the product's SupplierPID whenever a product is given.
 */
namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters
{
    internal class UseSupplierPIDConverter : IParsingStringConverter
    {
        public string Convert(string value, BMEcatProduct product) => product?.SupplierPID ?? value;
    }
}
