// Stand-in for the CAD host's database API (Autodesk.AutoCAD.DatabaseServices): LISP values
// (TypedValue, ResultBuffer), the drawing database and the host's file search.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct TypedValue
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }

        public TypedValue(int typeCode, object value)
        {
            TypeCode = (short)typeCode;
            Value = value;
        }

        public short TypeCode { get; }
        public object Value { get; }

        public override string ToString()
        {
            return "(" + TypeCode + "," + Value + ")";
        }
    }

    public sealed class ResultBufferEnumerator : IEnumerator
    {
        private readonly IList<TypedValue> _values;
        private int _index = -1;

        internal ResultBufferEnumerator(IList<TypedValue> values) { _values = values; }

        public TypedValue Current { get { return _values[_index]; } }
        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext() { return ++_index < _values.Count; }
        public void Reset() { _index = -1; }
    }

    public sealed partial class ResultBuffer : IEnumerable, IDisposable
    {
        private readonly List<TypedValue> _values = new List<TypedValue>();

        public ResultBuffer() { }

        public ResultBuffer(params TypedValue[] values)
        {
            _values.AddRange(values);
        }

        public void Add(TypedValue value) { _values.Add(value); }

        public TypedValue[] AsArray() { return _values.ToArray(); }

        public ResultBufferEnumerator GetEnumerator() { return new ResultBufferEnumerator(_values); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }

        public override string ToString()
        {
            return "(" + string.Concat(_values.Select(v => v.ToString())) + ")";
        }
    }

    public enum DxfCode
    {
        Text = 1
    }

    public sealed class Database
    {
        /// <summary>The drawing's file name; empty for a drawing that was never saved.</summary>
        public string Filename { get; internal set; } = "";

        /// <summary>The file the drawing was opened from; empty for a new one.</summary>
        public string OriginalFileName { get; internal set; } = "";

        /// <summary>Raised when an object is added to the drawing (the stand-in's commands add none).</summary>
        public event ObjectEventHandler ObjectAppended;

        /// <summary>Raised when an object of the drawing is changed (the stand-in's commands change none).</summary>
        public event ObjectEventHandler ObjectModified;

        /// <summary>
        /// The id of the object of that handle. The stand-in's drawings do not list their objects,
        /// so every handle but zero names an object, taken as a block reference (a symbol).
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier)
        {
            if (objHandle.Value == 0)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Invalid handle");
            return new ObjectId(this, objHandle, Runtime.RXObject.GetClass(typeof(BlockReference)));
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public sealed class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(ObjectId id) { DBObjectId = id; }
        public ObjectId DBObjectId { get; }
    }

    /// <summary>The handle of an object in its drawing, written in hexadecimal.</summary>
    public struct Handle : IEquatable<Handle>
    {
        public Handle(long value) { Value = value; }

        public long Value { get; }

        public bool Equals(Handle other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is Handle && Equals((Handle)obj); }
        public override int GetHashCode() { return Value.GetHashCode(); }
        public override string ToString() { return Value.ToString("X"); }
    }

    /// <summary>An object of an open drawing: its database, handle and class.</summary>
    public struct ObjectId : IEquatable<ObjectId>
    {
        private readonly Database _database;

        internal ObjectId(Database database, Handle handle, Runtime.RXClass objectClass)
        {
            _database = database;
            Handle = handle;
            ObjectClass = objectClass;
        }

        public static ObjectId Null { get { return new ObjectId(); } }

        public Handle Handle { get; }
        public Runtime.RXClass ObjectClass { get; }
        public Database Database { get { return _database; } }
        public bool IsNull { get { return _database == null; } }
        public bool IsValid { get { return _database != null && Handle.Value != 0; } }
        public bool IsErased { get { return false; } }

        public bool Equals(ObjectId other) { return _database == other._database && Handle.Equals(other.Handle); }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return Handle.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
        public override string ToString() { return "(" + Handle + ")"; }
    }

    /// <summary>An insert of a block (a symbol).</summary>
    public class BlockReference
    {
    }

    public enum FindFileHint
    {
        Default = 0
    }

    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        /// <summary>The host's key under HKEY_LOCAL_MACHINE, where its install location is kept.</summary>
        public string MachineRegistryProductRootKey { get { return @"Software\CadHost"; } }

        /// <summary>
        /// Finds a file as the host does: a rooted path as it is, else in the current folder, the
        /// drawing's folder and the support paths (the ACAD environment variable, separated by
        /// ';'). Throws when it is found nowhere.
        /// </summary>
        public string FindFile(string fileName, Database database, FindFileHint hint)
        {
            var folders = new List<string> { Directory.GetCurrentDirectory() };
            if (database != null && database.Filename.Length > 0)
                folders.Add(Path.GetDirectoryName(database.Filename));
            folders.AddRange((Environment.GetEnvironmentVariable("ACAD") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
            if (Path.IsPathRooted(fileName))
                folders = new List<string> { "" };
            foreach (string folder in folders)
            {
                string path = Path.Combine(folder, fileName);
                if (File.Exists(path))
                    return Path.GetFullPath(path);
            }
            throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "File not found: " + fileName);
        }
    }
}
