/*
 * Turns a BMEcat file into ComponentInfo entries: ValidateXMLData parses the products, lists the
 * package's files once, and hands each product to ValidateProduct, which finds its category,
 * checks its properties, finds its footprint and part files and sets its status. Footprint
 * drawings are checked by ValidateDwg and remembered by full path in a static cache, which
 * PreValidateDWGFiles can fill ahead of time and later lookups reuse until ClearDwgValidationCache
 * empties it. Only collected errors make a component Incorrect; warnings alone leave it Correct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Common.Enums;
using Autodesk.Electrical.Eclass.Importer.Components;
using Autodesk.Electrical.Eclass.Importer.Models.DbEntities;
using Autodesk.Electrical.Eclass.Importer.Utils.ConfigHelpers;
using Autodesk.Electrical.Eclass.Importer.Utils.Creators;
using Autodesk.Electrical.Eclass.Localizable.Properties;
using Autodesk.Electrical.Eclass.ValidationRealDWG;

namespace Autodesk.Electrical.Eclass.Importer
{
    /// <summary>
    /// Validates an ECLASS package before import: its footprint drawings, and each BMEcat file's
    /// products, which become the file's components with their category, files and status.
    /// The files of a product are those of the package whose name (without -inch or -mm) is the
    /// product's SUPPLIER_PID: NAME.dwg or NAME-inch.dwg (inch footprint), NAME-mm.dwg (metric
    /// footprint), NAME.ipt or NAME.iam (3-D part).
    /// </summary>
    public static class ImportValidation
    {
        /// <summary>
        /// ValidateDwg checks a drawing whose name ends in -mm as metric and every other drawing as
        /// inch.
        /// </summary>
        private const string InchSuffix = "-inch";
        private const string MetricSuffix = "-mm";

        /// <summary>
        /// Shared by all callers and kept between validations; keys compare without case, so
        /// "C:\Pkg\A.dwg" and "c:\pkg\a.dwg" hit one entry.
        /// </summary>
        private static readonly Dictionary<string, (bool IsValid, string Warnings)> _dwgValidationCache =
            new Dictionary<string, (bool IsValid, string Warnings)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Checks every drawing under the folder (a "-mm" drawing as metric, any other as inch) and
        /// keeps each result by the drawing's full path; the progress gets the name of each.
        /// </summary>
        public static Dictionary<string, (bool IsValid, string Warnings)> PreValidateDWGFiles(string folderPath, Action<string> progress)
        {
            // A missing or empty folder adds nothing and returns the cache as it stands, with the
            // results of earlier calls.
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                return _dwgValidationCache;
            foreach (string dwgFile in Directory.GetFiles(folderPath, "*.dwg", SearchOption.AllDirectories))
            {
                string path = Path.GetFullPath(dwgFile);
                // A drawing already cached is neither reported to the progress nor checked again
                // until the cache is cleared.
                if (_dwgValidationCache.ContainsKey(path))
                    continue;
                progress?.Invoke(Path.GetFileName(path));
                _dwgValidationCache[path] = ValidateDwg(path);
            }
            return _dwgValidationCache;
        }

        public static void ClearDwgValidationCache()
        {
            _dwgValidationCache.Clear();
        }

        /// <summary>
        /// Reads the BMEcat file's products into its components. False when the file can't be read
        /// as BMEcat (its Errors say why) or the validation is canceled.
        /// </summary>
        public static bool ValidateXMLData(EclassFileInfo file, CancellationToken cancelToken, bool isInventorInstalled,
            Dictionary<string, (bool IsValid, string Warnings)> dwgCache, SynchronizationContext uiContext = null)
        {
            // Reset first, so a parse failure or a cancel leaves IsXMLValid false; after a cancel
            // the components validated so far stay in the list.
            file.Components.Clear();
            file.IsXMLValid = false;
            List<Models.Parsing.BMEcatProduct> products;
            try
            {
                products = BMEcatParser.Parse(file.FilePath).ToList();
            }
            catch (EclassImportException ex) when (ex.ErrorCode == ImportErrorCode.ParseFailure || ex.ErrorCode == ImportErrorCode.ParseFileNotFound)
            {
                // The inner exception's message is preferred; without one, the exception's own
                // message is used.
                file.Errors = ex.InnerException?.Message ?? ex.Message;
                Logger.Error(ex, $"Unable to parse {file.FilePath}");
                return false;
            }

            // Every file in the BMEcat file's folder and its subfolders is listed once and
            // searched for each product's footprint and part files.
            string[] packageFiles = Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(file.FilePath)), "*.*", SearchOption.AllDirectories);
            foreach (var product in products)
            {
                if (cancelToken.IsCancellationRequested)
                    return false;
                // Without a cache from the caller, the static one is used, so the results of
                // PreValidateDWGFiles are reused.
                file.Components.Add(ValidateProduct(file, product, packageFiles, isInventorInstalled, dwgCache ?? _dwgValidationCache));
            }

            file.IsXMLValid = true;
            return true;
        }

        private static ComponentInfo ValidateProduct(EclassFileInfo file, Models.Parsing.BMEcatProduct product, string[] packageFiles, bool isInventorInstalled,
            Dictionary<string, (bool IsValid, string Warnings)> dwgCache)
        {
            string version = product.FeatureSystem.FeatureSystemName;
            var errors = new StringBuilder();
            var warnings = new StringBuilder();
            // The group ID is looked up with the product's feature system name, e.g. ECLASS-13.0;
            // without a category the properties are not checked.
            XmlCategory category = EclassMappings.GetCategoryFromGroupID(product.FeatureSystem.FeatureGroupID, version);
            var entity = new ACADeCatalogEntity();
            if (category == null)
            {
                errors.AppendLine(string.Format(Resources.VALIDATION_REPORT_NO_CATEGORY_FORMAT, product.SupplierPID, product.FeatureSystem.FeatureGroupID));
            }
            else if (!entity.ValidateProperties(product, category, out StringBuilder propertyErrors, out StringBuilder propertyWarnings))
            {
                errors.Append(propertyErrors);
                warnings.Append(propertyWarnings);
            }
            else
            {
                warnings.Append(propertyWarnings);
            }

            // An empty Catalog becomes null, and Category is empty rather than null when no
            // category was found.
            var component = new ComponentInfo(product.SupplierPID, string.IsNullOrEmpty(entity.Catalog) ? null : entity.Catalog, version, file)
            {
                Category = category?.CategoryName ?? string.Empty
            };

            // NAME-inch.dwg is preferred over NAME.dwg: with both ABC.dwg and ABC-inch.dwg in the
            // package, product ABC gets ABC-inch.dwg as its inch footprint.
            string inch = FindFile(packageFiles, product.SupplierPID, InchSuffix + ".dwg") ?? FindFile(packageFiles, product.SupplierPID, ".dwg");
            string metric = FindFile(packageFiles, product.SupplierPID, MetricSuffix + ".dwg");
            component.FootprintPath = inch;
            component.FootprintPath_mm = metric;
            if (inch != null)
            {
                var (valid, dwgErrors) = Lookup(dwgCache, inch);
                component.FootprintValidationStatus = valid ? ValidationStatus.Correct : ValidationStatus.Incorrect;
                component.FootprintFileErrors = dwgErrors;
            }
            if (metric != null)
            {
                var (valid, dwgErrors) = Lookup(dwgCache, metric);
                // The extents comparison runs only when the metric drawing passed on its own and
                // an inch drawing exists; its error then replaces the metric drawing's text.
                if (valid && inch != null && !ValidateDWG.CheckforFileExtents(inch, metric, out string extentError))
                {
                    valid = false;
                    dwgErrors = extentError;
                }
                component.FootprintMmValidationStatus = valid ? ValidationStatus.Correct : ValidationStatus.Incorrect;
                component.FootprintMmFileErrors = dwgErrors;
            }
            // One error line covers either footprint failing, while each drawing's own text stays
            // in the component's footprint error fields.
            if (component.FootprintValidationStatus == ValidationStatus.Incorrect || component.FootprintMmValidationStatus == ValidationStatus.Incorrect)
                errors.AppendLine(string.Format(Resources.VALIDATION_REPORT_FOOTPRINT_INVALID_FORMAT, product.SupplierPID));

            // Without the 3-D modeller there is no part library to copy a part file into.
            if (isInventorInstalled)
                component.PartFilePath = FindFile(packageFiles, product.SupplierPID, ".ipt") ?? FindFile(packageFiles, product.SupplierPID, ".iam");
            if (component.PartFilePath != null)
                component.PartValidationStatus = ValidationStatus.Correct;

            // Trailing newlines from AppendLine are trimmed; only errors decide the status.
            component.Errors = errors.Length > 0 ? errors.ToString().TrimEnd() : null;
            component.Warnings = warnings.Length > 0 ? warnings.ToString().TrimEnd() : null;
            component.Status = errors.Length > 0 ? ValidationStatus.Incorrect : ValidationStatus.Correct;
            Logger.Info($"Component {product.SupplierPID} validated: {component.Status}");
            return component;
        }

        private static (bool IsValid, string Warnings) Lookup(Dictionary<string, (bool IsValid, string Warnings)> dwgCache, string path)
        {
            // On a miss the drawing is validated and stored, so each path is checked at most once
            // per cache.
            if (!dwgCache.TryGetValue(path, out var result))
                dwgCache[path] = result = ValidateDwg(path);
            return result;
        }

        private static (bool IsValid, string Warnings) ValidateDwg(string path)
        {
            // Units come from the name alone: "ABC-mm.dwg" is checked as metric, "ABC.dwg" and
            // "ABC-inch.dwg" as inch.
            bool isMetric = Path.GetFileNameWithoutExtension(path).EndsWith(MetricSuffix, StringComparison.OrdinalIgnoreCase);
            try
            {
                bool valid = ValidateDWG.ValidateDWGfile(path, isMetric, out string errors);
                return (valid, errors?.TrimEnd());
            }
            catch (Exception ex)
            {
                // Any exception from the drawing check counts as an invalid drawing with the
                // exception's message as its text, so one drawing does not stop the validation.
                Logger.Error(ex, $"Unable to validate drawing {path}");
                return (false, ex.Message);
            }
        }

        /// <summary>The package's file named NAME + ending, the name compared without case.</summary>
        private static string FindFile(string[] packageFiles, string name, string ending)
        {
            // A product without SUPPLIER_PID matches no file.
            if (string.IsNullOrEmpty(name))
                return null;
            // When several subfolders hold a file of that name, the first in the listing is taken.
            return packageFiles.FirstOrDefault(f => Path.GetFileName(f).Equals(name + ending, StringComparison.OrdinalIgnoreCase));
        }
    }
}
