// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices): a drawing
// file of this stand-in is text, one header value or entity a line:
//   $ACADVER AC1032          the version the file was saved in (DwgVersion)
//   $SAVEDBY CadHost         the program that saved it ("CadHost": saved by the host)
//   $INSBASE x,y             the insertion base point
//   $INSUNITS n              the insertion units (UnitsValue)
//   LAYER name               a layer besides "0"
//   BLOCK name               a block definition besides the model and paper spaces
//   LINE layer x,y x,y       a line between two points
//   WIPEOUT layer x,y x,y    a wipeout over the rectangle of two corners
//   POINT layer x,y          a point
//   ATTDEF layer tag x,y     an attribute definition at a point
//   INSERT layer name x,y    a reference to a block
// The entities are in model space; the extents are those of the entities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

// The host's console program (stubs/HostConsole) edits drawings through the members below.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("accoreconsole")]

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum UnitsValue
    {
        Undefined = 0,
        Inches = 1,
        Millimeters = 4
    }

    public enum TextHorizontalMode
    {
        TextLeft = 0,
        TextCenter = 1,
        TextRight = 2
    }

    public enum TextVerticalMode
    {
        TextBase = 0,
        TextBottom = 1,
        TextVerticalMid = 2,
        TextTop = 3
    }

    public enum OpenMode
    {
        ForRead = 0,
        ForWrite = 1
    }

    public enum Intersect
    {
        OnBothOperands = 0
    }

    public abstract class DBObject : IDisposable
    {
        internal DBObject() { Id = new ObjectId(this); }

        public ObjectId ObjectId => Id;

        internal ObjectId Id { get; }

        public void Dispose() { }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";

        internal List<Point3d> Points { get; } = new List<Point3d>();

        public Extents3d GeometricExtents => new Extents3d(
            new Point3d(Points.Min(p => p.X), Points.Min(p => p.Y), 0),
            new Point3d(Points.Max(p => p.X), Points.Max(p => p.Y), 0));

        /// <summary>Adds the corners of the two bounding boxes' overlap, when they overlap.</summary>
        public void BoundingBoxIntersectWith(Entity entity, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            Extents3d a = GeometricExtents, b = entity.GeometricExtents;
            double minX = Math.Max(a.MinPoint.X, b.MinPoint.X), minY = Math.Max(a.MinPoint.Y, b.MinPoint.Y);
            double maxX = Math.Min(a.MaxPoint.X, b.MaxPoint.X), maxY = Math.Min(a.MaxPoint.Y, b.MaxPoint.Y);
            if (minX > maxX || minY > maxY)
                return;
            points.Add(new Point3d(minX, minY, 0));
            points.Add(new Point3d(maxX, maxY, 0));
        }

        internal abstract string Kind { get; }

        /// <summary>The word after the layer in the drawing file: a tag or block name.</summary>
        internal virtual string Word => null;

        /// <summary>Moves each point: scaled by the factor about the base point.</summary>
        public void Scale(Point3d basePoint, double factor)
        {
            for (int i = 0; i < Points.Count; i++)
                Points[i] = new Point3d(basePoint.X + (Points[i].X - basePoint.X) * factor, basePoint.Y + (Points[i].Y - basePoint.Y) * factor, 0);
        }
    }

    public sealed class Line : Entity { internal override string Kind => "LINE"; }

    public sealed class Wipeout : Entity { internal override string Kind => "WIPEOUT"; }

    public sealed class DBPoint : Entity { internal override string Kind => "POINT"; }

    public sealed class AttributeDefinition : Entity
    {
        public string Tag { get; set; }
        internal override string Kind => "ATTDEF";
        internal override string Word => Tag;
    }

    public sealed class BlockReference : Entity
    {
        public string Name { get; set; }
        internal override string Kind => "INSERT";
        internal override string Word => Name;
    }

    /// <summary>A table of named records (blocks, layers): enumerates their ids.</summary>
    public abstract class SymbolTable<T> : DBObject, IEnumerable where T : SymbolTableRecord
    {
        internal List<T> Records { get; } = new List<T>();

        public bool Has(string name) => Records.Any(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string name] => Records.First(r => r.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).Id;

        public IEnumerator GetEnumerator() => Records.Select(r => r.Id).GetEnumerator();
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public sealed class BlockTable : SymbolTable<BlockTableRecord> { }

    public sealed class LayerTable : SymbolTable<LayerTableRecord> { }

    public sealed class LayerTableRecord : SymbolTableRecord { }

    /// <summary>A block: model space holds the drawing's entities.</summary>
    public sealed class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";

        internal List<Entity> Entities { get; } = new List<Entity>();

        public IEnumerator GetEnumerator() => Entities.Select(e => e.Id).GetEnumerator();

        public ObjectId AppendEntity(Entity entity)
        {
            Entities.Add(entity);
            return entity.ObjectId;
        }
    }

    public sealed class Transaction : IDisposable
    {
        public DBObject GetObject(ObjectId id, OpenMode mode) => id.Target;

        public void Commit() { }

        public void Dispose() { }
    }

    public sealed class TransactionManager
    {
        public Transaction StartTransaction() => new Transaction();
    }

    public sealed partial class Database : IDisposable
    {
        private readonly BlockTable _blocks = new BlockTable();
        private readonly LayerTable _layers = new LayerTable();

        public Database() : this(true, true) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            _blocks.Records.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            _blocks.Records.Add(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            _layers.Records.Add(new LayerTableRecord { Name = "0" });
        }

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        public ObjectId BlockTableId => _blocks.Id;

        public ObjectId LayerTableId => _layers.Id;

        public Point3d Insbase { get; set; }

        public UnitsValue Insunits { get; set; }

        public DwgVersion OriginalFileVersion { get; private set; } = DwgVersion.Current;

        public bool DwgFileWasSavedByAutodeskSoftware { get; private set; } = true;

        internal BlockTableRecord ModelSpace => _blocks.Records[0];

        public Point3d Extmin => Extents.MinPoint;

        public Point3d Extmax => Extents.MaxPoint;

        private Extents3d Extents
        {
            get
            {
                List<Entity> entities = ModelSpace.Entities;
                if (entities.Count == 0)
                    return new Extents3d(new Point3d(0, 0, 0), new Point3d(0, 0, 0));
                return new Extents3d(
                    new Point3d(entities.Min(e => e.GeometricExtents.MinPoint.X), entities.Min(e => e.GeometricExtents.MinPoint.Y), 0),
                    new Point3d(entities.Max(e => e.GeometricExtents.MaxPoint.X), entities.Max(e => e.GeometricExtents.MaxPoint.Y), 0));
            }
        }

        /// <summary>The entities of model space.</summary>
        public IEnumerable<Entity> Entities => ModelSpace.Entities;

        internal IEnumerable<string> LayerNames => _layers.Records.Select(l => l.Name);

        internal void Remove(IEnumerable<Entity> entities)
        {
            foreach (Entity entity in entities)
                ModelSpace.Entities.Remove(entity);
        }

        /// <summary>Moves the layer's entities to the other layer and drops the layer.</summary>
        internal void MergeLayer(string from, string to)
        {
            foreach (Entity entity in ModelSpace.Entities.Where(e => e.Layer.Equals(from, StringComparison.OrdinalIgnoreCase)))
                entity.Layer = to;
            _layers.Records.RemoveAll(l => l.Name.Equals(from, StringComparison.OrdinalIgnoreCase) && !l.Name.Equals("0"));
        }

        /// <summary>Drops the layers that no entity is on (but 0) and the blocks that no reference names.</summary>
        internal void Purge()
        {
            _layers.Records.RemoveAll(l => l.Name != "0" && !ModelSpace.Entities.Any(e => e.Layer.Equals(l.Name, StringComparison.OrdinalIgnoreCase)));
            _blocks.Records.RemoveAll(b => !b.Name.StartsWith("*") && !ModelSpace.Entities.OfType<BlockReference>().Any(r => r.Name.Equals(b.Name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Reads a drawing file of this stand-in; throws when it is missing.</summary>
        public void ReadDwgFile(string fileName, FileShare sharing, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName))
                throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "File not found: " + fileName);
            Filename = Path.GetFullPath(fileName);
            DwgFileWasSavedByAutodeskSoftware = false;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string[] w = raw.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length < 2)
                    continue;
                switch (w[0].ToUpperInvariant())
                {
                    case "$ACADVER": OriginalFileVersion = (DwgVersion)Enum.Parse(typeof(DwgVersion), w[1]); break;
                    case "$SAVEDBY": DwgFileWasSavedByAutodeskSoftware = w[1] == "CadHost"; break;
                    case "$INSBASE": Insbase = ParsePoint(w[1]); break;
                    case "$INSUNITS": Insunits = (UnitsValue)int.Parse(w[1], CultureInfo.InvariantCulture); break;
                    case "LAYER": _layers.Records.Add(new LayerTableRecord { Name = w[1] }); break;
                    case "BLOCK": _blocks.Records.Add(new BlockTableRecord { Name = w[1] }); break;
                    case "LINE": Add(new Line(), w, 2); break;
                    case "WIPEOUT": Add(new Wipeout(), w, 2); break;
                    case "POINT": Add(new DBPoint(), w, 2); break;
                    case "ATTDEF": Add(new AttributeDefinition { Tag = w[2] }, w, 3); break;
                    case "INSERT": Add(new BlockReference { Name = w[2] }, w, 3); break;
                }
            }
        }

        private void Add(Entity entity, string[] words, int firstPoint)
        {
            entity.Layer = words[1];
            entity.Points.AddRange(words.Skip(firstPoint).Select(ParsePoint));
            ModelSpace.Entities.Add(entity);
        }

        /// <summary>Writes the drawing in this stand-in's form, saved by the host.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            var lines = new List<string>
            {
                "$ACADVER " + (version == DwgVersion.Current ? DwgVersion.AC1032 : version),
                "$SAVEDBY CadHost",
                "$INSBASE " + Format(Insbase),
                "$INSUNITS " + (int)Insunits
            };
            lines.AddRange(_layers.Records.Skip(1).Select(l => "LAYER " + l.Name));
            lines.AddRange(_blocks.Records.Skip(2).Select(b => "BLOCK " + b.Name));
            lines.AddRange(ModelSpace.Entities.Select(e => string.Join(" ",
                new[] { e.Kind, e.Layer }.Concat(e.Word != null ? new[] { e.Word } : new string[0]).Concat(e.Points.Select(Format)))));
            File.WriteAllLines(fileName, lines);
            Filename = Path.GetFullPath(fileName);
        }

        private static Point3d ParsePoint(string text)
        {
            double[] v = text.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        private static string Format(Point3d p) => p.X.ToString("R", CultureInfo.InvariantCulture) + "," + p.Y.ToString("R", CultureInfo.InvariantCulture);

        public void Dispose() { }
    }
}
