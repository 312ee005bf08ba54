/*
 * Checks the content of a footprint drawing, each check reading the open database through the
 * caller's transaction and returning true when the drawing passes. A check collects the offending
 * layer, block or attribute tag names and hands them to Fail, which formats the resource text with
 * the drawing's file name and that list, logs it as an error and returns false. The entity checks
 * see only the model space contents, through ModelSpaceIds and AttributeDefinitions.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Resources = Autodesk.Electrical.Eclass.Localizable.Properties.Resources;

namespace Autodesk.Electrical.Eclass.ValidationRealDWG
{
    /// <summary>
    /// The checks of a footprint drawing's content: its layers, blocks, entities and attribute
    /// definitions. Each gives false with its error text when the drawing breaks it.
    /// </summary>
    public static partial class ValidateDWG
    {
        private const string DefaultLayer = "0";

        /// <summary>A footprint is drawn on layer 0 alone.</summary>
        private static bool CheckDWGExtraLayer(string filePath, Database db, Transaction tr, out string errors)
        {
            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            var extra = new List<string>();
            foreach (ObjectId id in layers)
            {
                var layer = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                // Layer 0 is compared without case; every other layer is reported by name,
                // whatever it holds.
                if (!layer.Name.Equals(DefaultLayer, StringComparison.OrdinalIgnoreCase))
                    extra.Add(layer.Name);
            }
            return Fail(extra.Count > 0, Resources.VALIDATION_REPORT_DWG_ERRORS_EXTRA_LAYER_FORMAT, filePath, string.Join(", ", extra), out errors);
        }

        /// <summary>A wire number attribute lies outside the footprint's geometry, where wires connect.</summary>
        private static bool CheckDWGWireAnnoAttributes(Database db, string filePath, Transaction tr, out string errors)
        {
            var entities = ModelSpaceIds(db, tr);
            var crossed = new List<string>();
            foreach (ObjectId wireId in entities)
            {
                // Only attribute definitions with a non-empty CheckAttributes result for the wire
                // tags are tested; every other entity is skipped as a candidate.
                if (!(tr.GetObject(wireId, OpenMode.ForRead) is AttributeDefinition attribute) ||
                    CheckAttributes(attribute, AttributeConstants.WireAttributesToCheck).Count == 0)
                    continue;
                // Each wire attribute is tested against every other model space entity except
                // attribute definitions, so the work grows with the square of the entity count.
                foreach (ObjectId otherId in entities)
                {
                    if (otherId.Equals(wireId) || tr.GetObject(otherId, OpenMode.ForRead) is AttributeDefinition)
                        continue;
                    // Both values must be true; a false return from IsCrossed counts as no
                    // crossing for that pair.
                    if (IsCrossed(otherId, wireId, tr, out bool isCrossed) && isCrossed)
                    {
                        crossed.Add(attribute.Tag);
                        // The break records each crossing attribute's tag once, however many
                        // entities it crosses.
                        break;
                    }
                }
            }
            return Fail(crossed.Count > 0, Resources.VALIDATION_REPORT_DWG_ERRORS_WIRE_ANNO_ATTRIBUTES_FORMAT, filePath, string.Join(", ", crossed), out errors);
        }

        /// <summary>No attribute tag is defined twice.</summary>
        private static bool CheckDWGDuplicateAttribute(string filePath, Database db, Transaction tr, out string errors)
        {
            // Tags are grouped with the default case-sensitive comparison, so "POS" and "pos" are
            // not duplicates; each duplicated tag is listed once.
            var duplicates = AttributeDefinitions(db, tr).GroupBy(a => a.Tag).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            return Fail(duplicates.Count > 0, Resources.VALIDATION_REPORT_DWG_ERRORS_DUPLICATE_ATTRIBUTE_FORMAT, filePath, string.Join(", ", duplicates), out errors);
        }

        /// <summary>A footprint holds no wipeout.</summary>
        private static bool CheckDWGWipeOut(string filePath, Database db, Transaction tr, out string errors)
        {
            bool found = ModelSpaceIds(db, tr).Any(id => tr.GetObject(id, OpenMode.ForRead) is Wipeout);
            // No details are passed, so the format's second argument is null.
            return Fail(found, Resources.VALIDATION_REPORT_DWG_ERRORS_WIPEOUT_FORMAT, filePath, null, out errors);
        }

        /// <summary>A footprint holds no point entity.</summary>
        private static bool CheckDWGPoint(string filePath, Database db, Transaction tr, out string errors)
        {
            bool found = ModelSpaceIds(db, tr).Any(id => tr.GetObject(id, OpenMode.ForRead) is DBPoint);
            return Fail(found, Resources.VALIDATION_REPORT_DWG_ERRORS_POINT_FORMAT, filePath, null, out errors);
        }

        /// <summary>A footprint defines no block of its own besides model and paper space.</summary>
        private static bool CheckDWGExtraBlocks(string filePath, Database db, Transaction tr, out string errors)
        {
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            var extra = new List<string>();
            foreach (ObjectId id in blocks)
            {
                var block = (BlockTableRecord)tr.GetObject(id, OpenMode.ForRead);
                // StartsWith also keeps layout blocks such as *Paper_Space0; any other name,
                // anonymous blocks included, is reported.
                if (!block.Name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) &&
                    !block.Name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase))
                    extra.Add(block.Name);
            }
            return Fail(extra.Count > 0, Resources.VALIDATION_REPORT_DWG_ERRORS_EXTRA_BLOCKS_FORMAT, filePath, string.Join(", ", extra), out errors);
        }

        /// <summary>True when an attribute definition of the drawing has one of the tags.</summary>
        private static bool CheckAttributes(Database db, Transaction tr, IEnumerable<string> tags)
        {
            // A non-empty result of the per-attribute overload counts as a match.
            return AttributeDefinitions(db, tr).Any(a => CheckAttributes(a, tags).Count > 0);
        }

        /// <summary>True when an attribute definition has a tag that is neither among the tags nor a panel key tag.</summary>
        private static bool CheckForUnknowAttribute(Database db, Transaction tr, IEnumerable<string> tags)
        {
            var known = tags.Concat(AttributeConstants.PanelWithAttKeyTags).ToList();
            // One definition matching none of the known tags is enough for true; a drawing without
            // attribute definitions gives false.
            return AttributeDefinitions(db, tr).Any(a => CheckAttributes(a, known).Count == 0);
        }

        private static List<ObjectId> ModelSpaceIds(Database db, Transaction tr)
        {
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            var modelSpace = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
            return modelSpace.Cast<ObjectId>().ToList();
        }

        private static List<AttributeDefinition> AttributeDefinitions(Database db, Transaction tr)
        {
            // Keeps the model space objects that are attribute definitions, in the record's order.
            return ModelSpaceIds(db, tr).Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().ToList();
        }

        /// <summary>
        /// Returns the inverse of failed so callers can use it as a pass flag; errors stays null on
        /// a pass, and on a fail {0} gets the bare file name and {1} the details.
        /// </summary>
        private static bool Fail(bool failed, string format, string filePath, string details, out string errors)
        {
            errors = null;
            if (!failed)
                return true;
            errors = string.Format(format, Path.GetFileName(filePath), details);
            Common.Logger.Error(errors);
            return false;
        }
    }
}
