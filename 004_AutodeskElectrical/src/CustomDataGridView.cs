/*
 * DataGridView subclass that switches between whole-column and whole-row selection depending on
 * which header is clicked. It gives every added column a shared sort mode, remembers a cell's
 * value when editing starts, and scales the row header width along with the control. It also
 * carries a confirmation flag that outside code reads and writes; the grid itself only sets it to
 * false in the constructor.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Autodesk.Electrical
{
    public class CustomDataGridView : DataGridView
    {
        /// <summary>
        /// Applied to each column as it is added; Programmatic by default. That keeps headers from
        /// sorting by themselves and allows FullColumnSelect, which WinForms rejects while any
        /// column's sort mode is Automatic.
        /// </summary>
        private DataGridViewColumnSortMode defaultSortMode;
        private bool hasConfirmed;     // true if having confirmed data grid view changes.
        /// <summary>
        /// Value of the cell as it was when its edit began. Stays null until the first edit.
        /// </summary>
        private object oldVal;
        /// <summary>
        /// Last factor passed to ScaleControl, starting at 1.0 by 1.0.
        /// </summary>
        private SizeF m_scaleFactor = new SizeF(1.0f, 1.0f);

        #region Constructor&Destructor

        public CustomDataGridView()
		{
            defaultSortMode = DataGridViewColumnSortMode.Programmatic;
            hasConfirmed = false;
		}
        #endregion

        #region Property

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HasConfirmed
        {
            get
            {
                return (this.hasConfirmed);
            }

            set
            {
                this.hasConfirmed = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DataGridViewColumnSortMode DefaultColumnSortMode
        {
            get
            {
                return (this.defaultSortMode);
            }

            // Affects only columns added after the change; existing columns keep their sort mode.
            set
            {
                this.defaultSortMode = value;
            }
        }

        public object OldValue
        {
            get
            {
                return oldVal;
            }
        }
        #endregion

        #region Override Functions

        /// <summary>
        /// re-define the event when click on column header.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The mode changes before the base handler runs, so the clicked column is selected in
            // column mode.
            if (this.SelectionMode != DataGridViewSelectionMode.FullColumnSelect)
                this.SelectionMode = DataGridViewSelectionMode.FullColumnSelect;
            base.OnColumnHeaderMouseClick(e);
        }

        /// <summary>
        /// re-define the event when click on the row header.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (this.SelectionMode != DataGridViewSelectionMode.FullRowSelect)
                this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            base.OnRowHeaderMouseClick(e);
        }

        protected override void OnColumnHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            // A double click on a column header leaves the grid in row selection, even where a
            // preceding single click switched it to column selection.
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            base.OnColumnHeaderMouseDoubleClick(e);
        }

        /// <summary>
        /// set the default sort mode.
        /// </summary>
        /// <param name="e"> </param>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            e.Column.SortMode = defaultSortMode;
            base.OnColumnAdded(e);
        }

        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            // Captured before base raises CellBeginEdit, so CellBeginEdit handlers can already
            // read OldValue.
            oldVal = this.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            base.OnCellBeginEdit(e);
        }

        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            // Stores the factor, scales through the base class, then multiplies the row header
            // width by the horizontal factor and rounds it. A width of 40 at factor 1.25 becomes
            // 50.
            m_scaleFactor = new SizeF(factor.Width, factor.Height);
            base.ScaleControl(factor, specified);
            // Row header will not scale with the controls, So scale it Manually.
            this.RowHeadersWidth = (int)Math.Round(this.RowHeadersWidth * factor.Width);
        }
        #endregion
    }
}
