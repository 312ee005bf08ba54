// Part of the CAD host stand-in: while a part's window is open, each line of input acts on the
// topmost window as a user would (show, click, text, select, cell, close; wait: until that window
// has closed, as for one that works on its own; wait NAME: until the topmost window holds the
// control NAME, as for one that comes after others). At the end of input
// the window is closed, so a scripted run always ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace CadHost
{
    internal static class UiScript
    {
        // One a thread: a timer ticks only in the message loop of the thread that made it.
        [ThreadStatic]
        private static Timer _timer;
        private static Form _waitFor;
        private static string _waitName;
        // The window a line is being acted on; a window that closed first drops the line.
        private static Form _acting;

        /// <summary>Starts the driver on this thread, where a display can be had.</summary>
        public static void Enable()
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix && Environment.GetEnvironmentVariable("DISPLAY") == null)
                return;
            // Anew at each command: the timer of an earlier one may no longer tick in this thread's loop.
            _timer?.Dispose();
            _timer = new Timer { Interval = 50 };
            _timer.Tick += (s, e) => Step();
            _timer.Start();
        }

        private static void Step()
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            string line;
            if (_acting != null && !_acting.IsDisposed && _acting.Visible || form == null || _waitFor != null && !_waitFor.IsDisposed
                || _waitName != null && Find(form, _waitName) == null || !Host.TryReadLine(out line))
                return;
            _waitFor = null;
            _waitName = null;
            if (line == null)
            {
                form.Close();
                return;
            }
            Host.Echo("Window: " + line);
            line = line.Trim();
            if (line == "wait")
            {
                // Until the window is closed: one that hides itself while it works is still waited for.
                _waitFor = form;
                form.FormClosed += (s, e) => { if (_waitFor == s) _waitFor = null; };
                return;
            }
            if (line.StartsWith("wait ", StringComparison.Ordinal))
            {
                _waitName = line.Substring(5).Trim();
                return;
            }
            // Acted on after this tick has ended, so that the timer ticks again in a window that
            // the action opens.
            _acting = form;
            form.BeginInvoke((Action)(() =>
            {
                _acting = null;
                try
                {
                    Act(form, line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("; error: " + e.GetType().Name + ": " + e.Message);
                }
            }));
        }

        private static void Act(Form form, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            string verb = words[0].ToLowerInvariant();
            if (verb == "close")
            {
                form.Close();
                return;
            }
            if (verb == "show")
            {
                Show(form);
                return;
            }
            if (words.Length < 2)
                throw new ArgumentException("usage: show | close | click NAME | text NAME VALUE | select NAME ITEM | cell NAME ROW COLUMN VALUE");
            object target = Find(form, words[1]) ?? throw new ArgumentException("no control named " + words[1]);
            string value = words.Length > 2 ? words[2] : "";
            switch (verb)
            {
                case "click":
                    if (target is ToolStripItem item) item.PerformClick();
                    else if (target is CheckBox box) box.Checked = !box.Checked;
                    else if (target is RadioButton radio) radio.Checked = true;
                    else ((Button)target).PerformClick();
                    break;
                case "text":
                    ((Control)target).Text = value;
                    break;
                case "select":
                    Select(target, value);
                    break;
                case "cell":
                    string[] cell = value.Split(new[] { ' ' }, 3);
                    var grid = (DataGridView)target;
                    grid.CurrentCell = grid[int.TryParse(cell[1], out int column) ? column : grid.Columns[cell[1]].Index, int.Parse(cell[0])];
                    if (grid.BeginEdit(true))
                    {
                        if (grid.EditingControl != null)
                            grid.EditingControl.Text = cell.Length > 2 ? cell[2] : "";
                        else
                            grid.CurrentCell.Value = cell.Length > 2 ? cell[2] : "";
                        grid.EndEdit();
                    }
                    // Otherwise refused: a handler that gives the value itself (by a window of its own) is let be.
                    else if (grid.CurrentCell.ReadOnly)
                        throw new InvalidOperationException("the cell is read-only");
                    // The row is committed to its data source, as when the user leaves it.
                    if (grid.DataSource != null)
                        grid.BindingContext[grid.DataSource, grid.DataMember].EndCurrentEdit();
                    break;
                default:
                    throw new ArgumentException("unknown window action: " + verb);
            }
        }

        private static void Select(object target, string value)
        {
            switch (target)
            {
                case TreeView tree:
                    tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == value || n.FullPath == value);
                    break;
                case TabControl tabs:
                    tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(t => t.Text.Trim() == value);
                    break;
                case ListBox list:
                    list.SelectedIndex = list.FindStringExact(value);
                    break;
                case ComboBox combo:
                    combo.SelectedIndex = combo.FindStringExact(value);
                    break;
                case DataGridView grid when !int.TryParse(value, out _):
                    // A column by name, as a click on its header selects it.
                    grid.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
                    grid.ClearSelection();
                    grid.Columns[value].Selected = true;
                    break;
                case DataGridView grid:
                    grid.ClearSelection();
                    grid.CurrentCell = grid.Rows[int.Parse(value)].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
                    grid.Rows[int.Parse(value)].Selected = true;
                    break;
                default:
                    throw new ArgumentException("cannot select in " + target.GetType().Name);
            }
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        private static IEnumerable<Control> Controls(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Controls));
        }

        /// <summary>The controls, menu items and context menus of the window, by name or text; the visible first; null for none.</summary>
        private static object Find(Form form, string name)
        {
            List<Control> controls = Controls(form).OrderBy(c => !c.Visible).ToList();
            var strips = controls.OfType<ToolStrip>().ToList();
            foreach (Control control in controls)
                foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                    if (field.GetValue(control) is ContextMenuStrip menu && !strips.Contains(menu))
                        strips.Add(menu);
            var items = strips.SelectMany(s => Items(s.Items)).ToList();
            return (object)controls.FirstOrDefault(c => c.Name == name) ?? items.FirstOrDefault(i => i.Name == name)
                ?? (object)controls.FirstOrDefault(c => c.Text == name && (c is ButtonBase)) ?? items.FirstOrDefault(i => i.Text.Replace("&", "") == name);
        }

        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            return items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? Items(d.DropDownItems) : Enumerable.Empty<ToolStripItem>()));
        }

        /// <summary>Prints the window: its title, then each named, visible control with what it shows.</summary>
        private static void Show(Form form)
        {
            Console.WriteLine("[" + form.Text + "]");
            foreach (Control control in Controls(form).Skip(1).Where(c => c.Visible && c.Name.Length > 0))
            {
                string text = control is TextBoxBase || control is Label || control is ButtonBase || control is ComboBox ? " \"" + control.Text + "\"" : "";
                Console.WriteLine("  " + control.Name + " (" + control.GetType().Name + ")" + text);
                if (control is TreeView tree)
                    foreach (TreeNode node in Nodes(tree.Nodes))
                        Console.WriteLine("    " + new string(' ', 2 * node.Level) + node.Text);
                if (control is TabControl tabs)
                    Console.WriteLine("    tabs: " + string.Join(", ", tabs.TabPages.Cast<TabPage>().Select(t => t.Text)));
                if (control is ListBox list)
                    foreach (object entry in list.Items)
                        Console.WriteLine("    " + list.GetItemText(entry));
                if (control is DataGridView grid)
                {
                    var columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
                    Console.WriteLine("    " + string.Join(" | ", columns.Select(c => c.HeaderText)));
                    foreach (DataGridViewRow row in grid.Rows)
                        if (!row.IsNewRow)
                            Console.WriteLine("    " + string.Join(" | ", columns.Select(c => Convert.ToString(row.Cells[c.Index].Value))));
                }
            }
        }
    }
}
