// Stand-in for the CAD host's application API (Autodesk.AutoCAD.ApplicationServices,
// EditorInput, Windows, Ribbon): one application with one open drawing, whose editor writes to
// standard output, system variables kept in memory, and LISP calls answered by the host's
// LISP environment (CadHost.Lisp).
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly Dictionary<string, object> _systemVariables =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { { "DBMOD", (short)0 } };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Windows.Window MainWindow { get; } = new Windows.Window();

        /// <summary>Calls a LISP function: the first value names it, the others are its arguments.</summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            return CadHost.Lisp.Invoke(args);
        }

        public static void InvokeHelp(string helpFile, string topic)
        {
            Console.WriteLine("Help: " + helpFile + " " + topic);
        }

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!_systemVariables.TryGetValue(name, out value))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Unknown system variable: " + name);
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            _systemVariables[name] = value;
        }
    }

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _documents = new List<Document> { new Document("Drawing1.dwg") };
        private Document _active;

        /// <summary>The document the user works in; setting it activates another open document.</summary>
        public Document MdiActiveDocument
        {
            get { return _active ?? _documents[0]; }
            set { _active = value; }
        }

        /// <summary>The open documents.</summary>
        public IEnumerator GetEnumerator() { return _documents.GetEnumerator(); }
    }

    /// <summary>A document's lock; disposing it unlocks the document.</summary>
    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public sealed class Document
    {
        internal Document(string name) { Name = name; }

        public string Name { get; }
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();

        public DocumentLock LockDocument() { return new DocumentLock(); }

        /// <summary>Queues the text as if typed at the prompt, to run after the current command returns.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            CadHost.Host.SendString(command, echoCommand);
        }

        /// <summary>The value of a LISP global: null for nil, a ResultBuffer for a list.</summary>
        public object GetLispSymbol(string name)
        {
            return CadHost.Lisp.ToObject(CadHost.Lisp.GetGlobal(name));
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed class Editor
    {
        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class Window
    {
        public IntPtr Handle { get { return IntPtr.Zero; } }
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonPaletteSet : Windows.Window
    {
        public bool Visible { get; set; }
    }

    public static class RibbonServices
    {
        /// <summary>Null until the ribbon is created (the host's RIBBON command).</summary>
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }

        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            return RibbonPaletteSet ?? (RibbonPaletteSet = new RibbonPaletteSet());
        }
    }
}
