namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Names three kinds of setting string: input, output and combo.
/// </summary>
internal enum PlcSettingStrType
{
    IntputStr,
    OutputStr,
    ComboStr
}
