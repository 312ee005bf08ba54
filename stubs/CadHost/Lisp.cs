// Part of the CAD host stand-in: its LISP environment. It reads LISP expressions, keeps the
// globals set with setq, calls the parts' [LispFunction] methods with their arguments in a
// ResultBuffer, and prints values as LISP prints them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace CadHost
{
    public static class Lisp
    {
        /// <summary>The value T; nil is null; a list is a List&lt;object&gt;.</summary>
        public static readonly object T = new Symbol("T");

        internal sealed class Symbol
        {
            public Symbol(string name) { Name = name; }
            public string Name { get; }
        }

        private static readonly Dictionary<string, object> _globals =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Func<ResultBuffer, object>> _functions =
            new Dictionary<string, Func<ResultBuffer, object>>(StringComparer.OrdinalIgnoreCase);

        public static object GetGlobal(string name)
        {
            object value;
            return _globals.TryGetValue(name, out value) ? value : null;
        }

        public static void SetGlobal(string name, object value)
        {
            _globals[name] = value;
        }

        internal static void Define(string name, Func<ResultBuffer, object> function)
        {
            _functions[name] = function;
        }

        /// <summary>Reads one expression from the text, evaluates it and returns its value.</summary>
        public static object Evaluate(string text)
        {
            int pos = 0;
            object expression = Read(text, ref pos);
            SkipBlank(text, ref pos);
            if (pos < text.Length)
                throw new FormatException("extra text after the expression: " + text.Substring(pos));
            return Eval(expression);
        }

        /// <summary>Calls a LISP function; a nil value comes back as a buffer holding one nil.</summary>
        public static ResultBuffer Invoke(ResultBuffer args)
        {
            TypedValue[] values = args.AsArray();
            if (values.Length == 0 || values[0].TypeCode != (int)LispDataType.Text)
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "Invoke needs a function name first");
            var call = new List<object> { new Symbol((string)values[0].Value) };
            call.AddRange(FromValues(values.Skip(1)).Select(Quote));
            object result = Eval(call);
            return ToBuffer(result is List<object> list ? list : new List<object> { result });
        }

        private static object Quote(object value)
        {
            return value is List<object> || value is Symbol && value != T
                ? new List<object> { new Symbol("quote"), value } : value;
        }

        private static object Eval(object expression)
        {
            if (expression is Symbol symbol)
            {
                if (expression == T || symbol.Name.Equals("T", StringComparison.OrdinalIgnoreCase))
                    return T;
                return symbol.Name.Equals("nil", StringComparison.OrdinalIgnoreCase) ? null : GetGlobal(symbol.Name);
            }
            var list = expression as List<object>;
            if (list == null)
                return expression;
            var head = list[0] as Symbol;
            if (head == null)
                throw new InvalidOperationException("bad function: " + Print(list[0]));
            switch (head.Name.ToLowerInvariant())
            {
                case "quote":
                    return list[1];
                case "setq":
                    object value = null;
                    for (int i = 1; i + 1 < list.Count; i += 2)
                        SetGlobal(((Symbol)list[i]).Name, value = Eval(list[i + 1]));
                    return value;
                case "list":
                    List<object> items = list.Skip(1).Select(Eval).ToList();
                    return items.Count == 0 ? null : items;
                case "setvar":
                    object setting = Eval(list[2]);
                    Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable((string)Eval(list[1]), setting);
                    return setting;
                case "getvar":
                    return Autodesk.AutoCAD.ApplicationServices.Application.TryGetSystemVariable((string)Eval(list[1]));
            }
            Func<ResultBuffer, object> function;
            if (!_functions.TryGetValue(head.Name, out function))
                throw new InvalidOperationException("no function definition: " + head.Name.ToUpperInvariant());
            ResultBuffer args = ToBuffer(list.Skip(1).Select(Eval));
            return FromObject(function(args));
        }

        /// <summary>A part's return value (string, number, bool, TypedValue, ResultBuffer) as a LISP value.</summary>
        internal static object FromObject(object value)
        {
            switch (value)
            {
                case null: return null;
                case bool b: return b ? T : null;
                case TypedValue tv: return FromValues(new[] { tv }).FirstOrDefault();
                case ResultBuffer rb:
                    List<object> values = FromValues(rb.AsArray());
                    return values.Count == 0 ? null : values.Count == 1 ? values[0] : values;
                default: return value;
            }
        }

        /// <summary>A LISP value as the host API hands it to the parts: a list as a ResultBuffer.</summary>
        internal static object ToObject(object value)
        {
            if (value == T) return true;
            return value is List<object> list ? ToBuffer(list) : value;
        }

        private static List<object> FromValues(IEnumerable<TypedValue> values)
        {
            var stack = new Stack<List<object>>();
            var current = new List<object>();
            foreach (TypedValue tv in values)
            {
                switch ((LispDataType)tv.TypeCode)
                {
                    case LispDataType.ListBegin:
                        stack.Push(current);
                        current = new List<object>();
                        break;
                    case LispDataType.ListEnd:
                        List<object> done = current;
                        current = stack.Pop();
                        current.Add(done.Count == 0 ? null : done);
                        break;
                    case LispDataType.Nil: current.Add(null); break;
                    case LispDataType.T_atom: current.Add(T); break;
                    default: current.Add(tv.Value); break;
                }
            }
            return current;
        }

        private static ResultBuffer ToBuffer(IEnumerable<object> values)
        {
            var rb = new ResultBuffer();
            foreach (object value in values)
                AddValue(rb, value);
            return rb;
        }

        private static void AddValue(ResultBuffer rb, object value)
        {
            switch (value)
            {
                case null: rb.Add(new TypedValue((int)LispDataType.Nil)); break;
                case string s: rb.Add(new TypedValue((int)LispDataType.Text, s)); break;
                case short i: rb.Add(new TypedValue((int)LispDataType.Int16, i)); break;
                case int i: rb.Add(new TypedValue((int)LispDataType.Int32, i)); break;
                case double d: rb.Add(new TypedValue((int)LispDataType.Double, d)); break;
                case List<object> list:
                    rb.Add(new TypedValue((int)LispDataType.ListBegin));
                    foreach (object item in list)
                        AddValue(rb, item);
                    rb.Add(new TypedValue((int)LispDataType.ListEnd));
                    break;
                case Symbol s when s == T: rb.Add(new TypedValue((int)LispDataType.T_atom)); break;
                case Symbol s: rb.Add(new TypedValue((int)LispDataType.Text, s.Name)); break;
                default: rb.Add(new TypedValue((int)LispDataType.Text, value.ToString())); break;
            }
        }

        public static string Print(object value)
        {
            switch (value)
            {
                case null: return "nil";
                case string s: return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
                case double d:
                    string text = d.ToString("R", CultureInfo.InvariantCulture).Replace("E", "e");
                    int exponent = text.IndexOf('e');
                    return text.Contains(".") ? text : exponent < 0 ? text + ".0" : text.Insert(exponent, ".0");
                case Symbol s: return s.Name;
                case List<object> list: return "(" + string.Join(" ", list.Select(Print)) + ")";
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static void SkipBlank(string text, ref int pos)
        {
            while (pos < text.Length && (char.IsWhiteSpace(text[pos]) || text[pos] == ';'))
            {
                if (text[pos] == ';')
                    while (pos < text.Length && text[pos] != '\n') pos++;
                else
                    pos++;
            }
        }

        private static object Read(string text, ref int pos)
        {
            SkipBlank(text, ref pos);
            if (pos >= text.Length)
                throw new FormatException("malformed list on input");
            char c = text[pos];
            if (c == '\'')
            {
                pos++;
                return new List<object> { new Symbol("quote"), Read(text, ref pos) };
            }
            if (c == '(')
            {
                pos++;
                var list = new List<object>();
                for (SkipBlank(text, ref pos); pos < text.Length && text[pos] != ')'; SkipBlank(text, ref pos))
                    list.Add(Read(text, ref pos));
                if (pos >= text.Length)
                    throw new FormatException("malformed list on input");
                pos++;
                return list.Count == 0 ? null : list;
            }
            if (c == ')')
                throw new FormatException("extra right paren on input");
            if (c == '"')
            {
                var sb = new StringBuilder();
                for (pos++; pos < text.Length && text[pos] != '"'; pos++)
                {
                    if (text[pos] == '\\' && pos + 1 < text.Length)
                    {
                        pos++;
                        sb.Append(text[pos] == 'n' ? '\n' : text[pos] == 't' ? '\t' : text[pos]);
                    }
                    else
                        sb.Append(text[pos]);
                }
                if (pos >= text.Length)
                    throw new FormatException("malformed string on input");
                pos++;
                return sb.ToString();
            }
            int start = pos;
            while (pos < text.Length && !char.IsWhiteSpace(text[pos]) && "()'\";".IndexOf(text[pos]) < 0)
                pos++;
            string atom = text.Substring(start, pos - start);
            int integer;
            if (int.TryParse(atom, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
                return integer >= short.MinValue && integer <= short.MaxValue ? (object)(short)integer : integer;
            double real;
            if (double.TryParse(atom, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                return real;
            if (atom.Equals("nil", StringComparison.OrdinalIgnoreCase))
                return null;
            return atom.Equals("T", StringComparison.OrdinalIgnoreCase) ? T : new Symbol(atom);
        }
    }
}
