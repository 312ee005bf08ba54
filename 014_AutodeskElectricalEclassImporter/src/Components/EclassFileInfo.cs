using System.Collections.Generic;

namespace Autodesk.Electrical.Eclass.Importer.Components;
/// <summary>
/// XML file with the main eclass information.
/// </summary>
public class EclassFileInfo
{
    /// <summary>
    /// Creates the information for the given eclass file.
    /// </summary>
    /// <param name="eclassFilePath">The full file path.</param>
    public EclassFileInfo(string eclassFilePath)
    {
        // The path is stored as given, without checking that the file exists.
        FilePath = eclassFilePath;
    }

    public string FilePath { get; set; }

    /// <summary>
    /// Stays false until validation sets it, so an unchecked file never reads as valid.
    /// </summary>
    public bool IsXMLValid { get; set; } = false;

    public string? Errors { get; set; }

    public string? ValidationReportPath { get; set; }

    /// <summary>
    /// List of <see cref="ComponentInfo"/> in that file.
    /// </summary>
    public HashSet<ComponentInfo> Components { get; } = new HashSet<ComponentInfo>();
}
