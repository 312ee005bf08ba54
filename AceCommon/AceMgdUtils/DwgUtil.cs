/*
 * Finds the product's kind of a drawing object through the active project's database, and closes
 * the active drawing without saving. GetAceObjectType looks the object up by its drawing path and
 * handle. It tries component occurrences first, then terminal occurrences. KindOf turns the stored
 * occurrence kind into an EntityType.
 */
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Data;

namespace AceMgdUtils
{
    /// <summary>The product's kinds of drawing objects.</summary>
    public enum EntityType
    {
        None = 0,
        Wire = 1,
        SchematicParent = 2,
        PanelComponent = 3,
        SchematicChild = 4,
        Symbol = 5,
        SchematicTerminal = 8,
        PanelTerminal = 14
    }

    public static class DwgUtil
    {
        /// <summary>Closes the active drawing without saving it.</summary>
        public static void CloseCurDoc()
        {
            Document document = Application.DocumentManager.MdiActiveDocument;
            if (document != null)
                document.CloseAndDiscard();
        }

        /// <summary>
        /// The kind of a drawing object, as the active project's database records its occurrence
        /// (by its drawing and handle); None for an object that is not a component's.
        /// </summary>
        public static EntityType GetAceObjectType(ObjectId id)
        {
            if (id.IsNull)
                return EntityType.None;
            // The data is opened afresh on each call. It is null when no project is active or its
            // .mdb is missing.
            IProjectDataAPI data = ProjectDataManager.CreateFromMdb(ProjectUtil.GetActiveProjectDbFileName());
            if (data == null)
                return EntityType.None;
            try
            {
                // Index -1 makes the lookup match the drawing by path, taken from the object's
                // database file name.
                var occId = new OccID(id.Database.Filename, id.Handle.ToString(), -1);
                Collection<ComponentOcc> occs = data.getRelatedComponentOccs(OccType.ALLCOMPS, occId, false, false, null);
                // The stored handle is normalised before comparing, so "00a1" gives "A1" to match
                // Handle.ToString().
                foreach (ComponentOcc occ in occs)
                    if (OccID.ToHexEntityHandle(occ.ID.EntityHandle) == id.Handle.ToString())
                        return KindOf(occ.OccurrenceType);
                // Terminals are never among the related occurrences, so they reach this step. With
                // None, only the named terminal is returned, always first.
                Collection<TerminalOcc> terminals = data.getTerminalOccsForSameTerminal(OccType.None, occId, null);
                return terminals.Count > 0 ? KindOf(terminals[0].OccurrenceType) : EntityType.None;
            }
            finally
            {
                // This runs on every path, including exceptions.
                ProjectDataManager.Remove(data);
            }
        }

        private static EntityType KindOf(OccType kind)
        {
            // Only single kinds map. Combined flags and kinds such as ROUTING_HARNESS give None.
            switch (kind)
            {
                case OccType.Schematic: return EntityType.SchematicParent;
                case OccType.Panel: return EntityType.PanelComponent;
                case OccType.Child: return EntityType.SchematicChild;
                case OccType.Symbol: return EntityType.Symbol;
                case OccType.TerminalSchematic: return EntityType.SchematicTerminal;
                case OccType.Terminal: return EntityType.PanelTerminal;
                default: return EntityType.None;
            }
        }
    }
}
