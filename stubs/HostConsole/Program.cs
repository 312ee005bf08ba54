// Stand-in for the CAD host's console program (accoreconsole.exe /s script): it carries out a
// script on drawings of the host stand-in, without a window. A script is what a user would type:
// commands and their answers, separated by spaces or line ends (an empty line is Enter), and
// LISP expressions. Commands: OPEN, SAVEAS, SAVE, SCALE (of all entities), EXPLODE, -PURGE,
// -LAYMRG, INSUNITS, IMPORT (a 3-D model can't be imported here: it gives nothing), the settings
// ISAVEBAK and MEASUREINIT, ZOOM, NETLOAD and QUIT. LISP: command, defun, setq, if, while, progn,
// and, not, equal, strcat, princ, car, cdr, assoc, tblsearch, tblnext ("LAYER") and
// ssget ("X" with an entity type filter). Exit code 0, or 1 when a line fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace HostConsole
{
    internal sealed class Cons
    {
        public Cons(object car, object cdr) { Car = car; Cdr = cdr; }
        public object Car;
        public object Cdr;
    }

    internal sealed class Symbol
    {
        public Symbol(string name) { Name = name.ToUpperInvariant(); }
        public string Name { get; }
        public override string ToString() => Name;
    }

    internal sealed class Function
    {
        public List<Symbol> Parameters = new List<Symbol>();
        public List<object> Body = new List<object>();
    }

    public static class Program
    {
        private static readonly Queue<string> _input = new Queue<string>();
        private static readonly Dictionary<string, object> _globals = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Function> _functions = new Dictionary<string, Function>(StringComparer.OrdinalIgnoreCase);
        private static Database _drawing = new Database(true, true);
        private static List<string> _layerWalk = new List<string>();
        private static bool _quit;

        public static int Main(string[] args)
        {
            // Only the /s switch is read; other switches, such as /i for a drawing, are ignored,
            // so every script starts on the new empty drawing, unlike the host's console.
            int s = Array.FindIndex(args, a => a.Equals("/s", StringComparison.OrdinalIgnoreCase));
            if (s < 0 || s + 1 >= args.Length || !File.Exists(args[s + 1]))
            {
                Console.Error.WriteLine("usage: accoreconsole /s script");
                return 1;
            }
            try
            {
                Run(File.ReadAllText(args[s + 1]));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.GetType().Name + ": " + e.Message);
                return 1;
            }
        }

        /// <summary>Reads the script: LISP expressions are evaluated as they come, other words are typed.</summary>
        private static void Run(string script)
        {
            var reader = new Reader(script);
            while (!_quit && reader.SkipBlanks())
            {
                if (reader.Peek == '(' || reader.Peek == '\'')
                {
                    Evaluate(reader.ReadExpression());
                    reader.SkipLineEnd();
                }
                else
                {
                    foreach (string word in reader.ReadLineWords())
                        Type(word);
                }
            }
        }

        private static void Type(string word)
        {
            _input.Enqueue(word);
            while (!_quit && _input.Count > 0 && TryCommand()) { }
        }

        /// <summary>Runs the queued command when all its answers are typed; false while it waits for more.</summary>
        private static bool TryCommand()
        {
            string[] words = _input.ToArray();
            string name = Unquote(words[0]).TrimStart('_', '.').ToUpperInvariant();
            int needed;
            switch (name)
            {
                case "": needed = 1; break;
                case "QUIT": _quit = true; needed = 1; break;
                case "ISAVEBAK": case "MEASUREINIT": case "INSUNITS": case "NETLOAD": case "IMPORT": case "ZOOM": needed = 2; break;
                case "OPEN": needed = words.Length > 1 && IsYesNo(words[1]) ? 3 : 2; break;
                case "SAVE": needed = 2; break;
                case "SAVEAS": needed = 3; break;
                case "SCALE": needed = 5; break;
                case "EXPLODE": needed = 2; break;
                case "-PURGE": needed = 4; break;
                case "-LAYMRG": needed = 7; break;
                // An unknown command throws and ends the script with exit code 1, whereas the host
                // reports it and goes on.
                default: throw new InvalidOperationException("Unknown command \"" + words[0] + "\".");
            }
            if (words.Length < needed)
                return false;
            for (int i = 0; i < needed; i++)
                _input.Dequeue();
            string last = Unquote(words[needed - 1]);
            switch (name)
            {
                case "INSUNITS": _drawing.Insunits = (UnitsValue)int.Parse(last, CultureInfo.InvariantCulture); break;
                case "OPEN":
                    _drawing = new Database(false, true);
                    _drawing.ReadDwgFile(last, FileShare.Read, true, "");
                    break;
                case "SAVE": _drawing.SaveAs(last.Length > 0 ? last : _drawing.Filename, DwgVersion.Current); break;
                case "SAVEAS": _drawing.SaveAs(last, DwgVersion.Current); break;
                case "SCALE":
                    Point3d basePoint = ParsePoint(Unquote(words[3]));
                    double factor = double.Parse(last, CultureInfo.InvariantCulture);
                    // Every entity is scaled and the selection answer is ignored, unlike the
                    // host's SCALE, which scales only the selected objects.
                    foreach (Entity entity in _drawing.Entities)
                        entity.Scale(basePoint, factor);
                    break;
                // Block references are deleted, not broken into their parts as the host's EXPLODE
                // does, and the selection answer is ignored.
                case "EXPLODE": _drawing.Remove(_drawing.Entities.OfType<BlockReference>().ToList()); break;
                case "-PURGE": _drawing.Purge(); break;
                case "-LAYMRG": _drawing.MergeLayer(Unquote(words[2]), Unquote(words[5])); break;
                case "IMPORT": Console.WriteLine("Cannot import " + last + ": no 3-D modeller here."); break;
            }
            return true;
        }

        private static bool IsYesNo(string word)
        {
            string w = Unquote(word).TrimStart('_');
            return w.Equals("Yes", StringComparison.OrdinalIgnoreCase) || w.Equals("No", StringComparison.OrdinalIgnoreCase);
        }

        private static string Unquote(string word)
        {
            return word.Length >= 2 && word[0] == '"' && word[word.Length - 1] == '"' ? word.Substring(1, word.Length - 2).Replace("\\\\", "\\") : word;
        }

        private static Point3d ParsePoint(string text)
        {
            double[] v = text.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        private static IEnumerable<object> Items(object list)
        {
            for (var cell = list as Cons; cell != null; cell = cell.Cdr as Cons)
                yield return cell.Car;
        }

        private static object List(IEnumerable<object> items)
        {
            object list = null;
            foreach (object item in items.Reverse())
                list = new Cons(item, list);
            return list;
        }

        private static bool True(object value) => value != null;

        private static object Evaluate(object form)
        {
            if (form is Symbol symbol)
            {
                if (symbol.Name == "T")
                    return symbol;
                object value;
                return _globals.TryGetValue(symbol.Name, out value) ? value : null;
            }
            if (!(form is Cons cons))
                return form;
            var head = cons.Car as Symbol;
            var args = Items(cons.Cdr).ToList();
            switch (head?.Name)
            {
                case "QUOTE": return args[0];
                case "SETQ":
                    object set = null;
                    for (int i = 0; i + 1 < args.Count; i += 2)
                        _globals[((Symbol)args[i]).Name] = set = Evaluate(args[i + 1]);
                    return set;
                case "DEFUN":
                    var function = new Function { Parameters = Items(args[1]).OfType<Symbol>().TakeWhile(p => p.Name != "/").ToList(), Body = args.Skip(2).ToList() };
                    _functions[((Symbol)args[0]).Name] = function;
                    return args[0];
                case "IF": return True(Evaluate(args[0])) ? Evaluate(args[1]) : args.Count > 2 ? Evaluate(args[2]) : null;
                case "WHILE":
                    object last = null;
                    while (True(Evaluate(args[0])))
                        last = EvaluateAll(args.Skip(1));
                    return last;
                case "PROGN": return EvaluateAll(args);
                case "AND": return args.All(a => True(Evaluate(a))) ? new Symbol("T") : null;
            }
            var values = args.Select(Evaluate).ToList();
            switch (head?.Name)
            {
                case "COMMAND":
                    foreach (object value in values)
                        Type(value is string text ? "\"" + text + "\"" : value is Cons ? "*selection*" : Convert.ToString(value, CultureInfo.InvariantCulture));
                    return null;
                case "NOT": return True(values[0]) ? null : new Symbol("T");
                // Object equality makes two separately built lists unequal and ignores a fuzz
                // argument, while AutoLISP's equal compares lists by content.
                case "EQUAL": return Equals(values[0], values[1]) ? new Symbol("T") : null;
                case "STRCAT": return string.Concat(values);
                case "PRINC": Console.Write(values.FirstOrDefault()); return values.FirstOrDefault();
                case "CAR": return (values[0] as Cons)?.Car;
                case "CDR": return (values[0] as Cons)?.Cdr;
                case "ASSOC": return Items(values[1]).OfType<Cons>().FirstOrDefault(p => Equals(p.Car, values[0]));
                case "TBLSEARCH": return Layers().Contains((string)values[1], StringComparer.OrdinalIgnoreCase) ? LayerData((string)values[1]) : null;
                // The table name is ignored and each entry holds only groups 0 and 2; the walk
                // stays empty until a call with rewind, whereas AutoLISP's first call starts at
                // the first entry.
                case "TBLNEXT":
                    // The layers as they were at the rewind, so that merging one away skips none.
                    if (values.Count > 1 && True(values[1]))
                        _layerWalk = Layers();
                    if (_layerWalk.Count == 0)
                        return null;
                    object next = LayerData(_layerWalk[0]);
                    _layerWalk.RemoveAt(0);
                    return next;
                case "SSGET":
                    // The mode is ignored; with no group 0 every entity is found, otherwise only
                    // INSERT finds anything, and the result is a plain list rather than an
                    // AutoLISP selection set.
                    string type = (string)Items(values[1]).OfType<Cons>().FirstOrDefault(p => Equals(p.Car, 0.0))?.Cdr;
                    var found = _drawing.Entities.Where(e => type == null || e.GetType() == typeof(BlockReference) && type == "INSERT").Cast<object>().ToList();
                    return found.Count > 0 ? List(found) : null;
            }
            Function called;
            if (head == null || !_functions.TryGetValue(head.Name, out called))
                throw new InvalidOperationException("no function definition: " + head);
            // Arguments stay set as globals after the call and locals after "/" are never bound,
            // whereas AutoLISP binds both only for the call.
            for (int i = 0; i < called.Parameters.Count; i++)
                _globals[called.Parameters[i].Name] = i < values.Count ? values[i] : null;
            return EvaluateAll(called.Body);
        }

        /// <summary>Evaluates the forms in order; the last one's value.</summary>
        private static object EvaluateAll(IEnumerable<object> forms)
        {
            object last = null;
            foreach (object form in forms)
                last = Evaluate(form);
            return last;
        }

        private static List<string> Layers() => _drawing.LayerNames.ToList();

        private static object LayerData(string name) => List(new object[] { new Cons(0.0, "LAYER"), new Cons(2.0, name) });

        /// <summary>Reads a script: its words and LISP expressions.</summary>
        private sealed class Reader
        {
            private readonly string _text;
            private int _at;

            public Reader(string text) { _text = text; }

            public char Peek => _text[_at];

            /// <summary>Skips comment lines and spaces before the next line's content; a blank line is Enter. False at the end.</summary>
            public bool SkipBlanks()
            {
                while (_at < _text.Length)
                {
                    if (_text[_at] == ';')
                        SkipLine();
                    else if (_text[_at] == ' ' || _text[_at] == '\t' || _text[_at] == '\r')
                        _at++;
                    else
                        return true;
                }
                return false;
            }

            public void SkipLineEnd()
            {
                while (_at < _text.Length && (_text[_at] == ' ' || _text[_at] == '\r'))
                    _at++;
                if (_at < _text.Length && _text[_at] == '\n')
                    _at++;
            }

            private void SkipLine()
            {
                while (_at < _text.Length && _text[_at] != '\n')
                    _at++;
                if (_at < _text.Length)
                    _at++;
            }

            /// <summary>The words of the line (a quoted string is one word); an empty line gives one empty word.</summary>
            public List<string> ReadLineWords()
            {
                var words = new List<string>();
                var word = new StringBuilder();
                bool quoted = false;
                for (; _at < _text.Length && (quoted || _text[_at] != '\n'); _at++)
                {
                    char c = _text[_at];
                    if (c == '"')
                        quoted = !quoted;
                    if (!quoted && (c == ' ' || c == '\t' || c == '\r'))
                    {
                        if (word.Length > 0)
                            words.Add(word.ToString());
                        word.Clear();
                        continue;
                    }
                    word.Append(c);
                }
                _at++;
                if (word.Length > 0 || words.Count == 0)
                    words.Add(word.ToString());
                return words;
            }

            public object ReadExpression()
            {
                SkipSpace();
                char c = _text[_at];
                if (c == '\'')
                {
                    _at++;
                    return new Cons(new Symbol("QUOTE"), new Cons(ReadExpression(), null));
                }
                if (c == '(')
                {
                    _at++;
                    var items = new List<object>();
                    object tail = null;
                    while (true)
                    {
                        SkipSpace();
                        if (_text[_at] == ')')
                        {
                            _at++;
                            break;
                        }
                        if (_text[_at] == '.' && char.IsWhiteSpace(_text[_at + 1]))
                        {
                            _at++;
                            tail = ReadExpression();
                            continue;
                        }
                        items.Add(ReadExpression());
                    }
                    object list = tail;
                    for (int i = items.Count - 1; i >= 0; i--)
                        list = new Cons(items[i], list);
                    return list;
                }
                if (c == '"')
                {
                    var text = new StringBuilder();
                    for (_at++; _text[_at] != '"'; _at++)
                    {
                        if (_text[_at] == '\\')
                        {
                            _at++;
                            // Only \n is translated, so \t gives t, unlike AutoLISP, which also
                            // reads \t, \r, \e and octal codes.
                            text.Append(_text[_at] == 'n' ? '\n' : _text[_at]);
                        }
                        else
                            text.Append(_text[_at]);
                    }
                    _at++;
                    return text.ToString();
                }
                int start = _at;
                while (_at < _text.Length && !char.IsWhiteSpace(_text[_at]) && _text[_at] != '(' && _text[_at] != ')')
                    _at++;
                string atom = _text.Substring(start, _at - start);
                double number;
                if (double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return number;
                return atom.Equals("nil", StringComparison.OrdinalIgnoreCase) ? null : (object)new Symbol(atom);
            }

            private void SkipSpace()
            {
                while (_at < _text.Length)
                {
                    if (char.IsWhiteSpace(_text[_at]))
                        _at++;
                    else if (_text[_at] == ';')
                        SkipLine();
                    else
                        break;
                }
            }
        }
    }
}
