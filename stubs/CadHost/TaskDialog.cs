// Stand-in for the CAD host's task dialog (Autodesk.Windows.TaskDialog): a dialog is read by name
// from a definitions file, shown on the console, and answered by the next line of input (a
// button's number or text); at the end of input the first button is taken.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Autodesk.Windows
{
    /// <summary>The results of a task dialog's buttons, as Show gives them.</summary>
    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        No = 7,
        Close = 8
    }

    /// <summary>
    /// The definitions file: &lt;TaskDialogs&gt;&lt;TaskDialog Name="..."&gt; with WindowTitle,
    /// MainInstruction, ContentText and Button Result="Yes|No|OK|Cancel|..." elements, whose text
    /// may name a parameter as %name%.
    /// </summary>
    public class TaskDialog
    {
        private readonly string _text;
        private readonly List<KeyValuePair<int, string>> _buttons = new List<KeyValuePair<int, string>>();

        private TaskDialog(XElement definition, IDictionary<string, string> parameters)
        {
            Func<string, string> fill = text => parameters.Aggregate(text ?? "", (t, p) => t.Replace("%" + p.Key + "%", p.Value));
            _text = string.Join(Environment.NewLine, new[] { "[" + fill((string)definition.Element("WindowTitle")) + "]",
                fill((string)definition.Element("MainInstruction")), fill((string)definition.Element("ContentText")) }
                .Where(t => t.Length > 0));
            foreach (XElement button in definition.Elements("Button"))
                _buttons.Add(new KeyValuePair<int, string>((int)Enum.Parse(typeof(DialogResult), (string)button.Attribute("Result")), fill(button.Value)));
            if (_buttons.Count == 0)
                _buttons.Add(new KeyValuePair<int, string>((int)DialogResult.OK, "OK"));
        }

        /// <summary>Called on the dialog's notifications; the console dialog has no links, so it raises none.</summary>
        public TaskDialogCallback Callback { get; set; }

        public static TaskDialog CreateFromFile(string source, string dialogName, Dictionary<string, string> parameters)
        {
            XElement definition = XDocument.Load(source).Root.Elements("TaskDialog")
                .FirstOrDefault(d => (string)d.Attribute("Name") == dialogName);
            if (definition == null)
                throw new ArgumentException("No task dialog named " + dialogName + " in " + source);
            return new TaskDialog(definition, parameters ?? new Dictionary<string, string>());
        }

        public int Show(IWin32Window owner)
        {
            return Show(IntPtr.Zero);
        }

        /// <summary>Shows the dialog and gives back the chosen button's result.</summary>
        public int Show(IntPtr owner)
        {
            Console.WriteLine(_text);
            Console.WriteLine(string.Join("  ", _buttons.Select(b => "<" + b.Key + " " + b.Value + ">")));
            string answer = CadHost.Host.ReadAnswer();
            return _buttons.Where(b => b.Key.ToString() == answer || b.Value.Equals(answer, StringComparison.OrdinalIgnoreCase)
                || ((DialogResult)b.Key).ToString().Equals(answer, StringComparison.OrdinalIgnoreCase))
                .DefaultIfEmpty(_buttons[0]).First().Key;
        }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    /// <summary>The dialog being shown, as a callback gets it.</summary>
    public class ActiveTaskDialog
    {
    }

    public class TaskDialogCallbackArgs
    {
        public TaskDialogNotification Notification { get; set; }
        public string Hyperlink { get; set; }
    }

    public enum TaskDialogNotification
    {
        HyperlinkClicked
    }
}
