namespace Autodesk.Electrical.Eclass.Importer;

/// <summary>
/// Keeps a list of options to preprocess the cleaned eclass file.
/// </summary>
public enum PreprocessingOption
{
    /// <summary>
    /// Picks which conversion, if any, runs on the cleaned file. DwgInch and DwgMm select the
    /// drawing unit.
    /// </summary>
    None, // No preprocessing
    Stp, // stp conversion
    DwgInch, // dwg conversion inch
    DwgMm // dwg conversion mm
}
