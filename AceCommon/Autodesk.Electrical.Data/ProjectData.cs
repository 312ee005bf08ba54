using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using AccessEngine;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.Data
{
    public enum ProjectOpMode
    {
        ReadWrite,
        ReadOnly
    }

    /// <summary>The project's data: its drawings, component occurrences, pins, terminals and wires.</summary>
    public interface IProjectDataAPI
    {
        ProjectOpMode OpMode { get; set; }

        /// <summary>Names the catalog databases by which the computed property *CATALOGCATEGORY is found.</summary>
        void initCategoryEvaluator(string catalogDbPath, string altCatalogDbPath);

        Collection<Drawing> getAllDrawings();

        /// <summary>The drawings' paths by their index in the project (from 1).</summary>
        Dictionary<int, string> getAllDrawingNames();

        /// <summary>The named properties of a drawing; null when the project has no such drawing.</summary>
        OrderedDictionary getDrawingProperties(OccID drawingId, Collection<string> propNames);

        /// <summary>
        /// Adds the occurrences of the given kinds in a drawing to the map, each under its
        /// component's tag (a Collection&lt;ComponentOcc&gt; a tag); false when there is no such drawing.
        /// </summary>
        bool getComponentOccs(OccID drawingId, OccType types, bool withPins, Collection<string> propNames, ref OrderedDictionary compOccsByTag);

        /// <summary>
        /// The occurrences of the given kinds of the component that the occurrence belongs to, in
        /// all drawings or in its own; empty when the occurrence is not a component's.
        /// </summary>
        Collection<ComponentOcc> getRelatedComponentOccs(OccType types, OccID occId, bool withPins, bool allDrawings, Collection<string> propNames);

        /// <summary>
        /// The terminal occurrence named, then the other occurrences of its terminal of the given
        /// kinds; empty when it names no terminal.
        /// </summary>
        Collection<TerminalOcc> getTerminalOccsForSameTerminal(OccType types, OccID occId, Collection<string> propNames);

        /// <summary>The wires of the project, between component pins, with their attributes.</summary>
        void getComponentOccConns(Collection<string> propNames, ref Collection<CompOccConn> connections);
    }

    /// <summary>Opens project databases as project data.</summary>
    public static class ProjectDataManager
    {
        private static readonly List<IProjectDataAPI> _open = new List<IProjectDataAPI>();

        /// <summary>The data of the project database at the path; null when it is missing or not a project database.</summary>
        public static IProjectDataAPI CreateFromMdb(string dbPath)
        {
            if (string.IsNullOrEmpty(dbPath) || !File.Exists(dbPath))
                return null;
            AccessDatabase database;
            try
            {
                database = AccessDatabase.Open(dbPath);
            }
            catch (InvalidDataException)
            {
                return null;
            }
            if (!database.Data.Tables.Contains(MdbProjectData.DrawingTable))
                return null;
            var data = new MdbProjectData(database);
            lock (_open)
                _open.Add(data);
            return data;
        }

        public static void Remove(IProjectDataAPI data)
        {
            lock (_open)
                _open.Remove(data);
        }
    }

    /// <summary>
    /// Project data read from the project database, whose tables are: DRAWINGS (DWGIX, DWGNAM and
    /// the drawing's properties such as IEC_INST, IEC_LOC); COMP, the component occurrences
    /// (DWGIX, HDL, OCCTYPE, GENTYPE, TAG, INST, LOC, TERM, LEVEL, ACCESSORY and the attributes
    /// CAT, MFG, ...); PINS (DWGIX, HDL, COMPHDL, TERM, TERMCODE, TERMDESC, ADDR); TERMLEVELS
    /// (TAG, INST, LOC, LEVEL, TERM, LABEL, PINL, PINR); WIRES (the attributes WIRENO, ..., and
    /// for each end FROM/TO: DWGIX, COMPHDL, PINHDL, TERM, DESC; CBLDWGIX, CBLHDL).
    /// </summary>
    internal sealed class MdbProjectData : IProjectDataAPI
    {
        internal const string DrawingTable = "DRAWINGS";
        private const string CatalogCategory = "*CATALOGCATEGORY";
        private static readonly string[] OccColumns = { "DWGIX", "HDL", "OCCTYPE", "GENTYPE", "TAG", "INST", "LOC", "TERM", "LEVEL", "ACCESSORY" };

        private readonly DataSet _data;
        private readonly List<string> _catalogs = new List<string>();
        private readonly Dictionary<ComponentTag, DataObject> _components = new Dictionary<ComponentTag, DataObject>();

        public MdbProjectData(AccessDatabase database)
        {
            _data = database.Data;
        }

        public ProjectOpMode OpMode { get; set; }

        public void initCategoryEvaluator(string catalogDbPath, string altCatalogDbPath)
        {
            _catalogs.Clear();
            foreach (string path in new[] { catalogDbPath, altCatalogDbPath })
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    _catalogs.Add(path);
        }

        public Collection<Drawing> getAllDrawings()
        {
            return new Collection<Drawing>(Rows(DrawingTable).Select(r => new Drawing(new OccID(Text(r, "DWGNAM"), null, Number(r, "DWGIX")))).ToList());
        }

        public Dictionary<int, string> getAllDrawingNames()
        {
            return Rows(DrawingTable).ToDictionary(r => Number(r, "DWGIX"), r => Text(r, "DWGNAM"));
        }

        public OrderedDictionary getDrawingProperties(OccID drawingId, Collection<string> propNames)
        {
            DataRow drawing = DrawingRow(drawingId);
            if (drawing == null)
                return null;
            var properties = new OrderedDictionary();
            foreach (string name in propNames)
                if (drawing.Table.Columns.Contains(name))
                    properties[name] = Text(drawing, name);
            return properties;
        }

        public bool getComponentOccs(OccID drawingId, OccType types, bool withPins, Collection<string> propNames, ref OrderedDictionary compOccsByTag)
        {
            DataRow drawing = DrawingRow(drawingId);
            if (drawing == null)
                return false;
            int index = Number(drawing, "DWGIX");
            foreach (DataRow row in Rows("COMP").Where(r => Number(r, "DWGIX") == index))
            {
                ComponentOcc occ = ReadOcc(row, withPins, propNames);
                if ((occ.OccurrenceType & types) == 0)
                    continue;
                if (compOccsByTag == null)
                    compOccsByTag = new OrderedDictionary();
                var occs = compOccsByTag[occ.Tag] as Collection<ComponentOcc>;
                if (occs == null)
                    compOccsByTag[occ.Tag] = occs = new Collection<ComponentOcc>();
                occs.Add(occ);
            }
            return true;
        }

        public Collection<ComponentOcc> getRelatedComponentOccs(OccType types, OccID occId, bool withPins, bool allDrawings, Collection<string> propNames)
        {
            var related = new Collection<ComponentOcc>();
            DataRow named = OccRow(occId);
            if (named == null)
                return related;
            ComponentTag tag = TagOf(named);
            foreach (DataRow row in Rows("COMP").Where(r => TagOf(r).Equals(tag) && (allDrawings || Number(r, "DWGIX") == Number(named, "DWGIX"))))
            {
                ComponentOcc occ = ReadOcc(row, withPins, propNames);
                if ((occ.OccurrenceType & types) != 0 && !(occ is TerminalOcc))
                    related.Add(occ);
            }
            return related;
        }

        public Collection<TerminalOcc> getTerminalOccsForSameTerminal(OccType types, OccID occId, Collection<string> propNames)
        {
            var terminals = new Collection<TerminalOcc>();
            DataRow named = OccRow(occId);
            if (named == null || !(ReadOcc(named, true, propNames) is TerminalOcc first))
                return terminals;
            terminals.Add(first);
            ComponentTag tag = TagOf(named);
            foreach (DataRow row in Rows("COMP").Where(r => r != named && TagOf(r).Equals(tag)))
                if (ReadOcc(row, true, propNames) is TerminalOcc other && (other.OccurrenceType & types) != 0)
                    terminals.Add(other);
            return terminals;
        }

        public void getComponentOccConns(Collection<string> propNames, ref Collection<CompOccConn> connections)
        {
            foreach (DataRow row in Rows("WIRES"))
            {
                var wire = new CompOccConn
                {
                    ConnPtAtStart = ReadEnd(row, "FROM"),
                    ConnPtAtEnd = ReadEnd(row, "TO"),
                    CableOccId = Text(row, "CBLHDL").Length > 0 ? new OccID(null, Text(row, "CBLHDL"), Number(row, "CBLDWGIX")) : null
                };
                foreach (DataColumn column in row.Table.Columns)
                    if (!column.ColumnName.StartsWith("FROM", StringComparison.Ordinal) && !column.ColumnName.StartsWith("TO", StringComparison.Ordinal)
                        && !column.ColumnName.StartsWith("CBL", StringComparison.Ordinal) || column.ColumnName == "CBL_WCLR")
                        wire.Attributes[column.ColumnName] = Text(row, column.ColumnName);
                if (connections == null)
                    connections = new Collection<CompOccConn>();
                connections.Add(wire);
            }
        }

        private CompOccConnPt ReadEnd(DataRow row, string end)
        {
            int drawing = Number(row, end + "DWGIX");
            return new CompOccConnPt
            {
                CompOccId = new OccID(null, Text(row, end + "COMPHDL"), drawing),
                PinOccId = new OccID(null, Text(row, end + "PINHDL"), drawing),
                Name = Text(row, end + "TERM"),
                Description = Text(row, end + "DESC")
            };
        }

        private ComponentOcc ReadOcc(DataRow row, bool withPins, Collection<string> propNames)
        {
            OccType kind;
            Enum.TryParse(Text(row, "OCCTYPE"), true, out kind);
            OccGenericType genericType;
            Enum.TryParse(Text(row, "GENTYPE"), true, out genericType);
            ComponentOcc occ = kind == OccType.TerminalSchematic ? new TerminalSchOcc { LevelIndex = Number(row, "LEVEL") }
                : kind == OccType.Terminal ? new TerminalPanelOcc() : new ComponentOcc();
            if (occ is TerminalOcc terminal)
                terminal.Number = Text(row, "TERM");
            int drawing = Number(row, "DWGIX");
            occ.ID = new OccID(DrawingPath(drawing), Text(row, "HDL"), drawing);
            occ.OccurrenceType = kind;
            occ.OccurrenceGenericType = genericType;
            occ.Tag = TagOf(row);
            foreach (DataColumn column in row.Table.Columns)
                if (!OccColumns.Contains(column.ColumnName))
                    occ.Attributes[column.ColumnName] = Text(row, column.ColumnName);
            if (propNames != null && propNames.Contains(CatalogCategory))
                occ.Attributes[CatalogCategory] = EvaluateCategory(Text(row, "MFG"), Text(row, "CAT"), Text(row, "ASSYCODE"));
            occ.Component = ComponentOf(occ.Tag, occ is TerminalOcc);
            if (withPins)
                foreach (DataRow pin in Rows("PINS").Where(p => Number(p, "DWGIX") == drawing
                    && OccID.ToHexEntityHandle(Text(p, "COMPHDL")) == OccID.ToHexEntityHandle(occ.ID.EntityHandle)))
                    occ.Pins.Add(new ComponentPinOcc
                    {
                        ID = new OccID(occ.ID.DrawingPath, Text(pin, "HDL"), drawing),
                        Term = Text(pin, "TERM"),
                        TermCode = Text(pin, "TERMCODE"),
                        TermDesc = Text(pin, "TERMDESC"),
                        Address = Text(pin, "ADDR")
                    });
            return occ;
        }

        /// <summary>
        /// The component of a tag: its attributes are the first value of each attribute among its
        /// occurrences. A terminal's is the core library's Terminal, which both libraries name as
        /// one type; it is made by name, as that library is loaded beside this one.
        /// </summary>
        private DataObject ComponentOf(ComponentTag tag, bool isTerminal)
        {
            DataObject component;
            if (_components.TryGetValue(tag, out component))
                return component;
            var attributes = new OrderedDictionary();
            bool accessory = false;
            foreach (DataRow row in Rows("COMP").Where(r => TagOf(r).Equals(tag)))
            {
                accessory |= Text(row, "ACCESSORY") == "1";
                foreach (DataColumn column in row.Table.Columns)
                    if (!OccColumns.Contains(column.ColumnName) && (!attributes.Contains(column.ColumnName) || (string)attributes[column.ColumnName] == ""))
                        attributes[column.ColumnName] = Text(row, column.ColumnName);
            }
            Type terminalType = isTerminal ? Type.GetType("Autodesk.Mechatronics.Core.Terminal, Autodesk.Mechatronics.Core", false) : null;
            if (terminalType != null)
            {
                var levels = new Collection<TermLevel>();
                foreach (DataRow row in Rows("TERMLEVELS").Where(r => TagOf(r).Equals(tag)).OrderBy(r => Number(r, "LEVEL")))
                {
                    var level = new TermLevel();
                    foreach (string name in new[] { "TERM", "LABEL", "PINL", "PINR" })
                        level.Attributes[name] = Text(row, name);
                    levels.Add(level);
                }
                component = (DataObject)Activator.CreateInstance(terminalType, attributes, levels, accessory);
            }
            else
                component = new ComponentRecord(attributes);
            _components[tag] = component;
            return component;
        }

        /// <summary>
        /// The catalog category of a part: the first category table of the catalog databases (the
        /// catalog store's) that lists its manufacturer, catalog number and assembly code; null
        /// when none does.
        /// </summary>
        private string EvaluateCategory(string manufacturer, string catalog, string assemblyCode)
        {
            if (string.IsNullOrEmpty(catalog))
                return null;
            var item = new CatalogItemID(manufacturer ?? "", catalog, assemblyCode ?? "");
            foreach (string path in _catalogs)
            {
                ICatalogStore store = CatalogStoreFactory.Instance.CreateCatalogStore(path);
                try
                {
                    if (!store.DbStore.connect())
                        continue;
                }
                catch (Autodesk.Electrical.AceDataStore.Common.AceDataAccessException)
                {
                    continue;
                }
                string category = store.getCategoryNames().FirstOrDefault(table => store.getCatalogEntries(table, new[] { item }).Rows.Count > 0);
                if (category != null)
                    return category;
            }
            return null;
        }

        private IEnumerable<DataRow> Rows(string table)
        {
            return _data.Tables.Contains(table) ? _data.Tables[table].Rows.Cast<DataRow>() : Enumerable.Empty<DataRow>();
        }

        private string DrawingPath(int index)
        {
            DataRow drawing = Rows(DrawingTable).FirstOrDefault(r => Number(r, "DWGIX") == index);
            return drawing == null ? null : Text(drawing, "DWGNAM");
        }

        /// <summary>The drawing named by index, else by path (either slash, any case).</summary>
        private DataRow DrawingRow(OccID id)
        {
            if (id == null)
                return null;
            if (id.DrawingIndex > 0)
                return Rows(DrawingTable).FirstOrDefault(r => Number(r, "DWGIX") == id.DrawingIndex);
            return Rows(DrawingTable).FirstOrDefault(r => SamePath(Text(r, "DWGNAM"), id.DrawingPath));
        }

        private DataRow OccRow(OccID id)
        {
            DataRow drawing = DrawingRow(id);
            if (drawing == null || string.IsNullOrEmpty(id.EntityHandle))
                return null;
            string handle = OccID.ToHexEntityHandle(id.EntityHandle);
            return Rows("COMP").FirstOrDefault(r => Number(r, "DWGIX") == Number(drawing, "DWGIX") && OccID.ToHexEntityHandle(Text(r, "HDL")) == handle);
        }

        private static bool SamePath(string a, string b)
        {
            return a != null && b != null && string.Equals(a.Replace('\\', '/'), b.Replace('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        private static ComponentTag TagOf(DataRow row)
        {
            return new ComponentTag(Text(row, "TAG"), Text(row, "INST"), Text(row, "LOC"));
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? Convert.ToString(row[column]) : "";
        }

        private static int Number(DataRow row, string column)
        {
            int value;
            return int.TryParse(Text(row, column), out value) ? value : 0;
        }

        private sealed class ComponentRecord : DataObject
        {
            public ComponentRecord(OrderedDictionary attributes) { Attributes = attributes; }
            public OrderedDictionary Attributes { get; }
        }
    }
}
