using System;
using System.Linq;
using Microsoft.Win32;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// The folders of one installed release, as its installer records them under the release's key.
/// </summary>
public class ProductPaths
{
    public string supportDir;
    public string aeDataFolder;
    public string installDir;
    public string libraryDir;
    public string lang;
    public string userDir;
    /// <summary>The release's key under HKEY_CURRENT_USER, which holds the values above.</summary>
    public string userRegistryProductRootKey;
}

/// <summary>
/// The installed releases: one key each under HKEY_CURRENT_USER\Software\Ace\Releases, whose value
/// CurVer names the running release; the others are the releases that can be migrated from.
/// </summary>
public static class ProductInfo
{
    const string ReleasesKey = @"Software\Ace\Releases";

    static string m_selectedProduct;

    /// <summary>The releases other than the running one, newest first.</summary>
    public static string[] InstalledProducts
    {
        get
        {
            using RegistryKey releases = Registry.CurrentUser.OpenSubKey(ReleasesKey);
            if (releases == null)
                return new string[0];
            string current = releases.GetValue("CurVer") as string;
            return releases.GetSubKeyNames().Where(name => !name.Equals(current, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(name => name, StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }

    /// <summary>The release to migrate from; the newest one until another is chosen.</summary>
    public static string SelectedProduct
    {
        get { return m_selectedProduct ?? InstalledProducts.FirstOrDefault() ?? string.Empty; }
        set { m_selectedProduct = value; }
    }

    public static ProductPaths SelectedProductInfo
    {
        get { return GetProductPaths(SelectedProduct); }
    }

    public static ProductPaths CurrentProductInfo
    {
        get { return GetProductPaths(GetRootRegistryValue(ReleasesKey, "CurVer", false)); }
    }

    /// <summary>A text value under a key of HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER; empty when missing.</summary>
    public static string GetRootRegistryValue(string rootKey, string valueName, bool localMachine)
    {
        using RegistryKey key = (localMachine ? Registry.LocalMachine : Registry.CurrentUser).OpenSubKey(rootKey);
        return key?.GetValue(valueName) as string ?? string.Empty;
    }

    static ProductPaths GetProductPaths(string release)
    {
        if (string.IsNullOrEmpty(release))
            return null;
        string root = ReleasesKey + "\\" + release;
        using RegistryKey key = Registry.CurrentUser.OpenSubKey(root);
        if (key == null)
            return null;
        return new ProductPaths
        {
            supportDir = GetRootRegistryValue(root, "supportDir", false),
            aeDataFolder = GetRootRegistryValue(root, "aeDataFolder", false),
            installDir = GetRootRegistryValue(root, "installDir", false),
            libraryDir = GetRootRegistryValue(root, "libraryDir", false),
            lang = GetRootRegistryValue(root, "lang", false),
            userDir = GetRootRegistryValue(root, "userDir", false),
            userRegistryProductRootKey = root
        };
    }
}
