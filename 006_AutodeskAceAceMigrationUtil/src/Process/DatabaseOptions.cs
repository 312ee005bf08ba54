namespace Autodesk.Ace.AceMigrationUtil.Process;

/// <summary>
/// Holds three flags for keeping user fields, text values and web links; each defaults to false.
/// </summary>
public struct DatabaseOptions
{
    public bool maintainUserFields;
    public bool maintainTextValue;
    public bool maintainWebLink;
}
