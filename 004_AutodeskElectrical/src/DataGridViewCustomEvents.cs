/*
 * Defines the argument classes those column delegates carry. ColumnRenameEventArgs holds a column
 * index and its old and new names, all fixed at construction, plus a Cancel flag a handler may
 * set. The removing and copying classes each wrap a DataGridViewSelectedColumnCollection handed in
 * by whoever raises the event.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
    public class ColumnRenameEventArgs : EventArgs
    {
        private int columnIndex;
        private string oldColumnName;
        private string newColumnName;
        /// <summary>
        /// The only writable member; it starts false and reads back whatever value a handler last
        /// assigned.
        /// </summary>
        private bool cancel;

        public ColumnRenameEventArgs(int colIndex, string oldColName, string newColName)
        {
            columnIndex = colIndex;
            oldColumnName = oldColName;
            newColumnName = newColName;
            cancel = false;

        }
        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }
        public int ColumnIndex
        {
            get
            {
                return columnIndex;
            }
        }
        public string OldColumnName
        {
            get
            {
                return oldColumnName;
            }
        }
        public string NewColumnName
        {
            get
            {
                return newColumnName;
            }
        }
    }

    public class UserRemovingColumnEventArgs : EventArgs
    {
        private DataGridViewSelectedColumnCollection selectedColumns;
        /// <summary>
        /// Stores the given collection reference as is; a null argument is accepted and
        /// SelectedColumns returns null.
        /// </summary>
        public UserRemovingColumnEventArgs(DataGridViewSelectedColumnCollection cols)
        {
            selectedColumns = cols;
        }
        public DataGridViewSelectedColumnCollection SelectedColumns
        {
            get
            {
                return selectedColumns;
            }
        }
    }

    public class UserCopyingColumnEventArgs : EventArgs
    {
        private DataGridViewSelectedColumnCollection selectedColumns;
        /// <summary>
        /// Same shape as UserRemovingColumnEventArgs: the reference is kept unchanged and exposed
        /// read-only.
        /// </summary>
        public UserCopyingColumnEventArgs(DataGridViewSelectedColumnCollection cols)
        {
            selectedColumns = cols;
        }
        public DataGridViewSelectedColumnCollection SelectedColumns
        {
            get
            {
                return selectedColumns;
            }
        }
    }
}
