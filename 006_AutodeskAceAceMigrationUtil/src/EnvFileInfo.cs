using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;

namespace Autodesk.Ace.AceMigrationUtil;

/// <summary>
/// Contain all path info in env file.
/// </summary>
public sealed class EnvFileInfo
{
    /// <summary>
    /// catalog path.
    /// </summary>
    private string m_wdCat = string.Empty;

    /// <summary>
    /// Symbol library path.
    /// </summary>
    private string m_wdSlb = string.Empty;

    /// <summary>
    /// Usercktdir path.
    /// </summary>
    private string m_wdUsercktdir = string.Empty;

    /// <summary>
    /// Env file name.
    /// </summary>
    private string m_wdEnvFile = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="EnvFileInfo"/> class.
    /// </summary>
    /// <param name="srcFile">The source file.</param>
    /// <param name="srcFileName">src file name.</param>
    public EnvFileInfo(Collection<string> srcFile, string srcFileName)
    {
        m_wdEnvFile = srcFileName;
        ExtractPaths(srcFile);
    }

    /// <summary>
    /// Gets or sets the catalog path.
    /// </summary>
    /// <value>The catalog path.</value>
    public string CatalogPath
    {
        get
        {
            return m_wdCat;
        }

        set
        {
            m_wdCat = value;
        }
    }

    /// <summary>
    /// Gets or sets the Symbol library path.
    /// </summary>
    /// <value>The m_wd SLB.</value>
    public string WdSlb
    {
        get
        {
            return m_wdSlb;
        }

        set
        {
            m_wdSlb = value;
        }
    }

    /// <summary>
    /// Gets or sets the m_wd usercktdir.
    /// </summary>
    /// <value>The m_wd usercktdir.</value>
    public string WdUsercktdir
    {
        get
        {
            return m_wdUsercktdir;
        }

        set
        {
            m_wdUsercktdir = value;
        }
    }

    /// <summary>
    /// Gets or sets the m_wd env file.
    /// </summary>
    /// <value>The m_wd env file.</value>
    public string WdEnvFile
    {
        get
        {
            return m_wdEnvFile;
        }

        set
        {
            m_wdEnvFile = value;
        }
    }

    /// <summary>
    /// Extract path info from env file.
    /// </summary>
    /// <param name="srcFile">The source file.</param>
    private void ExtractPaths(Collection<string> srcFile)
    {
        // Lines are "KEY,value". Lines starting with "* " or "**", a lone "*", and empty lines are
        // skipped. A key with no value is ignored.
        for (int i = 0; i < srcFile.Count; i++)
        {
            string line = srcFile[i];
            if (!line.StartsWith("* ", StringComparison.Ordinal) &&
                !line.StartsWith("**", StringComparison.Ordinal) &&
                !line.Equals("*", StringComparison.Ordinal) &&
                line.Length != 0)
            {
                string[] fields = line.Split([','], StringSplitOptions.RemoveEmptyEntries);

                switch (fields.Length > 1 ? fields[0] : string.Empty)
                {
                    case "WD_CAT":
                        {
                            SetFilePath(fields[1], ref m_wdCat);
                            break;
                        }

                    case "WD_USERCKTDIR":
                        {
                            SetFilePath(fields[1], ref m_wdUsercktdir);
                            break;
                        }

                    case "WD_SLB":
                        {
                            SetFilePath(fields[1], ref m_wdSlb);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Sets the path to result by the input path.
    /// </summary>
    /// <param name="path">The input path.</param>
    /// <param name="result">The output result.</param>
    private void SetFilePath(string path, ref string result)
    {
        // The field is cleared first, so a later line with the same key replaces the earlier
        // value.
        result = string.Empty;
        GetEnvValue(path, ref result);
    }

    /// <summary>
    /// Gets the env value.
    /// </summary>
    /// <param name="path">The input path.</param>
    /// <param name="envPath">The output env path.</param>
    /// <returns>True or false.</returns>
    private bool GetEnvValue(string path, ref string envPath)
    {
        // Each %NAME% token is looked up in the selected product paths, and the values are
        // combined in order. The text after the last '%', minus its first character (normally a
        // separator), is appended. Example: "%A%/x" becomes value(A)\x in lower case.
        path = path.Replace("/", "\\");

        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        string fullPath = string.Empty;
        int postion1 = path.IndexOf("%", StringComparison.Ordinal);

        int postion2 = -1;

        if (postion1 > -1)
        {
            string tempPath = path;
            while (postion1 > -1)
            {
                postion1 = tempPath.IndexOf("%", StringComparison.Ordinal);

                if (postion1 == -1 || postion1 + 1 >= tempPath.Length)
                {
                    break;
                }

                tempPath = tempPath.Substring(postion1 + 1);
                postion2 = tempPath.IndexOf("%", StringComparison.Ordinal);

                if (postion2 == -1)
                {
                    break;
                }

                // The key keeps both '%' marks. An unknown key throws from the dictionary indexer.
                string keyString = "%" + tempPath[..(postion2 + 1)];
                if (MigrationSettings.Instance.SelectedProductPaths.Count > 0)
                {
                    string valueString = MigrationSettings.Instance.SelectedProductPaths[keyString];
                    fullPath = Path.Combine(fullPath, valueString).ToLower(CultureInfo.CurrentCulture);
                }

                postion1 = postion2;
                if (postion1 + 1 >= tempPath.Length)
                {
                    break;
                }

                tempPath = tempPath.Substring(postion1 + 1);
            }

            int lastPostion = path.LastIndexOf("%", StringComparison.Ordinal);
            // When nothing follows the last '%' except one character, the resolved values alone
            // are used.
            if (lastPostion + 2 < path.Length)
            {
                string lastPath = path[(lastPostion + 2)..];
                path = Path.Combine(fullPath, lastPath).ToLower(CultureInfo.CurrentCulture);
            }
            else if (fullPath.Length != 0)
            {
                path = fullPath;
            }
        }

        envPath = path;

        // The stored path always ends with '\', so callers can append file names directly.
        if (!envPath.EndsWith(@"\", StringComparison.Ordinal))
        {
            envPath += @"\";
        }

        return true;
    }
}
