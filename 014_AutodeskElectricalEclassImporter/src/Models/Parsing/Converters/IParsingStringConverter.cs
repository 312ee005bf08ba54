namespace Autodesk.Electrical.Eclass.Importer.Models.Parsing.Converters;

/// <summary>
/// Converters from eclass to string for CategoryMap.xml.
/// </summary>
internal interface IParsingStringConverter
{
    /// <summary>
    /// Converter from eclass to string for CategoryMap.xml.
    /// </summary>
    public string Convert(string value, BMEcatProduct product);
}
