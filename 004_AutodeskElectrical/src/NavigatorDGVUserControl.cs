/*
 * A user control that shows a DataTable in a grid with a record navigator, its own horizontal
 * scroll bar, and context menus for rows and columns. SetDataSource binds the table through one
 * BindingSource that the grid and the navigator share, and it keeps the table's name. Copy writes
 * the table name, "::" and then the selected rows; paste is enabled only when the text before "::"
 * on the clipboard matches the current table name, ignoring case. The outer scroll bar is sized
 * from the total column width and drives the grid's HorizontalScrollingOffset. Row edits,
 * deletions and pastes set Modified, while column insert, delete, copy and rename are passed to
 * subscribers through events.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Autodesk.Windows.Forms;

namespace Autodesk.Electrical;

public class NavigatorDGVUserControl : UserControl
{
    /// <summary>
    /// Offset last pushed into the grid by hScrollBar_Scroll; it is only written there.
    /// </summary>
    private int m_DGVhorizontalScrollingOffset;

    /// <summary>
    /// Created in the constructor before InitializeComponent, then given to both the grid and the
    /// navigator in SetDataSource, so both show the same position.
    /// </summary>
    private BindingSource m_bindingSource;

    /// <summary>
    /// The grid's internal horizontal bar, looked up again on every scroll so that it follows the
    /// outer bar.
    /// </summary>
    private HScrollBar m_hScrollBar;

    /// <summary>
    /// Set to true by data-cell edits, user row deletions, menu deletes and pastes; it goes back to
    /// false only through initVar or the Modified setter.
    /// </summary>
    private bool modified;

    /// <summary>
    /// Direction for the next header double-click sort, shared by all columns: double-clicking
    /// column A sorts ascending, and double-clicking column B next sorts descending.
    /// </summary>
    private bool ascending;

    /// <summary>
    /// When false, right-clicks no longer open rowMenu, but the clicked row is still selected.
    /// </summary>
    private bool useDefaultRowMenu;

    /// <summary>
    /// When false, right-clicks no longer open columnMenu, but the clicked column is still
    /// selected.
    /// </summary>
    private bool useDefaultColumnMenu;

    /// <summary>
    /// Taken from the last non-null table passed to SetDataSource; a null table leaves the previous
    /// name in place.
    /// </summary>
    private string tableName;

    /// <summary>
    /// Kept as a one-element array for String.Split; text before the first "::" is read as the
    /// table name.
    /// </summary>
    private string[] clipboardDelimiter;

    private IContainer components;

    private CustomDataGridView dataGridView;

    private Panel panelBottom;

    private HScrollBar hScrollBar;

    private Panel panelBottomLeft;

    private BindingNavigator bindingNavigator;

    private ToolStripLabel bindingNavigatorCountItem;

    private ToolStripButton bindingNavigatorMoveFirstItem;

    private ToolStripButton bindingNavigatorMovePreviousItem;

    private ToolStripSeparator bindingNavigatorSeparator;

    private ToolStripTextBox bindingNavigatorPositionItem;

    private ToolStripSeparator bindingNavigatorSeparator1;

    private ToolStripButton bindingNavigatorMoveNextItem;

    private ToolStripButton bindingNavigatorMoveLastItem;

    private ContextMenuStrip rowMenu;

    private ToolStripMenuItem cutToolStripMenuItem;

    private ToolStripMenuItem copyToolStripMenuItem2;

    private ToolStripMenuItem pasteToolStripMenuItem2;

    private ToolStripSeparator toolStripSeparator3;

    private ToolStripMenuItem addNewRecordToolStripMenuItem;

    private ToolStripMenuItem deleteRecordToolStripMenuItem;

    private ContextMenuStrip columnMenu;

    private ToolStripMenuItem insertColumnToolStripMenuItem;

    private ToolStripMenuItem deleteColumnToolStripMenuItem;

    private ToolStripMenuItem renameColumnToolStripMenuItem;

    private ToolStripMenuItem copyColumnToolStripMenuItem;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Modified
    {
        get
        {
            return modified;
        }
        set
        {
            modified = value;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseDefaultColumnMenu
    {
        get
        {
            return useDefaultColumnMenu;
        }
        set
        {
            useDefaultColumnMenu = value;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool UseDefaultRowMenu
    {
        get
        {
            return useDefaultRowMenu;
        }
        set
        {
            useDefaultRowMenu = value;
        }
    }

    public DataGridView DGV => dataGridView;

    public string TableName => tableName;

    /// <summary>
    /// Raised after an inline rename; the handler can set Cancel to keep the old header text.
    /// </summary>
    public event AfterEditColumnNameEventHandler AfterEditColumnName;

    public event UserDeletingColumnEventHandler UserDeletingColumn;

    public event EventHandler UserAddingColumn;

    public event UserCopyingColumnEventHandler UserCopyingColumn;

    /// <summary>
    /// initVar must run after InitializeComponent because it sets pasteToolStripMenuItem2, which
    /// InitializeComponent creates.
    /// </summary>
    public NavigatorDGVUserControl()
    {
        m_bindingSource = new BindingSource();
        InitializeComponent();
        initVar();
    }

    private void initVar()
    {
        modified = false;
        ascending = true;
        useDefaultColumnMenu = true;
        useDefaultRowMenu = true;
        pasteToolStripMenuItem2.Enabled = false;
        clipboardDelimiter = new string[1] { "::" };
    }

    /// <summary>
    /// Rebinding changes the column set and widths, so the outer scroll bar is recalculated at the
    /// end.
    /// </summary>
    public void SetDataSource(DataTable table)
    {
        // Unbound first: Mono's grid fails when the list it shows changes under it.
        dataGridView.DataSource = null;
        m_bindingSource.DataSource = table;
        bindingNavigator.BindingSource = m_bindingSource;
        dataGridView.DataSource = m_bindingSource;
        if (table != null)
        {
            tableName = table.TableName;
        }
        ReSetHorizontalScrollBar();
    }

    /// <summary>
    /// The bar height is multiplied by the rounded-up height factor, so a factor of 1.25 doubles it
    /// and a factor of 1.0 leaves it unchanged.
    /// </summary>
    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
        base.ScaleControl(factor, specified);
        this.OnScaleControl(factor);
        hScrollBar.Height = (int)((double)hScrollBar.Height * Math.Ceiling(factor.Height));
    }

    /// <summary>
    /// A Maximum of 0 means ReSetHorizontalScrollBar found no overflow, so the grid offset is left
    /// alone in that case.
    /// </summary>
    private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
        m_hScrollBar = GetHScrollbarDGV();
        if (m_hScrollBar != null)
        {
            m_hScrollBar.Value = e.NewValue;
            if (hScrollBar.Maximum != 0)
            {
                m_DGVhorizontalScrollingOffset = e.NewValue;
                dataGridView.HorizontalScrollingOffset = m_DGVhorizontalScrollingOffset;
            }
        }
    }

    /// <summary>
    /// Returns only a visible vertical bar; when none is shown, no extra width is added to the
    /// range.
    /// </summary>
    private VScrollBar GetVScrollbarDGV()
    {
        foreach (Control control in dataGridView.Controls)
        {
            if (control is VScrollBar && control.Visible)
            {
                return (VScrollBar)control;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first horizontal bar child whether it is visible or not.
    /// </summary>
    private HScrollBar GetHScrollbarDGV()
    {
        foreach (Control control in dataGridView.Controls)
        {
            if (control is HScrollBar)
            {
                return (HScrollBar)control;
            }
        }
        return null;
    }

    /// <summary>
    /// Sum of the widths of the visible columns plus the row header width, i.e. the width the grid
    /// content needs.
    /// </summary>
    private int GetDGVAllWidth()
    {
        return dataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) + dataGridView.RowHeadersWidth;
    }

    /// <summary>
    /// Example: content 1200 wide in a grid 1000 wide gives overflow 200, plus 17 for a visible
    /// vertical bar gives 217; SmallChange becomes 10 and LargeChange 21, and Maximum ends at 238.
    /// LargeChange is added because a WinForms scroll bar reaches at most Maximum - LargeChange +
    /// 1, here 218.
    /// </summary>
    private void ReSetHorizontalScrollBar()
    {
        int dGVAllWidth = GetDGVAllWidth();
        int width = dataGridView.Size.Width;
        int overflowWidth = dGVAllWidth - width;
        if (overflowWidth > 0)
        {
            hScrollBar.Minimum = 0;
            hScrollBar.Maximum = overflowWidth;
            VScrollBar vScrollbarDGV = GetVScrollbarDGV();
            if (vScrollbarDGV != null && vScrollbarDGV.Visible)
            {
                hScrollBar.Maximum += vScrollbarDGV.Width;
            }
            // Integer division, so a Maximum below 20 gives a SmallChange of 0.
            hScrollBar.SmallChange = hScrollBar.Maximum / 20;
            hScrollBar.LargeChange = hScrollBar.Maximum / 10;
            hScrollBar.Maximum += hScrollBar.LargeChange;
        }
        else
        {
            hScrollBar.Maximum = 0;
            hScrollBar.Minimum = 0;
        }
    }

    private void NavigatorDGVUserControl_SizeChanged(object sender, EventArgs e)
    {
        SuspendLayout();
        ReSetHorizontalScrollBar();
        ResumeLayout();
    }

    /// <summary>
    /// RowIndex -1 is the header row, so header changes do not count as edits.
    /// </summary>
    private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
        if (e.RowIndex >= 0)
        {
            modified = true;
        }
    }

    /// <summary>
    /// The menu opens only for a right-click on a row that is already selected, so the copy and
    /// delete actions work on the selection the user sees.
    /// </summary>
    private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        if (useDefaultRowMenu && e.RowIndex >= 0 && dataGridView.Rows[e.RowIndex].Selected && e.Button == MouseButtons.Right)
        {
            rowMenu.Show(Control.MousePosition);
        }
    }

    /// <summary>
    /// The menu can open before the clicked row is selected; an unselected row is then made current
    /// through its first cell and selected.
    /// </summary>
    private void dataGridView_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        DataGridView dataGridView = (DataGridView)sender;
        if (e.Button == MouseButtons.Right && useDefaultRowMenu)
        {
            rowMenu.Show(Control.MousePosition);
        }
        if (!dataGridView.Rows[e.RowIndex].Selected)
        {
            dataGridView.CurrentCell = this.dataGridView.Rows[e.RowIndex].Cells[0];
            dataGridView.Rows[e.RowIndex].Selected = true;
        }
    }

    private void dataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
    {
        modified = true;
    }

    private void copyToolStripMenuItem2_Click(object sender, EventArgs e)
    {
        Clipboard.SetDataObject(CopySelectedRecords());
    }

    /// <summary>
    /// Example: table "T" with selected rows (a, b) and (c, d) gives "T::a\tb\nc\td". The new-row
    /// placeholder is skipped, and rows follow the order of SelectedRows.
    /// </summary>
    private string CopySelectedRecords()
    {
        string text = tableName + clipboardDelimiter[0];
        foreach (DataGridViewRow row in dataGridView.SelectedRows)
        {
            if (!row.IsNewRow)
            {
                text = text + GetRowString(row) + "\n";
            }
        }
        text = text.TrimEnd('\n');
        return text;
    }

    /// <summary>
    /// Null values become empty text. Trailing empty cells are lost to TrimEnd, so cells (a, null)
    /// give "a", and paste then fills the missing field with DBNull.
    /// </summary>
    private string GetRowString(DataGridViewRow dr)
    {
        string text = "";
        for (int i = 0; i < dr.Cells.Count; i++)
        {
            text = text + dr.Cells[i].Value?.ToString() + "\t";
        }
        text = text.TrimEnd('\t');
        return text;
    }

    /// <summary>
    /// The table-name part is ignored here because IsCurrentTableCopied gates this path. Each line
    /// after "::" becomes one new record, so "T::a\tb\nc\td" adds two rows. A read-only grid
    /// ignores the paste.
    /// </summary>
    private void pasteToolStripMenuItem2_Click(object sender, EventArgs e)
    {
        if (!dataGridView.ReadOnly)
        {
            string text = Clipboard.GetText();
            string[] clipboardParts = text.Split(clipboardDelimiter, StringSplitOptions.None);
            dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0];
            if (clipboardParts.Length > 1 && clipboardParts[1] != null && !clipboardParts[1].Equals(""))
            {
                string[] records = clipboardParts[1].Split('\n');
                int recordCount = records.Length;
                int i = 0;
                // NewRowIndex is read before AddNew; the record that AddNew adds is then taken to
                // sit at that index, and the index is read again for the next record.
                int newRowIndex = dataGridView.NewRowIndex;
                for (; i < recordCount; i++)
                {
                    m_bindingSource.AddNew();
                    dataGridView.CurrentCell = dataGridView.Rows[newRowIndex].Cells[0];
                    pasteString(records[i], dataGridView.CurrentRow);
                    newRowIndex = dataGridView.NewRowIndex;
                }
                modified = true;
            }
        }
    }

    /// <summary>
    /// If there are no more fields than cells, empty fields and all remaining cells get DBNull: "x"
    /// into three cells gives x, DBNull, DBNull. If there are more fields, each cell takes the
    /// field at its position, extra fields are dropped, and empty fields stay "" rather than
    /// DBNull.
    /// </summary>
    private void pasteString(string rowText, DataGridViewRow row)
    {
        // Trailing tabs and a trailing CR from Windows line endings are stripped before
        // splitting into fields.
        rowText = rowText.TrimEnd('\t');
        // Trim removes a carriage return from both ends, not only the end.
        rowText = rowText.Trim('\r');
        string[] fields = rowText.Split('\t');
        int fieldCount = fields.Length;
        int count = row.Cells.Count;
        int cellIndex = 0;
        if (fieldCount <= count)
        {
            foreach (string field in fields)
            {
                if (field != null && !field.Equals(""))
                {
                    row.Cells[cellIndex].Value = field;
                }
                else
                {
                    row.Cells[cellIndex].Value = DBNull.Value;
                }
                cellIndex++;
            }
            for (; cellIndex < count; cellIndex++)
            {
                row.Cells[cellIndex].Value = DBNull.Value;
            }
            return;
        }
        foreach (DataGridViewCell cell in row.Cells)
        {
            cell.Value = fields[cellIndex++];
        }
    }

    /// <summary>
    /// The last row, which the delete handler also treats as the placeholder for new records, is
    /// made current so the user can type a record there.
    /// </summary>
    private void addNewRecordToolStripMenuItem_Click(object sender, EventArgs e)
    {
        dataGridView.CurrentCell = dataGridView.Rows[dataGridView.Rows.Count - 1].Cells[0];
    }

    /// <summary>
    /// The last row is never removed, and nothing happens unless the grid allows user deletion.
    /// </summary>
    private void deleteRecordToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (dataGridView.AllowUserToDeleteRows)
        {
            foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
            {
                if (selectedRow != dataGridView.Rows[dataGridView.Rows.Count - 1])
                {
                    dataGridView.Rows.Remove(selectedRow);
                    modified = true;
                }
            }
        }
    }

    /// <summary>
    /// Copy runs first so the clipboard holds the rows before they are removed.
    /// </summary>
    private void cutToolStripMenuItem_Click(object sender, EventArgs e)
    {
        copyToolStripMenuItem2_Click(sender, e);
        deleteRecordToolStripMenuItem_Click(sender, e);
    }

    /// <summary>
    /// This follows the row-header pattern: an unselected column is made current through its cell
    /// in row 0 and then selected.
    /// </summary>
    private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        DataGridView dataGridView = (DataGridView)sender;
        if (e.Button == MouseButtons.Right && useDefaultColumnMenu)
        {
            columnMenu.Show(Control.MousePosition);
        }
        if (!dataGridView.Columns[e.ColumnIndex].Selected)
        {
            dataGridView.CurrentCell = this.dataGridView.Rows[0].Cells[e.ColumnIndex];
            dataGridView.Columns[e.ColumnIndex].Selected = true;
        }
    }

    /// <summary>
    /// The sort runs through the grid, because DefaultColumnSortMode is Programmatic and a single
    /// click does not sort.
    /// </summary>
    private void dataGridView_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        DataGridView dataGridView = (DataGridView)sender;
        if (ascending)
        {
            dataGridView.Sort(dataGridView.Columns[e.ColumnIndex], ListSortDirection.Ascending);
            ascending = false;
        }
        else
        {
            dataGridView.Sort(dataGridView.Columns[e.ColumnIndex], ListSortDirection.Descending);
            ascending = true;
        }
    }

    private void insertColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        UserAddingColumn(this, new EventArgs());
    }

    /// <summary>
    /// Places a text box over the selected header. Its x is the sum of the widths of all columns
    /// with a lower index, plus the row header width, minus the scroll offset: columns 100 and 80
    /// before index 2, a header of 40 and an offset of 50 give 170.
    /// </summary>
    private void renameColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        DataGridViewColumn dataGridViewColumn = dataGridView.SelectedColumns[0];
        TextBox textBox = new TextBox();
        int headerLeft = 0;
        int columnIndex = dataGridViewColumn.Index;
        for (int i = 0; i < columnIndex; i++)
        {
            headerLeft += dataGridView.Columns[i].Width;
        }
        headerLeft += dataGridView.RowHeadersWidth;
        textBox.Multiline = true;
        textBox.Size = dataGridViewColumn.HeaderCell.Size;
        int x = headerLeft - dataGridView.HorizontalScrollingOffset;
        textBox.Location = new Point(x, 0);
        textBox.Text = dataGridViewColumn.HeaderText;
        textBox.SelectAll();
        Controls.Add(textBox);
        textBox.BringToFront();
        textBox.Focus();
        textBox.BackColor = BackColor;
        // The rename is committed when the box loses focus, not on each key press.
        textBox.LostFocus += renameTextBox_LoseFocus;
        textBox.KeyDown += renameText_KeyDown;
    }

    /// <summary>
    /// Pressing Enter hides the focused box, which takes focus away from it, so
    /// renameTextBox_LoseFocus commits the rename.
    /// </summary>
    private void renameText_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Return)
        {
            ((TextBox)sender).Visible = false;
        }
    }

    /// <summary>
    /// The old name, new name and index are read before the box is disposed. The header is changed
    /// only if no AfterEditColumnName handler cancelled.
    /// </summary>
    private void renameTextBox_LoseFocus(object sender, EventArgs e)
    {
        TextBox trigger = (TextBox)sender;
        string oldName = (string)dataGridView.SelectedColumns[0].HeaderText.Clone();
        string newName = (string)trigger.Text.Clone();
        int index = dataGridView.SelectedColumns[0].Index;
        trigger.Visible = false;
        trigger.Dispose();
        ColumnRenameEventArgs columnRenameEventArgs = new ColumnRenameEventArgs(index, oldName, newName);
        this.AfterEditColumnName?.Invoke(this, columnRenameEventArgs);
        if (!columnRenameEventArgs.Cancel)
        {
            dataGridView.SelectedColumns[0].HeaderText = newName;
        }
    }

    /// <summary>
    /// Only the selected columns are reported; any removal is left to the subscriber.
    /// </summary>
    private void deleteColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        UserDeletingColumn(this, new UserRemovingColumnEventArgs(dataGridView.SelectedColumns));
    }

    /// <summary>
    /// Only the selected columns are reported; any copying is left to the subscriber.
    /// </summary>
    private void copyColumnToolStripMenuItem_Click(object sender, EventArgs e)
    {
        UserCopyingColumn(this, new UserCopyingColumnEventArgs(dataGridView.SelectedColumns));
    }

    /// <summary>
    /// Column width changes alter the overflow, so the range is recalculated and the control
    /// repainted.
    /// </summary>
    private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
    {
        ReSetHorizontalScrollBar();
        Refresh();
    }

    /// <summary>
    /// Modifiers must be exactly Control, so Ctrl+Shift+V does not paste. The clipboard tag is
    /// checked again on every press.
    /// </summary>
    private void dataGridView_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
        {
            pasteToolStripMenuItem2.Enabled = IsCurrentTableCopied();
            if (pasteToolStripMenuItem2.Enabled)
            {
                pasteToolStripMenuItem2_Click(sender, new EventArgs());
            }
        }
        if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
        {
            copyToolStripMenuItem2_Click(sender, new EventArgs());
        }
    }

    /// <summary>
    /// The menu item is refreshed each time the menu opens, because the clipboard may have changed
    /// since the last check.
    /// </summary>
    private void rowMenu_Opening(object sender, CancelEventArgs e)
    {
        pasteToolStripMenuItem2.Enabled = IsCurrentTableCopied();
    }

    /// <summary>
    /// Split always returns at least one part; clipboard text without "::" matches only if the
    /// whole text equals the table name, ignoring case under the current culture.
    /// </summary>
    private bool IsCurrentTableCopied()
    {
        string text = Clipboard.GetText();
        string[] clipboardParts = text.Split(clipboardDelimiter, StringSplitOptions.None);
        if (clipboardParts[0] != null && clipboardParts[0].Equals(tableName, StringComparison.CurrentCultureIgnoreCase))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Editing starts with the cell's whole content selected, so typing replaces it.
    /// </summary>
    private void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
    {
        dataGridView.BeginEdit(selectAll: true);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Most layout and text come from resources. The grid's built-in clipboard copy is turned off
    /// so that only CopySelectedRecords writes the clipboard, and the navigator has no add or
    /// delete buttons, so records are added and deleted only through the grid and rowMenu.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorDGVUserControl));
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
        System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
        this.panelBottom = new System.Windows.Forms.Panel();
        this.hScrollBar = new System.Windows.Forms.HScrollBar();
        this.panelBottomLeft = new System.Windows.Forms.Panel();
        this.bindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
        this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
        this.bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
        this.bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
        this.bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
        this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
        this.bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
        this.bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
        this.rowMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.copyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
        this.pasteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.addNewRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deleteRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.columnMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.insertColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.deleteColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.renameColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.copyColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.dataGridView = new Autodesk.Electrical.CustomDataGridView();
        this.panelBottom.SuspendLayout();
        this.panelBottomLeft.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).BeginInit();
        this.bindingNavigator.SuspendLayout();
        this.rowMenu.SuspendLayout();
        this.columnMenu.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
        this.SuspendLayout();
        // 
        // panelBottom
        // 
        this.panelBottom.AccessibleDescription = null;
        this.panelBottom.AccessibleName = null;
        resources.ApplyResources(this.panelBottom, "panelBottom");
        this.panelBottom.BackgroundImage = null;
        this.panelBottom.Controls.Add(this.hScrollBar);
        this.panelBottom.Controls.Add(this.panelBottomLeft);
        this.panelBottom.Font = null;
        this.panelBottom.Name = "panelBottom";
        // 
        // hScrollBar
        // 
        this.hScrollBar.AccessibleDescription = null;
        this.hScrollBar.AccessibleName = null;
        resources.ApplyResources(this.hScrollBar, "hScrollBar");
        this.hScrollBar.BackgroundImage = null;
        this.hScrollBar.Font = null;
        this.hScrollBar.Name = "hScrollBar";
        this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
        // 
        // panelBottomLeft
        // 
        this.panelBottomLeft.AccessibleDescription = null;
        this.panelBottomLeft.AccessibleName = null;
        resources.ApplyResources(this.panelBottomLeft, "panelBottomLeft");
        this.panelBottomLeft.BackgroundImage = null;
        this.panelBottomLeft.Controls.Add(this.bindingNavigator);
        this.panelBottomLeft.Font = null;
        this.panelBottomLeft.Name = "panelBottomLeft";
        // 
        // bindingNavigator
        // 
        this.bindingNavigator.AccessibleDescription = null;
        this.bindingNavigator.AccessibleName = null;
        this.bindingNavigator.AddNewItem = null;
        resources.ApplyResources(this.bindingNavigator, "bindingNavigator");
        this.bindingNavigator.BackgroundImage = null;
        this.bindingNavigator.CountItem = this.bindingNavigatorCountItem;
        this.bindingNavigator.DeleteItem = null;
        this.bindingNavigator.Font = null;
        this.bindingNavigator.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.bindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bindingNavigatorMoveFirstItem,
            this.bindingNavigatorMovePreviousItem,
            this.bindingNavigatorSeparator,
            this.bindingNavigatorPositionItem,
            this.bindingNavigatorCountItem,
            this.bindingNavigatorSeparator1,
            this.bindingNavigatorMoveNextItem,
            this.bindingNavigatorMoveLastItem});
        this.bindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
        this.bindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
        this.bindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
        this.bindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
        this.bindingNavigator.Name = "bindingNavigator";
        this.bindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
        // 
        // bindingNavigatorCountItem
        // 
        this.bindingNavigatorCountItem.AccessibleDescription = null;
        this.bindingNavigatorCountItem.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorCountItem, "bindingNavigatorCountItem");
        this.bindingNavigatorCountItem.BackgroundImage = null;
        this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
        // 
        // bindingNavigatorMoveFirstItem
        // 
        this.bindingNavigatorMoveFirstItem.AccessibleDescription = null;
        this.bindingNavigatorMoveFirstItem.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorMoveFirstItem, "bindingNavigatorMoveFirstItem");
        this.bindingNavigatorMoveFirstItem.BackgroundImage = null;
        this.bindingNavigatorMoveFirstItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
        // 
        // bindingNavigatorMovePreviousItem
        // 
        this.bindingNavigatorMovePreviousItem.AccessibleDescription = null;
        this.bindingNavigatorMovePreviousItem.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorMovePreviousItem, "bindingNavigatorMovePreviousItem");
        this.bindingNavigatorMovePreviousItem.BackgroundImage = null;
        this.bindingNavigatorMovePreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
        // 
        // bindingNavigatorSeparator
        // 
        this.bindingNavigatorSeparator.AccessibleDescription = null;
        this.bindingNavigatorSeparator.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorSeparator, "bindingNavigatorSeparator");
        this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
        // 
        // bindingNavigatorPositionItem
        // 
        this.bindingNavigatorPositionItem.AccessibleDescription = null;
        resources.ApplyResources(this.bindingNavigatorPositionItem, "bindingNavigatorPositionItem");
        this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
        // 
        // bindingNavigatorSeparator1
        // 
        this.bindingNavigatorSeparator1.AccessibleDescription = null;
        this.bindingNavigatorSeparator1.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorSeparator1, "bindingNavigatorSeparator1");
        this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
        // 
        // bindingNavigatorMoveNextItem
        // 
        this.bindingNavigatorMoveNextItem.AccessibleDescription = null;
        this.bindingNavigatorMoveNextItem.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorMoveNextItem, "bindingNavigatorMoveNextItem");
        this.bindingNavigatorMoveNextItem.BackgroundImage = null;
        this.bindingNavigatorMoveNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
        // 
        // bindingNavigatorMoveLastItem
        // 
        this.bindingNavigatorMoveLastItem.AccessibleDescription = null;
        this.bindingNavigatorMoveLastItem.AccessibleName = null;
        resources.ApplyResources(this.bindingNavigatorMoveLastItem, "bindingNavigatorMoveLastItem");
        this.bindingNavigatorMoveLastItem.BackgroundImage = null;
        this.bindingNavigatorMoveLastItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
        // 
        // rowMenu
        // 
        this.rowMenu.AccessibleDescription = null;
        this.rowMenu.AccessibleName = null;
        resources.ApplyResources(this.rowMenu, "rowMenu");
        this.rowMenu.BackgroundImage = null;
        this.rowMenu.Font = null;
        this.rowMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem2,
            this.pasteToolStripMenuItem2,
            this.toolStripSeparator3,
            this.addNewRecordToolStripMenuItem,
            this.deleteRecordToolStripMenuItem});
        this.rowMenu.Name = "rowMenu";
        this.rowMenu.Opening += new System.ComponentModel.CancelEventHandler(this.rowMenu_Opening);
        // 
        // cutToolStripMenuItem
        // 
        this.cutToolStripMenuItem.AccessibleDescription = null;
        this.cutToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
        this.cutToolStripMenuItem.BackgroundImage = null;
        this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
        this.cutToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
        // 
        // copyToolStripMenuItem2
        // 
        this.copyToolStripMenuItem2.AccessibleDescription = null;
        this.copyToolStripMenuItem2.AccessibleName = null;
        resources.ApplyResources(this.copyToolStripMenuItem2, "copyToolStripMenuItem2");
        this.copyToolStripMenuItem2.BackgroundImage = null;
        this.copyToolStripMenuItem2.Name = "copyToolStripMenuItem2";
        this.copyToolStripMenuItem2.ShortcutKeyDisplayString = null;
        this.copyToolStripMenuItem2.Click += new System.EventHandler(this.copyToolStripMenuItem2_Click);
        // 
        // pasteToolStripMenuItem2
        // 
        this.pasteToolStripMenuItem2.AccessibleDescription = null;
        this.pasteToolStripMenuItem2.AccessibleName = null;
        resources.ApplyResources(this.pasteToolStripMenuItem2, "pasteToolStripMenuItem2");
        this.pasteToolStripMenuItem2.BackgroundImage = null;
        this.pasteToolStripMenuItem2.Name = "pasteToolStripMenuItem2";
        this.pasteToolStripMenuItem2.ShortcutKeyDisplayString = null;
        this.pasteToolStripMenuItem2.Click += new System.EventHandler(this.pasteToolStripMenuItem2_Click);
        // 
        // toolStripSeparator3
        // 
        this.toolStripSeparator3.AccessibleDescription = null;
        this.toolStripSeparator3.AccessibleName = null;
        resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        // 
        // addNewRecordToolStripMenuItem
        // 
        this.addNewRecordToolStripMenuItem.AccessibleDescription = null;
        this.addNewRecordToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.addNewRecordToolStripMenuItem, "addNewRecordToolStripMenuItem");
        this.addNewRecordToolStripMenuItem.BackgroundImage = null;
        this.addNewRecordToolStripMenuItem.Name = "addNewRecordToolStripMenuItem";
        this.addNewRecordToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.addNewRecordToolStripMenuItem.Click += new System.EventHandler(this.addNewRecordToolStripMenuItem_Click);
        // 
        // deleteRecordToolStripMenuItem
        // 
        this.deleteRecordToolStripMenuItem.AccessibleDescription = null;
        this.deleteRecordToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.deleteRecordToolStripMenuItem, "deleteRecordToolStripMenuItem");
        this.deleteRecordToolStripMenuItem.BackgroundImage = null;
        this.deleteRecordToolStripMenuItem.Name = "deleteRecordToolStripMenuItem";
        this.deleteRecordToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.deleteRecordToolStripMenuItem.Click += new System.EventHandler(this.deleteRecordToolStripMenuItem_Click);
        // 
        // columnMenu
        // 
        this.columnMenu.AccessibleDescription = null;
        this.columnMenu.AccessibleName = null;
        resources.ApplyResources(this.columnMenu, "columnMenu");
        this.columnMenu.BackgroundImage = null;
        this.columnMenu.Font = null;
        this.columnMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertColumnToolStripMenuItem,
            this.deleteColumnToolStripMenuItem,
            this.renameColumnToolStripMenuItem,
            this.copyColumnToolStripMenuItem});
        this.columnMenu.Name = "columnMenu";
        // 
        // insertColumnToolStripMenuItem
        // 
        this.insertColumnToolStripMenuItem.AccessibleDescription = null;
        this.insertColumnToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.insertColumnToolStripMenuItem, "insertColumnToolStripMenuItem");
        this.insertColumnToolStripMenuItem.BackgroundImage = null;
        this.insertColumnToolStripMenuItem.Name = "insertColumnToolStripMenuItem";
        this.insertColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.insertColumnToolStripMenuItem.Click += new System.EventHandler(this.insertColumnToolStripMenuItem_Click);
        // 
        // deleteColumnToolStripMenuItem
        // 
        this.deleteColumnToolStripMenuItem.AccessibleDescription = null;
        this.deleteColumnToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.deleteColumnToolStripMenuItem, "deleteColumnToolStripMenuItem");
        this.deleteColumnToolStripMenuItem.BackgroundImage = null;
        this.deleteColumnToolStripMenuItem.Name = "deleteColumnToolStripMenuItem";
        this.deleteColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.deleteColumnToolStripMenuItem.Click += new System.EventHandler(this.deleteColumnToolStripMenuItem_Click);
        // 
        // renameColumnToolStripMenuItem
        // 
        this.renameColumnToolStripMenuItem.AccessibleDescription = null;
        this.renameColumnToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.renameColumnToolStripMenuItem, "renameColumnToolStripMenuItem");
        this.renameColumnToolStripMenuItem.BackgroundImage = null;
        this.renameColumnToolStripMenuItem.Name = "renameColumnToolStripMenuItem";
        this.renameColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.renameColumnToolStripMenuItem.Click += new System.EventHandler(this.renameColumnToolStripMenuItem_Click);
        // 
        // copyColumnToolStripMenuItem
        // 
        this.copyColumnToolStripMenuItem.AccessibleDescription = null;
        this.copyColumnToolStripMenuItem.AccessibleName = null;
        resources.ApplyResources(this.copyColumnToolStripMenuItem, "copyColumnToolStripMenuItem");
        this.copyColumnToolStripMenuItem.BackgroundImage = null;
        this.copyColumnToolStripMenuItem.Name = "copyColumnToolStripMenuItem";
        this.copyColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
        this.copyColumnToolStripMenuItem.Click += new System.EventHandler(this.copyColumnToolStripMenuItem_Click);
        // 
        // dataGridView
        // 
        this.dataGridView.AccessibleDescription = null;
        this.dataGridView.AccessibleName = null;
        dataGridViewCellStyle.BackColor = System.Drawing.Color.FromArgb(231, 238, 250);
        this.dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle;
        resources.ApplyResources(this.dataGridView, "dataGridView");
        // Not AllCells: Mono's DataGridView fails to size a column while binding adds it.
        this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.None;
        this.dataGridView.BackgroundImage = null;
        this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
        this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
        dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
        dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
        dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
        dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
        dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
        dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
        this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
        this.dataGridView.DefaultColumnSortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
        this.dataGridView.Font = null;
        this.dataGridView.GridColor = System.Drawing.Color.FromArgb(215, 238, 255);
        this.dataGridView.HasConfirmed = false;
        this.dataGridView.Name = "dataGridView";
        this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
        this.dataGridView.ColumnHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseDoubleClick);
        this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
        this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
        this.dataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView_UserDeletedRow);
        this.dataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
        this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
        this.dataGridView.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_RowHeaderMouseClick);
        this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
        // 
        // NavigatorDGVUserControl
        // 
        this.AccessibleDescription = null;
        this.AccessibleName = null;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackgroundImage = null;
        this.Controls.Add(this.panelBottom);
        this.Controls.Add(this.dataGridView);
        this.Font = null;
        this.Name = "NavigatorDGVUserControl";
        this.SizeChanged += new System.EventHandler(this.NavigatorDGVUserControl_SizeChanged);
        this.panelBottom.ResumeLayout(false);
        this.panelBottomLeft.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).EndInit();
        this.bindingNavigator.ResumeLayout(false);
        this.bindingNavigator.PerformLayout();
        this.rowMenu.ResumeLayout(false);
        this.columnMenu.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
        this.ResumeLayout(false);

    }
}
