/*
 * Provides a dialog for browsing and editing standards-database tables: a tree on the left lists
 * tables under group nodes, and each opened table appears as a tab holding a grid bound to a
 * DataTable. All database work goes through the DBInterface, while the shared DataSet caches every
 * open table under its own name, and tree node keys, DataSet table names and padded tab titles
 * must stay in step. Commands from the context menu, keyboard and buttons open, delete, copy,
 * paste and save tables, and grid events add, copy and drop columns. Closing the form first walks
 * all tabs so unsaved changes can be saved, discarded or cancelled.
 */
using Autodesk.ACE;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.Electrical
{
	public class EditorForm : Form
	{
		/// <summary>
		/// Help topic passed with ACEHELPFILENAME to InvokeHelp by HelpManual.
		/// </summary>
		const string ACEHELPTOPIC = "electrical_standards_database_editor_dialog";
		/// <summary>
		/// Button ids compared against the result of the SaveTables task dialog in saveBtn_Click;
		/// any other result, including CANCEL, saves nothing.
		/// </summary>
		const int SAVECURRENT = 1001;
		const int SAVEALL = 1002;
		const int CANCEL = 1003;

		/// <summary>
		/// Resolved once per form instance, when the field initializer runs before the constructor
		/// body.
		/// </summary>
		string ACEHELPFILENAME = AceLoader.UIUtils.GetHelpFile();


		/// <summary>
		/// True while the constructor loads names from the database, so insertToTree adds them
		/// unchanged; after a successful load it turns false and each later insert goes through
		/// getNewName.
		/// </summary>
		private bool firstRun;
		/// <summary>
		/// Set when loading the table list throws, after the connection-error dialog; exposed
		/// through DBConnError so the caller can check it after constructing the form.
		/// </summary>
		private bool dbConnError;
		private DBInterface dbinterface;
		/// <summary>
		/// Cache of loaded tables keyed by table name; a table stays here while its tab is open and
		/// is removed when the tab closes or the table is deleted.
		/// </summary>
		private DataSet dataset;
		internal bool DBConnError
		{
			get { return dbConnError; }
		}


		/// <summary>
		/// InitializeComponent must run before populateTableList, because filling the list needs
		/// tableTree to exist; firstRun is set first so loaded names are not renamed.
		/// </summary>
		public EditorForm()
		{
			this.firstRun = true;
			this.dbinterface = new DBInterface();
			this.dataset = new DataSet();
			this.InitializeComponent();

			this.populateTableList();
			this.tableTree.Select();
			this.Icon = AceMgdUtils.General.GetProductIcon(16, 16);
		}


		/// <summary>
		/// Walks tabs from last to first because each successful close removes a page and shifts
		/// the indices of later ones. A Cancel answer stops the walk, and any tab still open
		/// afterwards (cancelled or failed to save) cancels the form close.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// close opened table window in reverse order
			CloseEventArgs closeArg;
			for (int i = tableTab.TabPages.Count - 1; i >= 0; i--)
			{
				closeArg = new CloseEventArgs(i);
				tableTab_OnClose(tableTab, closeArg);
				if (closeArg.BIsCancel) break;
			}

			if (tableTab.TabPages.Count > 0) e.Cancel = true;

			base.OnFormClosing(e);
		}


		/// <summary>
		/// Intercepts key-down and system key-down messages (0x100, 0x104) before child controls
		/// see them, so Esc closes the form and F1 opens help even while a grid cell has focus.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message m, Keys k)
		{
			// process key down messages
			if ((m.Msg == 0x100 || m.Msg == 0x104))
			{
				//press Esc
				if (k == Keys.Escape)
				{
					this.Close();
					return true;
				}

				//press F1
				if (k == Keys.F1)
				{
					HelpManual();
					return true;
				}
			}
			return base.ProcessCmdKey(ref m, k);
		}


		/// <summary>
		/// Returns a name not yet in the tree, or null when none is found. An existing name gets
		/// the IDS_COPYOF text and "_" in front; while that still exists, each IDS_COPY text in it
		/// is replaced with IDS_COPY plus "(1)", "(2)", "(3)" and "(4)" in turn, and once
		/// copyNumber reaches 5 the result is null.
		/// </summary>
		private String getNewName(String name)
		{
			int copyNumber = 1;

			if (tableNameExist(name))
			{
				name = AeDBEditor.RM.GetString("IDS_COPYOF") + "_" + name;
			}

			String tempName = name;

			while (tableNameExist(name) && copyNumber <= 5)
			{
				if (copyNumber == 5)
				{
					name = null;
					break;
				}

				name = tempName.Replace(AeDBEditor.RM.GetString("IDS_COPY"),
					AeDBEditor.RM.GetString("IDS_COPY") + "(" + copyNumber++ + ")");
			}
			return name;
		}


		// Check whether a name exists in the tree
		private bool tableNameExist(String name)
		{
			// Only second-level nodes are compared, so a group name alone never counts as a table;
			// the match ignores case under the current culture.
			foreach (TreeNode parent in this.tableTree.Nodes)
			{
				foreach (TreeNode child in parent.Nodes)
				{
					if (child.Text.Equals(name, StringComparison.CurrentCultureIgnoreCase))
						return true;
				}
			}
			return false;
		}


		// Populate the tree
		private void populateTableList()
		{
			// The default-table group is added before the load with its resource text as both key
			// and label, so it appears even when it has no children.
			this.tableTree.Nodes.Add(AeDBEditor.RM.GetString("IDS_DEFAULTTABLE"),
				AeDBEditor.RM.GetString("IDS_DEFAULTTABLE"));
			try
			{
				string table;
				List<string> list = dbinterface.GetTableList();
				for (int i = 0; i < list.Count; i++)
				{
					table = list[i];
					insertToTree(table);
				}
				// Reached only if every insert succeeded, so after a load failure firstRun stays
				// true.
				firstRun = false;
				tableTree.Sort();
			}
			catch (Exception)
			{
				Dictionary<string, string> map = new Dictionary<string, string>();
				TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "Standard.DBConnectionError", map).Show(this);
				dbConnError = true;
			}
		}


		/// <summary>
		/// Puts a table under the root keyed by its NameParser group, creating that root on first
		/// use. After the initial load the name may be renamed or rejected by getNewName; a null
		/// result adds nothing and is returned so the caller can tell.
		/// </summary>
		private string insertToTree(string name)
		{
			if (!firstRun) name = getNewName(name);

			if (name != null)
			{
				string nodeName = NameParser.getGroup(name);
				if (tableTree.Nodes[nodeName] == null) tableTree.Nodes.Add(nodeName, nodeName);
				tableTree.Nodes[nodeName].Nodes.Add(name, name);
			}
			return name;
		}


		private void tableTree_DoubleClick(object sender, EventArgs e)
		{
			// Level 0 nodes are groups, so double-clicking a group opens nothing.
			if (((TreeView)sender).SelectedNode != null && ((TreeView)sender).SelectedNode.Level != 0)
			{
				String tableName = ((TreeView)sender).SelectedNode.Text;
				openTableTab(tableName);
			}
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			openTable();
		}

		private void openTable()
		{
			// Opens a tab for every selected node, in selection order.
			foreach (TreeNode node in tableTree.SelectedNodes)
			{
				openTableTab(node.Text);
			}
		}

		private void tableTree_NodeMouseClick(Object sender, TreeNodeMouseClickEventArgs e)
		{
			// A right-click on a node outside the current multi-selection replaces the selection
			// with the node under the cursor; a click inside the selection keeps it so menu
			// commands act on all selected tables.
			if (e.Button == MouseButtons.Right)
			{
				bool inSelection = false;
				for (int i = 0; i < tableTree.SelectedNodes.Count; i++)
				{
					if (tableTree.SelectedNodes[i] == e.Node)
					{
						inSelection = true;
						break;
					}
				}
				if (!inSelection) tableTree.SelectedNode = tableTree.GetNodeAt(e.Location);

				// The menu is not shown when the selection is a group node.
				if (tableTree.SelectedNode == null || tableTree.SelectedNode.Level != 0)
				{
					tableTreeItemMenu.Show(Control.MousePosition);
				}
			}
		}


		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			deleteTable();
		}

		private void deleteTable()
		{
			// Nothing is removed unless the DeleteTable dialog returns Yes.
			Dictionary<string, string> map = new Dictionary<string, string>();
			if (TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.DeleteTable", map).Show(this) == (int)DialogResult.Yes)
			{
				// Works on a snapshot of the selection taken before any node is removed from the
				// tree.
				ArrayList deletingArray = (ArrayList)tableTree.SelectedNodes.Clone();
				try
				{
					// For each table: drop it from the database, drop its cached DataTable, remove
					// its node, remove its group if now empty, and close any open tab for it. An
					// exception ends the loop, so tables after the failing one are kept and one
					// OperationFailed dialog is shown.
					foreach (TreeNode node in deletingArray)
					{
						String tableName = node.Text;

						dbinterface.RemoveTable(tableName);

						if (dataset.Tables[tableName] != null) dataset.Tables.Remove(tableName);
						// From its group: under Mono, Nodes.Remove drops only a root's own nodes.
						node.Remove();
						string nodeName = NameParser.getGroup(tableName);
						if (tableTree.Nodes[nodeName] != null && tableTree.Nodes[nodeName].Nodes.Count == 0)
						{
							tableTree.Nodes.Remove(tableTree.Nodes[nodeName]);
						}
						// Open tabs are found by the padded title that openTableTab gives them.
						TableTabPage page = tableTab.getTab(wrapString(tableName));
						if (page != null)
						{
							tableTab.TabPages.Remove(page);
							page.Dispose();
						}
					}
				}
				catch (Exception)
				{
					string opearation = AeDBEditor.RM.GetString("IDS_DELETETABLE");

					Dictionary<string, string> map1 = new Dictionary<string, string>();
					map1.Add("operation", opearation);
					TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map1).Show(this);
				}
			}
		}


		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			tableCopy();
		}

		/// <summary>
		/// Puts the selected node texts on the clipboard joined by commas, e.g. tables A and B give
		/// "A,B"; pasteTable and ClipboardContainingTableName split that text on the same comma.
		/// </summary>
		private void tableCopy()
		{
			string names = "";
			for (int i = 0; i < tableTree.SelectedNodes.Count; i++)
			{
				names += ((TreeNode)tableTree.SelectedNodes[i]).Text;
				if (i != tableTree.SelectedNodes.Count - 1) names += ",";
			}
			Clipboard.SetText(names);
		}


		private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			pasteTable();
		}

		/// <summary>
		/// Copies each clipboard name that exists in the tree under a new name asked from
		/// CopyTableDialog; names not in the tree are skipped without a message.
		/// </summary>
		private void pasteTable()
		{
			String[] tableNames = Clipboard.GetText().Split(',');
			bool nodeInserted = false;
			CopyTableDialog copyTableDialog = new CopyTableDialog();

			copyTableDialog.initPosition(this.Location, this.Size);

			for (int i = 0; i < tableNames.Length; i++)
			{
				String name = tableNames[i];
				if (tableNameExist(name))
				{
					copyTableDialog.initVar(name);
					String newName = "";
					bool cancelled = false;
					try
					{
						// Asks again until the typed name is free; a taken name shows the
						// CopyTable dialog and repeats. Cancel ends the whole paste, not just this
						// name.
						while (newName.Equals("") || tableNameExist(newName))
						{
							DialogResult r = copyTableDialog.ShowDialog(this);
							if (r == DialogResult.OK)
							{
								newName = copyTableDialog.Input;
								if (!tableNameExist(newName))
								{
									// The copy is made in the database and the DataSet before the
									// node is added; insertToTree keeps the name unchanged because
									// it was just checked as unused.
									dbinterface.CopyTable(name, newName, dataset);
									insertToTree(newName);
									nodeInserted = true;
									break;
								}
								else
								{
									Dictionary<string, string> map = new Dictionary<string, string>();
									map.Add("tableName", newName);
									TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.CopyTable", map).Show(this);
								}
							}
							else if (r == DialogResult.Cancel)
							{
								// Click cancel, then stop pasting
								cancelled = true;
								break;
							}
						}
					}
					catch (Exception)
					{
						string operation = AeDBEditor.RM.GetString("IDS_COPYTABLE");

						Dictionary<string, string> map1 = new Dictionary<string, string>();
						map1.Add("operation", operation);
						TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map1).Show(this);
					}
					if (cancelled) break;
				}
			}
			// Sorting once at the end keeps each new node in order inside its group.
			if (nodeInserted) tableTree.Sort();
		}

		private void tableTreeItemMenu_Opening(object sender, CancelEventArgs e)
		{
			// Paste is enabled only when every comma-separated clipboard entry names an existing
			// table.
			tableTreeItemMenu.Items["pasteToolStripMenuItem"].Enabled = ClipboardContainingTableName();
		}

		private bool ClipboardContainingTableName()
		{
			String[] tableNames = Clipboard.GetText().Split(',');
			foreach (String name in tableNames)
			{
				if (!tableNameExist(name)) return false;
			}
			return true;
		}

		private void tableTree_KeyDown(object sender, KeyEventArgs e)
		{
			// Shortcuts act only when the focused node has a parent, i.e. is a table and not a
			// group.
			if (tableTree.SelectedNode != null && tableTree.SelectedNode.Parent != null)
			{
				//ctrl+c
				if (e.Control)
				{
					switch (e.KeyValue)
					{
						case (int)Keys.C:
							tableCopy();
							break;
						case (int)Keys.V:
							pasteTable();
							break;
					}
				}

				// KeyData includes modifiers, so these cases match only bare Enter and Delete.
				switch (e.KeyData)
				{
					case Keys.Enter:
						openTable();
						break;
					case Keys.Delete:
						deleteTable();
						break;
				}
			}
		}

		/// <summary>
		/// An already-open table just has its tab selected. Otherwise grid event handlers are
		/// attached before LoadTable and SetDataSource, so that ColumnAdded runs for each generated
		/// column (hiding ID, replacing CODE with a combo box). Fixed-schema tables lose the
		/// default column menu and fixed-content tables become read-only with no row deletion.
		/// </summary>
		private void openTableTab(String tableName)
		{
			String tabName = wrapString(tableName);
			TableTabPage tablePage = tableTab.getTab(tabName);
			if (tablePage != null)
			{
				tableTab.SelectedTab = tablePage;
			}
			else
			{
				try
				{
					TableTabPage page = new TableTabPage(tabName);
					if (dbinterface.IsFixedSchema(tableName))
					{
						page.GridView.UseDefaultColumnMenu = false;
					}
					page.GridView.DGV.ColumnAdded += new DataGridViewColumnEventHandler(dataGridView_ColumnAdded);
					page.GridView.UserAddingColumn += new EventHandler(dataGridView_UserAddingColumn);
					page.GridView.UserDeletingColumn += new UserDeletingColumnEventHandler(dataGridView_ColumnRemoved);
					page.GridView.UserCopyingColumn += new UserCopyingColumnEventHandler(dataGridView_UserCopyingColumn);

					dbinterface.LoadTable(tableName, dataset);
					page.GridView.DGV.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);
					page.GridView.DGV.CellBeginEdit += new DataGridViewCellCancelEventHandler(dataGridView_CellBeginEdit);
					// dataGridView_AddComboBoxColumn is attached after dataGridView_ColumnAdded,
					// so it runs second for each added column.
					if (tableName.Contains("MOTOR_I_MAP"))
					{
						page.GridView.DGV.ColumnAdded += new DataGridViewColumnEventHandler(dataGridView_AddComboBoxColumn);
						page.GridView.DGV.DataError += new DataGridViewDataErrorEventHandler(Motor_I_Map_ComboColDataError);
					}
					page.GridView.SetDataSource(dataset.Tables[tableName]);

					if (dbinterface.IsFixedContent(tableName))
					{
						page.GridView.DGV.ReadOnly = true;
						page.GridView.DGV.AllowUserToDeleteRows = false;
					}

					tableTab.TabPages.Add(page);
					tableTab.SelectedTab = page;

					page.GridView.DGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
					// Runs after binding, since the CODE column exists only once the grid has
					// generated its columns.
					if (tableName.Contains("OPT")) page.GridView.DGV.Columns["CODE"].ReadOnly = true;
				}
				catch (OutOfMemoryException)
				{
					Dictionary<string, string> map = new Dictionary<string, string>();
					TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OutOfMemory", map).Show(this);
				}
				catch (Exception)
				{
					string operation = AeDBEditor.RM.GetString("IDS_OPENTABLE");

					Dictionary<string, string> map1 = new Dictionary<string, string>();
					map1.Add("operation", operation);
					TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map1).Show(this);
				}
			}
		}

		/// <summary>
		/// Tab titles are the table name plus six spaces; every getTab lookup must use this same
		/// wrap, and the code that reads titles back calls Trim to recover the name.
		/// </summary>
		private String wrapString(String name)
		{
			return name + "      ";
		}


		// Close table tab with event handling
		private void tableTab_OnClose(object sender, CloseEventArgs e)
		{
			CustomTabControl strip = (CustomTabControl)sender;
			TableTabPage page = (TableTabPage)strip.TabPages[e.TabIndex];
			string name = page.Text.Trim();

			if (page.GridView.Modified == true)
			{
				int drt;
				Dictionary<string, string> map = new Dictionary<string, string>();
				map.Add("tableName", name);
				drt = TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.TableUpdate", map).Show(this);
				if (drt == (int)DialogResult.Yes)
				{
					try
					{
						dbinterface.UpdateDatabase(dataset.Tables[name]);
						dataset.Tables[name].Dispose();
						dataset.Tables.Remove(name);
						page.GridView.Modified = false;
						strip.TabPages.Remove(page);
						page.Dispose();
					}
					catch (Exception)
					{
						string operation = AeDBEditor.RM.GetString("IDS_SAVETABLE");

						Dictionary<string, string> map1 = new Dictionary<string, string>();
						map1.Add("operation", operation);
						TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map1).Show(this);
					}
				}
				else if (drt == (int)DialogResult.No)
				{
					page.GridView.Modified = false;
					dataset.Tables.Remove(name);
					strip.TabPages.Remove(page);
					page.Dispose();
				}
				else
				{
					e.BIsCancel = true;
				}
			}
			else
			{
				dataset.Tables[name].Dispose();
				dataset.Tables.Remove(name);
				strip.TabPages.Remove(page);
				page.Dispose();
			}
		}

		/// <summary>
		/// For MOTOR_I_MAP tables, swaps a generated CODE text column for a combo box whose choices
		/// are the columns of the matching MOTOR_I_CALC table, when that table is in the tree.
		/// Inserting the combo column at index 0 raises ColumnAdded again, and the type check stops
		/// that second call from repeating the swap.
		/// </summary>
		private void dataGridView_AddComboBoxColumn(object sender, DataGridViewColumnEventArgs e)
		{
			// first column saves "CODE", replace ComboBoxColumn
			if (e.Column.Name.Equals("CODE", StringComparison.CurrentCultureIgnoreCase)
				&& e.Column.GetType() != typeof(DataGridViewComboBoxColumn))
			{
				// The page is reached as the grand-parent of the grid, and its padded title is
				// trimmed to get the table name.
				string tableName = ((TableTabPage)e.Column.DataGridView.Parent.Parent).Text.Trim().Replace("MOTOR_I_MAP", "MOTOR_I_CALC");
				if (this.tableTree.Nodes[NameParser.getGroup(tableName)].Nodes[tableName] != null)
				{
					DataGridView dgv = (DataGridView)sender;
					dgv.Columns.Remove(e.Column);

					// add a ComboBoxColumn
					DataGridViewComboBoxColumn c = createComboBoxColumn("CODE");
					String[] s = dbinterface.GetTableColumnName(tableName, dataset);
					s = FilterColName(s);
					c.DataSource = s;
					dgv.Columns.Insert(0, c);
				}
			}
		}



		/* Filter columns and only allow ref column or ID column to be shown in LookUpFrom */
		private String[] FilterColName(String[] colNames)
		{
			// Sized one slot smaller than the input: slot 0 holds DBNull's text as the first
			// choice, then names other than ID and TYPE follow in order. Example: ID, TYPE, A, B
			// gives DBNull's text, A, B.
			String[] result = new String[colNames.Length - 1];
			result[0] = DBNull.Value.ToString();
			int nextIndex = 1;
			for (int i = 0; i < colNames.Length; i++)
			{
				if (!colNames[i].Equals("ID", StringComparison.CurrentCultureIgnoreCase)
					&& !colNames[i].Equals("TYPE", StringComparison.CurrentCultureIgnoreCase))
				{
					result[nextIndex++] = colNames[i];
				}
			}
			return result;
		}


		private DataGridViewComboBoxColumn createComboBoxColumn(string colName)
		{
			DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
			column.DataPropertyName = colName;
			column.HeaderText = colName;
			column.Name = colName;
			return column;
		}


		// Handle the DataError Event for LookUpFrom reference
		private void Motor_I_Map_ComboColDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Reports only the first CODE error on this grid: once HasConfirmed is true this
			// handler ignores later ones. The cell is reset to DBNull's text before the
			// RefNotFound dialog appears.
			CustomDataGridView dgv = (CustomDataGridView)sender;
			if (dgv.Columns[e.ColumnIndex].Name.Equals("CODE", StringComparison.CurrentCultureIgnoreCase)
				&& !dgv.HasConfirmed)
			{
				dgv.HasConfirmed = true;
				dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = DBNull.Value.ToString();

				Dictionary<string, string> map = new Dictionary<string, string>();
				map.Add("CODE", dgv.Columns[e.ColumnIndex].Name);
				TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.RefNotFound", map).Show(this);
			}
		}


		// Handle the DataError Event for LookUpFrom reference
		private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handles all data errors except the CODE column of MOTOR_I_MAP tables, which
			// Motor_I_Map_ComboColDataError covers; after the dialog an active editor is reset to
			// the cell's OldValue.
			CustomDataGridView dgv = (CustomDataGridView)sender;
			if (!((NavigatorDGVUserControl)dgv.Parent).TableName.Contains("MOTOR_I_MAP") ||
				!dgv.Columns[e.ColumnIndex].Name.Equals("CODE", StringComparison.CurrentCultureIgnoreCase))
			{
				Dictionary<string, string> map = new Dictionary<string, string>();
				TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.DataError", map).Show(this);
				if (dgv.EditingControl != null) dgv.EditingControl.Text = dgv.OldValue.ToString();
			}
		}


		private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// Cells in a DEFAULT column are never edited directly: normal editing is cancelled and
			// a LookUpSelection dialog chooses a lookup. With lookup "L" and list text "X" from
			// AceCommonUtil.GetList the cell becomes "WDBLKNAM=L;X"; a null list leaves the cell
			// unchanged.
			if (((DataGridView)sender).Columns[e.ColumnIndex].Name.Equals("DEFAULT", StringComparison.CurrentCultureIgnoreCase))
			{
				e.Cancel = true;
				LookUpSelection dlgLookUpSel = new LookUpSelection();
				if (dlgLookUpSel.ShowDialog(this) == DialogResult.OK)
				{
					// The form is disabled while GetList runs, then re-enabled and reactivated.
					this.Enabled = false;
					String s = AceCommonUtil.GetList(dlgLookUpSel.LookUp);
					if (s != null)
					{
						s = string.Format("WDBLKNAM={0};", dlgLookUpSel.LookUp) + s;
						((DataGridView)sender).CurrentCell.Value = s;
					}
					this.Enabled = true;
					this.Activate();
				}
			}
		}


		private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			DataGridView dataGridView = (DataGridView)sender;
			// Programmatic sort mode stops header clicks from sorting the grid automatically.
			e.Column.SortMode = DataGridViewColumnSortMode.Programmatic;

			// Hide the ID column
			if (e.Column.Name.Equals("ID", StringComparison.CurrentCultureIgnoreCase))
			{
				// Removes ID only from the grid view; the DataTable still holds the column.
				dataGridView.Columns.Remove(e.Column);
			}
		}


		/// <summary>
		/// Compares names ignoring case under the current culture, the same way as the tree checks.
		/// </summary>
		private bool columnNameExist(DataTable table, String colName)
		{
			foreach (DataColumn col in table.Columns)
			{
				if (col.ColumnName.Equals(colName, StringComparison.CurrentCultureIgnoreCase)) return true;
			}
			return false;
		}


		/// <summary>
		/// Column widths are saved by position before the grid is rebound, because rebinding
		/// regenerates every column at its default width.
		/// </summary>
		private void dataGridView_UserAddingColumn(object sender, EventArgs e)
		{
			Queue queue = new Queue();
			DataGridView dataGridView = ((NavigatorDGVUserControl)sender).DGV;
			string tableName = ((NavigatorDGVUserControl)sender).TableName;

			foreach (DataGridViewColumn col in dataGridView.Columns)
			{
				queue.Enqueue(col.Width);
			}

			NewColumnDialog newColdlg = new NewColumnDialog();
			DialogResult dr = newColdlg.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				string newColName = newColdlg.NewColumnName;
				string newColType = newColdlg.NewColumnType;
				DataTable table = dataset.Tables[tableName];

				// A name that already exists, in any case, is refused with the ColNameExist dialog
				// and nothing changes.
				if (columnNameExist(table, newColName))
				{
					Dictionary<string, string> map4 = new Dictionary<string, string>();
					map4.Add("newColName", newColName);
					TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.ColNameExist", map4).Show(this);
					return;
				}

				InsertColumn(tableName, newColName, newColType);

				dataGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
				((NavigatorDGVUserControl)sender).SetDataSource(null);
				((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
				dataGridView.Hide();

				// Saved widths are restored to the first columns by position; the new column,
				// added last, keeps its default width.
				int i = 0;
				while (queue.Count != 0)
				{
					dataGridView.Columns[i++].Width = (int)queue.Dequeue();
				}
				dataGridView.Show();
			}
		}


		/// <summary>
		/// Maps "TEXT" to String and "NUMBER" to Double for the DataSet column. The database column
		/// is added first, so if that throws the DataSet is not changed and only the
		/// OperationFailed dialog appears; callers can detect failure by checking columnNameExist
		/// afterwards.
		/// </summary>
		private void InsertColumn(String tableName, String newColName, String newColType)
		{
			Type myType = null;
			switch (newColType)
			{
				case "TEXT":
					myType = typeof(System.String);
					break;
				case "NUMBER":
					myType = typeof(System.Double);
					break;
			}
			try
			{
				// Database
				dbinterface.AddColumn(tableName, newColName, newColType);
				// Datasource
				dataset.Tables[tableName].Columns.Add(newColName, myType);
			}
			catch (Exception)
			{
				string operation = AeDBEditor.RM.GetString("IDS_INSERTCOLUMN");

				Dictionary<string, string> map2 = new Dictionary<string, string>();
				map2.Add("operation", operation);
				TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map2).Show(this);
			}
		}


		private void dataGridView_ColumnRemoved(object sender, UserRemovingColumnEventArgs e)
		{
			// The table name comes from the trimmed title of the grid's parent tab page.
			String tableName = ((NavigatorDGVUserControl)sender).Parent.Text.Trim(), colName;
			Queue queue = new Queue();
			Queue deletedColNames = new Queue();
			DataGridView dataGridView = ((NavigatorDGVUserControl)sender).DGV;

			foreach (DataGridViewColumn col in dataGridView.Columns)
			{
				// Only widths of columns not selected for removal are saved, so they line up with
				// the columns left after rebinding.
				if (!e.SelectedColumns.Contains(col)) queue.Enqueue(col.Width);
			}

			try
			{
				// Each selected column is handled separately: fixed columns are refused with a
				// message, and others are dropped in the database at once if confirmed. Removal
				// from the DataSet is deferred until every selected column has been handled.
				for (int i = e.SelectedColumns.Count - 1; i >= 0; i--)
				{
					colName = e.SelectedColumns[i].Name;
					if (!dbinterface.IsFixedColumn(tableName, colName))
					{
						Dictionary<string, string> map1 = new Dictionary<string, string>();
						map1.Add("colName", colName);
						if (TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.DeleteColumn", map1).Show(this) == (int)DialogResult.Yes)
						{
							dbinterface.DropColumn(tableName, e.SelectedColumns[i].Name);
							deletedColNames.Enqueue(e.SelectedColumns[i].Name);
						}
					}
					else
					{
						Dictionary<string, string> map2 = new Dictionary<string, string>();
						map2.Add("colName", colName);
						TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.DeleteFixedColumn", map2).Show(this);
					}
				}

				// Remove the column in Data source
				while (deletedColNames.Count != 0)
				{
					dataset.Tables[tableName].Columns.Remove((string)deletedColNames.Dequeue());
				}

				dataGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
				((NavigatorDGVUserControl)sender).SetDataSource(null);
				((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
				dataGridView.Hide();

				int n = 0;
				while (queue.Count != 0)
				{
					dataGridView.Columns[n++].Width = (int)queue.Dequeue();
				}
				dataGridView.Show();
			}
			catch (Exception)
			{
				string operation = AeDBEditor.RM.GetString("IDS_DELETECOLUMN");

				Dictionary<string, string> map = new Dictionary<string, string>();
				map.Add("operation", operation);
				TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map).Show(this);
			}
		}


		/// <summary>
		/// Copies each selected column under a name from CopyColumnDialog, with the same type and
		/// values. A blank or taken name prompts again; Cancel, or an InsertColumn that left no
		/// column, ends the whole operation, so remaining selected columns are not copied.
		/// </summary>
		private void dataGridView_UserCopyingColumn(object sender, UserCopyingColumnEventArgs e)
		{
			string colName, newColName;
			String tableName = ((NavigatorDGVUserControl)sender).TableName, columnType;
			bool exit = false, copied = false;
			DataGridView dataGridView = ((NavigatorDGVUserControl)sender).DGV;
			DataGridViewSelectedColumnCollection cols = e.SelectedColumns;
			DataTable table = dataset.Tables[tableName];

			CopyColumnDialog newColdlg = new CopyColumnDialog();
			newColdlg.initPosition(this.Location, this.Size);


			Queue queue = new Queue();
			foreach (DataGridViewColumn col in dataGridView.Columns)
			{
				queue.Enqueue(col.Width);
			}

			foreach (DataGridViewColumn c in cols)
			{
				colName = c.Name;
				// GetColumnType reduces the DataTable type to the "TEXT" or "NUMBER" keyword that
				// InsertColumn expects.
				columnType = GetColumnType(table, colName);

				newColdlg.ResetVar();
				newColdlg.setDialogText(colName);
				copied = false;
				while (!copied)
				{
					if (newColdlg.ShowDialog(this) == DialogResult.OK)
					{
						// The source column's index is read before rebinding; the new column is
						// appended at the end, so the other columns keep the same positions
						// afterwards.
						int index = dataGridView.Columns[colName].Index;
						newColName = newColdlg.NewColName;
						if (!newColName.Trim().Equals("") && !columnNameExist(table, newColName))
						{
							InsertColumn(table.TableName, newColName, columnType);
							if (!columnNameExist(table, newColName))
							{
								exit = true;
								break;
							}

							dataGridView.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
							((NavigatorDGVUserControl)sender).SetDataSource(null);
							((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
							dataGridView.Hide();

							// Each saved width is dequeued and enqueued again, so the queue still
							// holds all widths for the next selected column.
							int l = queue.Count;
							for (int i = 0; i < l; i++)
							{
								int cw = (int)queue.Dequeue();
								queue.Enqueue(cw);
								dataGridView.Columns[i].Width = cw;
							}


							// Copies the source cell into the new last column for every row except
							// the last, setting CurrentCell to each target cell before writing it.
							for (int i = 0; i < dataGridView.Rows.Count - 1; i++)
							{
								dataGridView.CurrentCell = dataGridView.Rows[i].Cells[dataGridView.Columns.Count - 1];
								dataGridView.Rows[i].Cells[dataGridView.Columns.Count - 1].Value = dataGridView.Rows[i].Cells[index].Value;
							}
							dataGridView.Show();
							dataGridView.CurrentCell = dataGridView.Rows[0].Cells[dataGridView.Columns.Count - 1];
							copied = true;
						}
						else
						{
							Dictionary<string, string> map4 = new Dictionary<string, string>();
							map4.Add("newColName", newColName);
							TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.ColNameExist", map4).Show(this);
						}
					}
					else
					{
						exit = true;
						break;
					}
				}
				if (exit)
				{
					return;
				}
			}
		}


		/// <summary>
		/// Single or Double columns map to "NUMBER", any other type to "TEXT"; a copied Single
		/// column is recreated as Double through InsertColumn.
		/// </summary>
		private String GetColumnType(DataTable dt, string colName)
		{
			string myType;
			Type type = dt.Columns[colName].DataType;

			if (type == typeof(System.Single) || type == typeof(System.Double)) myType = "NUMBER";
			else myType = "TEXT";
			return myType;
		}


		/// <summary>
		/// Does nothing when no open tab is modified. Otherwise the SaveTables dialog chooses:
		/// SAVECURRENT saves only the selected tab, and only if it is modified; SAVEALL saves every
		/// modified tab in tab order.
		/// </summary>
		private void saveBtn_Click(object sender, EventArgs e)
		{
			bool saveAll = false;
			String tableName;
			Queue queue = new Queue();

			TableTabPage selectedPage = (TableTabPage)this.tableTab.SelectedTab;
			if (this.tableTab.TabCount > 0)
			{
				foreach (TableTabPage page in this.tableTab.TabPages)
				{
					if (page.GridView.Modified)
					{
						saveAll = true;
						queue.Enqueue(page);
					}
				}
			}


			if (saveAll)
			{
				Dictionary<string, string> map3 = new Dictionary<string, string>();
				int result = TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.SaveTables", map3).Show(this);
				try
				{
					if (result == SAVECURRENT)
					{
						if (selectedPage.GridView.Modified)
						{
							tableName = ((TableTabPage)this.tableTab.SelectedTab).Text.Trim();
							dbinterface.UpdateDatabase(dataset.Tables[tableName]);
							selectedPage.GridView.Modified = false;
						}
					}
					else if (result == SAVEALL)
					{
						while (queue.Count != 0)
						{
							TableTabPage page = (TableTabPage)queue.Dequeue();
							tableName = page.Text.Trim();
							// An exception ends the loop; tables already saved stay saved and
							// marked unmodified, and the rest stay modified.
							dbinterface.UpdateDatabase(dataset.Tables[tableName]);
							page.GridView.Modified = false;
						}
					}
				}
				catch (Exception)
				{
					string operation = AeDBEditor.RM.GetString("IDS_SAVETABLE");

					Dictionary<string, string> map4 = new Dictionary<string, string>();
					map4.Add("operation", operation);
					TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", map4).Show(this);
				}
			}
		}

		private void closeBtn_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void HelpManual()
		{
			Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(ACEHELPFILENAME, ACEHELPTOPIC);
		}

		private void help_btn_Click(object sender, EventArgs e)
		{
			HelpManual();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Adjusts sizes the automatic scaling leaves alone. Height-based values are rounded to
		/// whole multiples: factor 1.5 doubles the tab item height, while 1.25 keeps it.
		/// Panel2MinSize is multiplied by 1 plus the rounded-up height factor, so factor 1 doubles
		/// it. Panel1MinSize becomes 100 times the rounded width factor.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			this.OnScaleControl(factor);
			this.splitContainer4.SplitterDistance = (int)Math.Round(this.splitContainer4.SplitterDistance * factor.Height);
			this.tableTab.ItemSize = new Size(tableTab.ItemSize.Width, tableTab.ItemSize.Height * (int)Math.Round(factor.Height));
			this.splitContainer2.Panel2MinSize = splitContainer2.Panel2MinSize * (1 + (int)Math.Ceiling(factor.Height));
			this.splitContainer3.Panel1MinSize = 100 * (int)Math.Round(factor.Width);
			this.tableTree.Indent = (int)Math.Round(this.tableTree.Indent * factor.Width);
		}


		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorForm));
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer();
			this.splitContainer4 = new System.Windows.Forms.SplitContainer();
			this.table_lbl = new System.Windows.Forms.Label();
			this.tableTree = new MultiSelectTreeView();
			this.tableTab = new CustomTabControl();
			this.help_btn = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.saveBtn = new System.Windows.Forms.Button();
			this.tableTreeItemMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.splitContainer3.Panel1.SuspendLayout();
			this.splitContainer3.Panel2.SuspendLayout();
			this.splitContainer3.SuspendLayout();
			this.splitContainer4.Panel1.SuspendLayout();
			this.splitContainer4.Panel2.SuspendLayout();
			this.splitContainer4.SuspendLayout();
			this.tableTreeItemMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer2.Panel2.Controls.Add(this.help_btn);
			this.splitContainer2.Panel2.Controls.Add(this.closeBtn);
			this.splitContainer2.Panel2.Controls.Add(this.saveBtn);
			// 
			// splitContainer3
			// 
			resources.ApplyResources(this.splitContainer3, "splitContainer3");
			this.splitContainer3.Name = "splitContainer3";
			// 
			// splitContainer3.Panel1
			// 
			this.splitContainer3.Panel1.Controls.Add(this.splitContainer4);
			// 
			// splitContainer3.Panel2
			// 
			this.splitContainer3.Panel2.Controls.Add(this.tableTab);
			// 
			// splitContainer4
			// 
			resources.ApplyResources(this.splitContainer4, "splitContainer4");
			this.splitContainer4.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer4.Name = "splitContainer4";
			// 
			// splitContainer4.Panel1
			// 
			this.splitContainer4.Panel1.Controls.Add(this.table_lbl);
			// 
			// splitContainer4.Panel2
			// 
			this.splitContainer4.Panel2.Controls.Add(this.tableTree);
			// 
			// table_lbl
			// 
			resources.ApplyResources(this.table_lbl, "table_lbl");
			this.table_lbl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.table_lbl.Name = "table_lbl";
			// 
			// tableTree
			// 
			resources.ApplyResources(this.tableTree, "tableTree");
			this.tableTree.Name = "tableTree";
			this.tableTree.SelectedNodes = ((System.Collections.ArrayList)(resources.GetObject("tableTree.SelectedNodes")));
			this.tableTree.DoubleClick += new System.EventHandler(this.tableTree_DoubleClick);
			this.tableTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tableTree_NodeMouseClick);
			this.tableTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tableTree_KeyDown);
			// 
			// tableTab
			// 
			resources.ApplyResources(this.tableTab, "tableTab");
			this.tableTab.HotTrack = true;
			this.tableTab.Name = "tableTab";
			this.tableTab.SelectedIndex = 0;
			this.tableTab.TabStop = false;
			this.tableTab.OnClose += new CustomTabControl.OnHeaderCloseDelegate(this.tableTab_OnClose);
			// 
			// help_btn
			// 
			resources.ApplyResources(this.help_btn, "help_btn");
			this.help_btn.Name = "help_btn";
			this.help_btn.UseVisualStyleBackColor = true;
			this.help_btn.Click += new System.EventHandler(this.help_btn_Click);
			// 
			// closeBtn
			// 
			resources.ApplyResources(this.closeBtn, "closeBtn");
			this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// saveBtn
			// 
			resources.ApplyResources(this.saveBtn, "saveBtn");
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.UseVisualStyleBackColor = true;
			this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
			// 
			// tableTreeItemMenu
			// 
			this.tableTreeItemMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.toolStripSeparator1,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator2,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
			this.tableTreeItemMenu.Name = "tableTreeContextMenu";
			this.tableTreeItemMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			resources.ApplyResources(this.tableTreeItemMenu, "tableTreeItemMenu");
			this.tableTreeItemMenu.Opening += new System.ComponentModel.CancelEventHandler(this.tableTreeItemMenu_Opening);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.splitContainer2);
			this.KeyPreview = true;
			this.Name = "EditorForm";
			this.ShowInTaskbar = false;
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer3.Panel1.ResumeLayout(false);
			this.splitContainer3.Panel2.ResumeLayout(false);
			this.splitContainer3.ResumeLayout(false);
			this.splitContainer4.Panel1.ResumeLayout(false);
			this.splitContainer4.Panel1.PerformLayout();
			this.splitContainer4.Panel2.ResumeLayout(false);
			this.splitContainer4.ResumeLayout(false);
			this.tableTreeItemMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Multi-selection tree: roots are table groups keyed by group name, children are tables
		/// keyed and labeled by table name.
		/// </summary>
		private MultiSelectTreeView tableTree;
		private Label table_lbl;
		/// <summary>
		/// Holds one TableTabPage per open table, titled with the padded name from wrapString; its
		/// OnClose event is handled by tableTab_OnClose.
		/// </summary>
		private CustomTabControl tableTab;
		private SplitContainer splitContainer2;
		private SplitContainer splitContainer3;
		private SplitContainer splitContainer4;
		private Button closeBtn;
		private Button saveBtn;
		private ContextMenuStrip tableTreeItemMenu;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private Button help_btn;
	}
}
