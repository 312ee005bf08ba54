// Stand-in for the CAD host's application API (Autodesk.AutoCAD.ApplicationServices,
// EditorInput, Windows, Ribbon): one application with one open drawing, whose editor writes to
// standard output, system variables kept in memory, and LISP calls answered by the host's
// LISP environment (CadHost.Lisp).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly Dictionary<string, object> _systemVariables =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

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

        /// <summary>The value of a system variable; null when there is none of that name.</summary>
        public static object TryGetSystemVariable(string name)
        {
            object value;
            return _systemVariables.TryGetValue(name, out value) ? value : null;
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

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
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, true));
        }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public sealed class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; }
        public bool Changed { get; }
    }

    /// <summary>The open documents: an unnamed drawing at the start, then those opened (the host's OPEN).</summary>
    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _documents = new List<Document> { new Document("Drawing1.dwg") };

        internal DocumentCollection()
        {
            MdiActiveDocument = _documents[0];
        }

        public Document MdiActiveDocument { get; set; }

        public IEnumerator GetEnumerator() { return _documents.GetEnumerator(); }

        /// <summary>Opens a drawing file (or takes the one already open) and makes it the active document.</summary>
        public Document AppContextOpenDocument(string fileName)
        {
            string path = Path.GetFullPath(fileName);
            if (!File.Exists(path))
                throw new Runtime.Exception(Runtime.ErrorStatus.FilerError, "File not found: " + fileName);
            Document document = _documents.Find(d => d.Database.Filename.Equals(path, StringComparison.OrdinalIgnoreCase));
            if (document == null)
                _documents.Add(document = new Document(path));
            return MdiActiveDocument = document;
        }

        internal void Close(Document document)
        {
            _documents.Remove(document);
            if (_documents.Count == 0)
                _documents.Add(new Document("Drawing1.dwg"));
            if (MdiActiveDocument == document)
                MdiActiveDocument = _documents[_documents.Count - 1];
        }

        /// <summary>Runs the callback as a command of the active document (here at once, as no command is running).</summary>
        public Task ExecuteInCommandContextAsync(Func<object, Task> callback, object data)
        {
            return callback(data);
        }
    }

    public sealed class Document
    {
        internal Document(string name)
        {
            Name = name;
            if (Path.IsPathRooted(name))
                Database.Filename = Database.OriginalFileName = name;
        }

        public string Name { get; }
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();

        /// <summary>True for a drawing opened from a file, false for the unnamed one.</summary>
        public bool IsNamedDrawing { get { return Database.Filename.Length > 0; } }

        public bool IsReadOnly
        {
            get { return IsNamedDrawing && (File.GetAttributes(Database.Filename) & FileAttributes.ReadOnly) != 0; }
        }

        /// <summary>
        /// Queues text as if typed: the host runs it, line by line, when the current command has
        /// ended. Leading cancels (Ctrl+C) and the command prefixes _ and . are dropped.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            CadHost.Host.Send(command);
        }

        /// <summary>The value of a LISP global: null for nil, a ResultBuffer for a list.</summary>
        public object GetLispSymbol(string name)
        {
            return CadHost.Lisp.ToObject(CadHost.Lisp.GetGlobal(name));
        }
    }

    public static class DocumentExtension
    {
        /// <summary>The document's database; null when it has none.</summary>
        public static Database TryGetDatabase(this Document document)
        {
            return document.Database;
        }

        /// <summary>Closes the document without saving it.</summary>
        public static void CloseAndDiscard(this Document document)
        {
            Application.DocumentManager.Close(document);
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

        /// <summary>
        /// Asks for objects: the next line of input names them by their handles (hexadecimal,
        /// separated by blanks); an empty line or the end of input cancels.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            Console.WriteLine("Select objects:");
            string answer = CadHost.Host.ReadAnswer();
            if (answer.Length == 0)
                return new PromptSelectionResult(PromptStatus.Cancel, null);
            var ids = new List<SelectedObject>();
            foreach (string handle in answer.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                long value;
                if (!long.TryParse(handle, System.Globalization.NumberStyles.HexNumber, null, out value))
                    return new PromptSelectionResult(PromptStatus.Error, null);
                ids.Add(new SelectedObject(ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database.GetObjectId(false, new Handle(value), 0)));
                if (options.SingleOnly)
                    break;
            }
            return new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        /// <summary>Runs a command with its arguments, as typed at the prompt.</summary>
        public void Command(params object[] parameter)
        {
            CadHost.Host.Execute(string.Join(" ", parameter.Where(p => p != null)).TrimStart('_', '.'));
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
