/*
 * Validates a single DWG file against a set of content rules, and compares the drawing widths of
 * an imperial file and a metric file. ValidateDWGfile reads the drawing into a side database and
 * makes it the host working database while it runs. It runs each check in a fixed order inside one
 * read transaction and collects every failure message into one line-separated string.
 * CheckforFileExtents reads both files' extents through GetDWGExtent. Both paths restore the
 * previous working database in a finally block, so the host keeps its working database even when
 * reading the file throws.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Text;
using DatabaseServicesTextHorizontalMode = Autodesk.AutoCAD.DatabaseServices.TextHorizontalMode;
using DatabaseServicesTextVerticalMode = Autodesk.AutoCAD.DatabaseServices.TextVerticalMode;

namespace Autodesk.Electrical.Eclass.ValidationRealDWG
{
    public static partial class ValidateDWG
    {
    
        /// <summary>
        /// Returns true with errors left null when the file exists and every check passes.
        /// Otherwise it returns false: errors holds one line per failed check, or only the
        /// not-found message when the file is missing. Exceptions from reading the file are not
        /// caught here; they propagate to the caller after the working database is restored.
        /// </summary>
        public static bool ValidateDWGfile(string filePath, bool isMetric , out string errors)
        {
            var result = true;
            errors = null;
            if (!File.Exists(filePath))
            {
                errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_FILE_NOT_FOUND_FORMAT, filePath);
                Common.Logger.Error(errors);
                return false;
            }

            var sb = new StringBuilder();

            // Store the original WorkingDatabase to restore later
            Database originalWorkingDb = HostApplicationServices.WorkingDatabase;

            Common.Logger.Info($"DWG Validation: Temporarily setting WorkingDatabase for file: {filePath}");

            // Database(false, true) creates an empty database with no default drawing content and
            // no associated document, which ReadDwgFile then fills.
            using (var db = new Database(false, true))
            {
                try
                {
                    // Opens the file with read sharing, allows code page conversion and passes an
                    // empty password.
                    db.ReadDwgFile(filePath, FileShare.Read, true, string.Empty);
                    // Temporarily set this database as the WorkingDatabase
                    HostApplicationServices.WorkingDatabase = db;

                    // The checks that take tr share this transaction, and it is disposed without
                    // Commit, so nothing read through it is written back.
                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        // Checks run independently: a failure in one does not stop the later ones,
                        // so the report lists every failed rule at once.
                        if (!CheckFileCompatibility(filePath, db, out string checkFlieCompatibilityErrorMessage))
                        {
                            sb.AppendLine(checkFlieCompatibilityErrorMessage);
                        }

                        if (!CheckDWGExtraLayer(filePath, db, tr,out string checkDWGExtraLayerErrorMessage))
                        {
                            sb.AppendLine(checkDWGExtraLayerErrorMessage);
                        }

                        if (!CheckDWGBlockUnits(filePath, db, out string checkDWGBlockUnitsErrorMessage))
                        {
                            sb.AppendLine(checkDWGBlockUnitsErrorMessage);
                        }

                        if (!CheckDWGBlockExtensions(filePath, db, isMetric, out string checkDWGBlockExtensionsErrorMessage))
                        {
                            sb.AppendLine(checkDWGBlockExtensionsErrorMessage);
                        }

                        if (!CheckDWGInsertionPoint(filePath, db, isMetric, out string checkDwgInsertionPointErrorMessage))
                        {
                            sb.AppendLine(checkDwgInsertionPointErrorMessage);
                        }

                        if (!CheckDWGBlockAttributes(filePath, db, tr, out string checkDWGBlockAttributesErrorMessage))
                        {
                            sb.AppendLine(checkDWGBlockAttributesErrorMessage);
                        }

                        if (!CheckDWGWireAnnoAttributes(db, filePath, tr, out string checkDWGWireAnnoAttributesErrorMessage))
                        {
                            sb.AppendLine(checkDWGWireAnnoAttributesErrorMessage);
                        }

                        if (!CheckDWGDuplicateAttribute(filePath, db, tr, out string checkDWGDuplicateAttributeErrorMessage))
                        {
                            sb.AppendLine(checkDWGDuplicateAttributeErrorMessage);
                        }

                        if (!CheckDWGWipeOut(filePath, db, tr, out string checkDWGWipeOutErrorMessage))
                        {
                            sb.AppendLine(checkDWGWipeOutErrorMessage);
                        }

                        if (!CheckDWGPoint(filePath, db, tr, out string checkDWGPointErrorMessage))
                        {
                            sb.AppendLine(checkDWGPointErrorMessage);
                        }

                        if (!CheckDWGExtraBlocks(filePath, db, tr, out string checkDWGExtraBlocksErrorMessage))
                        {
                            sb.AppendLine(checkDWGExtraBlocksErrorMessage);
                        }

                        // Any appended line marks the file as failed; AppendLine ends each message
                        // with a line break.
                        if (sb.Length > 0)
                        {
                            errors = sb.ToString();
                            result = false;
                        }
                    }
                }
                finally
                {
                    // Always restore the original WorkingDatabase, even if an exception occurs
                    HostApplicationServices.WorkingDatabase = originalWorkingDb;
                    Common.Logger.Info($"DWG Validation: Restored original WorkingDatabase for file: {filePath}");
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the X extent of an imperial drawing, converted from inches to millimetres, with
        /// the X extent of a metric drawing. Example: an imperial width of 10 becomes 254 mm. A
        /// metric width of 253 gives a difference of 1 and passes, while 250 gives 4 and fails. The
        /// Y difference is computed and logged but does not affect the result.
        /// </summary>
        public static bool CheckforFileExtents(string filePathImperial, string filePathMetric, out string error)
        {
            // Get extents for Imperial file (values are always in inches)
            GetDWGExtent(filePathImperial, out double impExtX, out double impExtY);

            // Get extents for Metric file
            GetDWGExtent(filePathMetric, out double metExtX, out double metExtY);

            if (impExtX >= 0 && impExtY >= 0 && metExtX >= 0 && metExtY >= 0)
            {
                // Convert imperial extents (inches) to millimeters
                double impExtXInMm = impExtX * 25.4;
                double impExtYInMm = impExtY * 25.4;

                // Calculate absolute differences between converted imperial and metric extents
                double xDiff = Math.Abs(impExtXInMm - metExtX);
                double yDiff = Math.Abs(impExtYInMm - metExtY);

                // Check if extent ratios remain the same (2 mm tolerance for X)
                double xTolerance = 2.0;

                if (xDiff > xTolerance) 
                {

                    Common.Logger.Info($"Extent mismatch detected:");
                    Common.Logger.Info($"  Imperial file: {Path.GetFileName(filePathImperial)} - X: {impExtX:F3}, Y: {impExtY:F3}");
                    Common.Logger.Info($"  Metric file: {Path.GetFileName(filePathMetric)} - X: {metExtX:F3}, Y: {metExtY:F3}");
                    Common.Logger.Info($"  Imperial converted to mm - X: {impExtXInMm:F3}, Y: {impExtYInMm:F3}");
                    Common.Logger.Info($"  Extent differences - X: {xDiff:F3}, Y: {yDiff:F3} (tolerance: 2.0 for X)");
                    error = Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_WRONG_FILE_EXTENT_RATIO;
                    return false; // Extent ratios are different
                }
            }
            // Reached when the widths agree within tolerance or when the non-negative guard is not
            // met; either way error is empty and the result is true.
            error = string.Empty;
            return true; // Extent ratios remain the same
        }

        /// <summary>
        /// Reads a DWG into a side database only to take its Extmin and Extmax and return the
        /// absolute width and height. Example: Extmin (2,1) and Extmax (12,6) give 10 and 5. The
        /// working database is swapped and restored the same way as in ValidateDWGfile.
        /// </summary>
        private static bool GetDWGExtent(string filePath, out double extX, out double extY)
        {
            // Store the original WorkingDatabase to restore later
            Database originalWorkingDb = HostApplicationServices.WorkingDatabase;

            Common.Logger.Info($"DWG Extent: Temporarily setting WorkingDatabase for file: {filePath}");

            using (var db = new Database(false, true))
            {
                try
                {
                    db.ReadDwgFile(filePath, FileShare.Read, true, string.Empty);
                    // Temporarily set this database as the WorkingDatabase
                    HostApplicationServices.WorkingDatabase = db;

                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        Point3d extMax = db.Extmax;
                        Point3d extMin = db.Extmin;
                        extX = Math.Abs(extMax.X - extMin.X);
                        extY = Math.Abs(extMax.Y - extMin.Y);
                    }
                }
                finally
                {
                    HostApplicationServices.WorkingDatabase = originalWorkingDb; // Restore original WorkingDatabase
                    Common.Logger.Info($"DWG Extent: Restored original WorkingDatabase for file: {filePath}");
                }
            }

            return true;
        }

        /// <summary>
        /// The tag-strip branch is tried first, and the panel-key branch only when that first call
        /// returns false, so a drawing that would match both is judged by the terminal rules. In
        /// each branch, a false result for the expected-tag list sets that branch's message. A true
        /// result from CheckForUnknowAttribute then adds the unknown-attribute message. When
        /// neither branch applies, the method returns true with an empty message.
        /// </summary>
        private static bool CheckDWGBlockAttributes(string filePath, Database db, Transaction tr, out string errors)
        {
            var result = true;

            errors = string.Empty;

            if (CheckAttributes(db, tr, new List<string> { AttributeConstants.TagStrip }))
            {
                if (!CheckAttributes(db, tr,
                        AttributeConstants.KnownPanelTermAttTags))
                {
                    errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_MISSING_ATTRIBUTES_FORMAT,
                        Path.GetFileName(filePath));
                    Common.Logger.Error(errors);
                    result = false;
                }

                if (CheckForUnknowAttribute(db, tr,
                        AttributeConstants.AttributesToCheck))
                {
                    var logError = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_UNKNOWN_ATTRIBUTES_FORMAT,
                        Path.GetFileName(filePath));
                    // Joins the unknown-attribute message to any message already set, and skips it
                    // if the same text is already present.
                    errors = string.IsNullOrEmpty(errors) ? logError : errors.Contains(logError) ? errors : errors + logError;
                    Common.Logger.Error(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_UNKNOWN_ATTRIBUTES_FORMAT,
                        Path.GetFileName(filePath)));
                    result = false;
                }
            }
            else if (CheckAttributes(db, tr, AttributeConstants.PanelWithAttKeyTags))
            {
                if (!CheckAttributes(db, tr,
                        AttributeConstants.KnownPanelAttTags))
                {
                    errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORTS_DWG_ERRORS_UNKNOWN_TAGS_FORMAT,
                        Path.GetFileName(filePath));
                    Common.Logger.Error(errors);
                    result = false;
                }

                if (CheckForUnknowAttribute(db, tr,
                        AttributeConstants.AttributesToCheck))
                {
                    var logError = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_UNKNOWN_ATTRIBUTES_FORMAT,
                        Path.GetFileName(filePath));
                    errors = string.IsNullOrEmpty(errors) ? logError : errors.Contains(logError) ? errors : errors + logError;
                    Common.Logger.Error(string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_UNKNOWN_ATTRIBUTES_FORMAT,
                        Path.GetFileName(filePath)));
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a set with at most one tag: the first entry in tags that equals definition.Tag
        /// under ordinal, case-sensitive comparison, or an empty set. Example: a definition tagged
        /// LOC, checked against KnownPanelTermAttTags, yields {LOC}; a definition tagged loc yields
        /// an empty set.
        /// </summary>
        private static HashSet<string> CheckAttributes(AttributeDefinition definition, IEnumerable<string> tags)
        {
            var foundTags = new HashSet<string>();
            foreach (var tag in tags)
            {
                if (definition.Tag.Equals(tag))
                {
                    foundTags.Add(tag);
                    break;
                }
            }

            return foundTags;
        }

        /// <summary>
        /// Accepts the base point when its X and Y lie within the drawing extents widened on every
        /// side by one eighth of an inch: 0.125 in imperial units or 3.175 mm in metric; Z is
        /// ignored. Example: imperial extents (0,0) to (10,5) become (-0.125,-0.125) to
        /// (10.125,5.125), so a base point at (10.1,0) passes and one at (10.2,0) fails.
        /// </summary>
        private static bool CheckDWGInsertionPoint(string filePath, Database db, bool isMetric,out string errors)
        {
          
            var tolerance = isMetric ? 3.175 : 0.125; 
            var extMin = db.Extmin;
            extMin = new Point3d(extMin.X - tolerance, extMin.Y - tolerance, 0);

            var extMax = db.Extmax;
            extMax = new Point3d(extMax.X + tolerance, extMax.Y + tolerance, 0);

            var insPoint = db.Insbase;

            if (insPoint.X < extMin.X || insPoint.Y < extMin.Y || insPoint.X > extMax.X || insPoint.Y > extMax.Y)
            {
                errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_INSERTION_POINTS_FORMAT,
                    Path.GetFileName(filePath));
                Common.Logger.Error(errors);
                return false;
            }

            errors = null;
            return true;
        }

        /// <summary>
        /// Fails when the upper extent corner exceeds 120 imperial or 3048 metric, the same length
        /// in inches and millimetres, on X or on Y. Only Extmax is compared, so the limit bounds
        /// coordinates from the origin rather than the drawing's width. Example: an imperial Extmax
        /// of (121,10) fails.
        /// </summary>
        private static bool CheckDWGBlockExtensions(string filePath, Database db, bool isMetric, out string errors)
        {
            var maxExtent = isMetric ? 3048: 120;
            var extMax = db.Extmax;

            if (extMax.X > maxExtent || extMax.Y > maxExtent)
            {
                errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_BLOCK_EXTENSION_FORMAT,
                    Path.GetFileName(filePath));
                Common.Logger.Error(errors);
                return false;
            }

            errors = null;
            return true;
        }

        /// <summary>
        /// Passes only when the drawing's insertion units are Undefined; any set unit, inches or
        /// millimetres included, is reported as an error.
        /// </summary>
        private static bool CheckDWGBlockUnits(string filePath, Database db, out string errors)
        {
            if (db.Insunits != UnitsValue.Undefined)
            {
                errors = string.Format(
                    Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERRORS_BLOCK_UNITS_FORMAT,
                    Path.GetFileName(filePath));
                Common.Logger.Error(errors);
                return false;
            }

            errors = null;
            return true;
        }

        /// <summary>
        /// The Autodesk-origin test runs first and returns early, so a file that fails both tests
        /// reports only the non-Autodesk message. Unlike the other checks, these failures are
        /// logged at Info level.
        /// </summary>
        private static bool CheckFileCompatibility(string filePath, Database db, out string errors)
        {
            if (!db.DwgFileWasSavedByAutodeskSoftware)
            {
                errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_NON_AUTODESK_FORMAT,
                    Path.GetFileName(filePath));
                Common.Logger.Info(errors);
                return false;
            }

            // Rejects files whose original format is older than AC1027, and also files whose raw
            // version value is 254.
            if (db.OriginalFileVersion < DwgVersion.AC1027 || (int)db.OriginalFileVersion == 254)
            {
                errors = string.Format(Localizable.Properties.Resources.VALIDATION_REPORT_DWG_ERROR_OLD_FORMAT,
                    Path.GetFileName(filePath));
                Common.Logger.Info(errors);
                return false;
            }
            errors = null;
            return true;
        }

        /// <summary>
        /// Returns false when either opened object is null. Otherwise it returns true and sets
        /// bIsTgtCrossed when one entity's geometric extents lie strictly inside the other's in X
        /// and Y. Touching edges do not count: a target spanning (0,0) to (5,5) inside a crossing
        /// box of (0,0) to (10,10) is not crossed, because its minimum X equals the box's. When
        /// both entities exist but neither contains the other, the result is true with
        /// bIsTgtCrossed false.
        /// </summary>
        private static bool IsCrossed(ObjectId crossEntId, ObjectId tgtObjId, Transaction tr, out bool bIsTgtCrossed)
        {
            bool bRetval = true;
            bIsTgtCrossed = false;
            var crossEnt = (Entity)tr.GetObject(crossEntId, OpenMode.ForRead);
            var tgtEnt = (Entity)tr.GetObject(tgtObjId, OpenMode.ForRead);
            if (crossEnt != null && tgtEnt != null)
            {
                var pts = new Point3dCollection();
                crossEnt.BoundingBoxIntersectWith(tgtEnt, Intersect.OnBothOperands, pts, new IntPtr(0), new IntPtr(0));
                var crossExt = crossEnt.GeometricExtents;
                var tgtExt = tgtEnt.GeometricExtents;

                // Check if tgt is inside cross
                if ((tgtExt.MinPoint.X > crossExt.MinPoint.X) && (tgtExt.MinPoint.Y > crossExt.MinPoint.Y) &&
                   (tgtExt.MaxPoint.X < crossExt.MaxPoint.X) && (tgtExt.MaxPoint.Y < crossExt.MaxPoint.Y))
                {
                    bIsTgtCrossed = true;
                    return true;
                }

                // Check if cross is inside tgt
                if ((crossExt.MinPoint.X > tgtExt.MinPoint.X) && (crossExt.MinPoint.Y > tgtExt.MinPoint.Y) &&
                   (crossExt.MaxPoint.X < tgtExt.MaxPoint.X) && (crossExt.MaxPoint.Y < tgtExt.MaxPoint.Y))
                {
                    bIsTgtCrossed = true;
                    return true;
                }
            }
            else
            {
                bRetval = false;
            }

            return bRetval;
        }
    }
}
