// Stand-in for the CAD host's runtime API (Autodesk.AutoCAD.Runtime): the attributes by which the
// host finds commands, LISP functions and extension applications, and the host's runtime exception.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        NoHistory = 0x40000,
        Session = 0x200000
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags)
        {
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
        }

        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }

    /// <summary>
    /// The type codes of LISP values in a ResultBuffer.
    /// </summary>
    public enum LispDataType
    {
        None = 5000,
        Double = 5001,
        Point2d = 5002,
        Int16 = 5003,
        Angle = 5004,
        Text = 5005,
        ObjectId = 5006,
        SelectionSet = 5007,
        Orientation = 5008,
        Point3d = 5009,
        Int32 = 5010,
        Void = 5014,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        T_atom = 5021
    }

    /// <summary>The runtime class of a host object type.</summary>
    public sealed class RXClass
    {
        internal RXClass(string name) { Name = name; }
        public string Name { get; }
    }

    public class RXObject
    {
        private static readonly System.Collections.Generic.Dictionary<Type, RXClass> _classes =
            new System.Collections.Generic.Dictionary<Type, RXClass>();

        /// <summary>The one runtime class of the type.</summary>
        public static RXClass GetClass(Type type)
        {
            lock (_classes)
            {
                RXClass rxClass;
                if (!_classes.TryGetValue(type, out rxClass))
                    _classes[type] = rxClass = new RXClass(type.Name);
                return rxClass;
            }
        }
    }

    /// <summary>The host's loader of native modules (ARX). The stand-in has none to load: it keeps their names.</summary>
    public sealed class DynamicLinker
    {
        private readonly System.Collections.Generic.List<string> _loaded = new System.Collections.Generic.List<string>();

        internal DynamicLinker() { }

        public bool LoadModule(string fileName, bool printIt, bool asCmd)
        {
            if (!_loaded.Contains(fileName))
                _loaded.Add(fileName);
            return true;
        }

        public bool UnloadModule(string fileName, bool printIt)
        {
            return _loaded.Remove(fileName);
        }

        public bool IsModuleLoaded(string fileName)
        {
            return _loaded.Contains(fileName);
        }
    }

    public static class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 5,
        FilerError = 7,
        NotApplicable = 3
    }

    public class Exception : System.Exception
    {
        /// <summary>
        /// The message is the bare enum name, such as InvalidInput, where the host's own messages
        /// read like eInvalidInput.
        /// </summary>
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }
}
