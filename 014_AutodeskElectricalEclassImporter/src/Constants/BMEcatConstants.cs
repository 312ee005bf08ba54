using System;

namespace Autodesk.Electrical.Eclass.Importer.Constants;

/// <summary>
/// BMEcat specification constant.
/// </summary>
public static class BMEcatConstants
{
    /// <summary>
    /// Supported BMEcat versions for the importer.
    /// </summary>
    public static readonly string[] SupportedBMECATVersions = new[] { "2005", "2005.1", "2005.2" };

    /// <summary>
    /// The value of the Local Name attribute for the BMECAT tag.
    /// </summary>
    public const string BMECATLocalName = "BMECAT";

    /// <summary>
    /// BMEcat version attribute name.
    /// </summary>
    public const string BMECATVersionAttrName = "version";

    /// <summary>
    /// BMEcat version the application supports.
    /// </summary>
    public const string BMECATVersion = "2005";

    /// <summary>
    /// BMEcat header tag.
    /// </summary>
    public const string BMEcatHeaderTag = "HEADER";

    /// <summary>
    /// BMEcat new catalog tag.
    /// </summary>
    public const string BMEcatNewCatalogTag = "T_NEW_CATALOG";
    /// <summary>
    /// Local name of each product element inside the catalog.
    /// </summary>
    public const string ProductLocalName = "PRODUCT";

    /// <summary>
    /// BMEcat catalog tag.
    /// </summary>
    public const string BMEcatCatalogTag = "CATALOG";

    /// <summary>
    /// BMEcat language tag.
    /// </summary>
    public const string BMEcatLanguageTag = "LANGUAGE";

    /// <summary>
    /// BMEcat feature name tag.
    /// </summary>
    public const string BMEcatFeatureNameTag = "FEATURE";

    /// <summary>
    /// BMEcat feature group name tag.
    /// </summary>
    public const string BMEcatFeatureGroupNameTag = "FEATURE_GROUP";

    /// <summary>
    /// BMEcat tag attribute name for the language.
    /// </summary>
    public const string BMEcatFeatureAttributeName = "lang";

    /// <summary>
    /// BMEcat primary language.
    /// </summary>
    public const string BMEcatPrimaryLanguage = "eng";

    /// <summary>
    /// Default group IRDI. -1 represents the root folder in ECLASS.
    /// </summary>
    public const string DefaultGroupIRDI = "-1";

    /// <summary>
    /// Item codes of ECLASS properties.
    /// </summary>
    public const string ItemCode_SourceFilePath = "AAC311";
    /// <summary>
    /// Item codes are compared as plain text, so they must match the catalog's codes exactly.
    /// </summary>
    public const string ItemCode_Manufacturer = "AAQ373";
    public const string ItemCode_ProductId = "AAO676";
    public const string ItemCode_MinRatedControlVAC_50Hz = "AAB958";
    public const string ItemCode_MinRatedControlVAC_60Hz = "AAB959";
    public const string ItemCode_MinRatedControlVDC = "AAB960";

    /// <summary>
    /// An ordinal, case-sensitive exact match. "2005.3", " 2005" and null all count as unsupported.
    /// </summary>
    public static bool IsSupportedVersion(string version) => SupportedBMECATVersions.Contains(version);
}
