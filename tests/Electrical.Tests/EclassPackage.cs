using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using AccessEngine;
using Microsoft.Win32;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Electrical.Tests
{
    /// <summary>
    /// The folders of the ECLASS importer, as the product's registry values name them (set before
    /// the host loads the importer), with its catalog and footprint databases; and ECLASS packages:
    /// a BMEcat 2005 file with footprint drawings and 3-D parts.
    /// </summary>
    internal static class EclassPackage
    {
        public const string Key = @"Software\Ace\Eclass";

        public static readonly string Root = Path.Combine(Path.GetTempPath(), "electrical-tests", "eclass-" + Guid.NewGuid().ToString("N"));

        public static string Documents => Path.Combine(Root, "docs");
        public static string Libs => Path.Combine(Root, "public", "Libs");
        public static string Catalogs => Path.Combine(Documents, "AeData", "en-US", "Catalogs");
        public static string CatalogDb => Path.Combine(Catalogs, "default_cat.mdb");
        public static string FootprintDb => Path.Combine(Catalogs, "footprint_lookup.mdb");

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LayFolders()
        {
            Directory.CreateDirectory(Catalogs);
            Directory.CreateDirectory(Libs);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                key.SetValue("RoamingUserMyDocsAcadeFolder", Documents);
                key.SetValue("LastLaunchedLanguage", "en-US");
                key.SetValue("SharedSymbol", 1);
                key.SetValue("PublicAeLibsFolder", Path.Combine(Root, "public"));
            }
        }

        /// <summary>New databases: the catalog with a CB table, the footprint database with none.</summary>
        public static void NewDatabases()
        {
            AccessDatabase catalog = AccessDatabase.Create(CatalogDb);
            DataTable cb = catalog.Data.Tables.Add("CB");
            foreach (string column in new[] { "CATALOG", "MANUFACTURER", "DESCRIPTION", "RATING", "TEXTVALUE", "SYMBOL3D", "ASSEMBLYCODE" })
                cb.Columns.Add(column, typeof(string));
            cb.Columns["CATALOG"].MaxLength = 20;
            catalog.Save();
            AccessDatabase.Create(FootprintDb);
            if (Directory.Exists(Path.Combine(Documents, "Eclass")))
                Directory.Delete(Path.Combine(Documents, "Eclass"), true);
        }

        public static string Feature(string itemCode, string value)
        {
            return "<FEATURE><FTEMPLATE><FT_ID>0173-1#02-" + itemCode + "#001</FT_ID></FTEMPLATE><FVALUE>" + value + "</FVALUE></FEATURE>";
        }

        /// <summary>A PRODUCT of group 27141901 (a circuit breaker) with the features.</summary>
        public static string Product(string supplierPid, string description, params string[] features)
        {
            return "<PRODUCT><SUPPLIER_PID>" + supplierPid + "</SUPPLIER_PID>" +
                "<PRODUCT_DETAILS><DESCRIPTION_SHORT lang=\"eng\">" + description + "</DESCRIPTION_SHORT>" +
                "<DESCRIPTION_SHORT lang=\"deu\">Anderes</DESCRIPTION_SHORT></PRODUCT_DETAILS>" +
                "<PRODUCT_FEATURES><REFERENCE_FEATURE_SYSTEM_NAME>ECLASS-13.0</REFERENCE_FEATURE_SYSTEM_NAME>" +
                "<REFERENCE_FEATURE_GROUP_ID>27141901</REFERENCE_FEATURE_GROUP_ID>" + string.Concat(features) +
                "</PRODUCT_FEATURES></PRODUCT>";
        }

        public static string BMEcat(params string[] products)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<BMECAT version=\"2005\" xmlns=\"http://www.bmecat.org/bmecat/2005\">" +
                "<HEADER><CATALOG><LANGUAGE>eng</LANGUAGE></CATALOG></HEADER><T_NEW_CATALOG>" + string.Concat(products) + "</T_NEW_CATALOG></BMECAT>";
        }

        /// <summary>A footprint drawing of the host stand-in: a w by h outline with the panel attributes.</summary>
        public static string Drawing(double w, double h, params string[] extra)
        {
            Func<double, string> f = v => v.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return string.Join("\n", new[]
            {
                "$ACADVER AC1032", "$SAVEDBY CadHost", "$INSBASE 0,0", "$INSUNITS 0",
                "LINE 0 0,0 " + f(w) + ",0", "LINE 0 " + f(w) + ",0 " + f(w) + "," + f(h),
                "ATTDEF 0 P_TAG1 " + f(w / 2) + "," + f(h / 2), "ATTDEF 0 COLOR " + f(w / 4) + "," + f(h / 4)
            }.Concat(extra));
        }

        /// <summary>
        /// A package folder: products.xml with products P1 (all mandatory properties) and P2 (no
        /// manufacturer), P1's inch and metric footprints and its 3-D part; zipped when asked.
        /// Gives the folder or the zip file.
        /// </summary>
        public static string Lay(bool zipped)
        {
            string folder = Path.Combine(HostSession.NewFolder(), "package");
            Directory.CreateDirectory(Path.Combine(folder, "drawings"));
            File.WriteAllText(Path.Combine(folder, "products.xml"), BMEcat(
                Product("P1", "Breaker 16 A", Feature("AAO676", "MCB-16"), Feature("AAO677", "Acme Corp"), Feature("AAW338", "16 A")),
                Product("P2", "Breaker 32 A", Feature("AAO676", "MCB-32"), Feature("AAW338", "32 A"))));
            File.WriteAllText(Path.Combine(folder, "drawings", "P1-inch.dwg"), Drawing(2, 1));
            File.WriteAllText(Path.Combine(folder, "drawings", "P1-mm.dwg"), Drawing(50.8, 25.4));
            File.WriteAllText(Path.Combine(folder, "P1.ipt"), "part");
            if (!zipped)
                return folder;
            string zip = folder + ".zip";
            ZipFile.CreateFromDirectory(folder, zip);
            Directory.Delete(folder, true);
            return zip;
        }
    }
}
