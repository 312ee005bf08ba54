/*
 * A modal picker that lists a fixed set of table codes beside localized descriptions, and on OK
 * exposes the code of the highlighted row through LookUp. InitializeComponent builds the grid, and
 * the constructor then fills it. The grid is read-only and allows a single full-row selection, so
 * the answer is the first cell of the one selected row. Cancel closes the dialog without storing a
 * code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
    public class LookUpSelection : Form
    {
        public LookUpSelection()
        {
            InitializeComponent();

            // The header text is set after InitializeComponent because the columns only exist once
            // it has run. These localized strings replace the header text the resource file
            // applied.
            tablesGridView.Columns[0].HeaderText = AeDBEditor.RM.GetString("IDS_TABLE");
            tablesGridView.Columns[1].HeaderText = AeDBEditor.RM.GetString("IDS_DESCRIPTION");

            // Each row holds the code in cell 0, which is what ok_btn_Click stores, and its
            // localized description in cell 1.
            tablesGridView.Rows.Add(new System.Object[] { "CB", AeDBEditor.RM.GetString("IDS_CB") });
            tablesGridView.Rows.Add(new System.Object[] { "DS", AeDBEditor.RM.GetString("IDS_DS") });
            tablesGridView.Rows.Add(new System.Object[] { "FU", AeDBEditor.RM.GetString("IDS_FU") });
            tablesGridView.Rows.Add(new System.Object[] { "LS", AeDBEditor.RM.GetString("IDS_LS") });
            tablesGridView.Rows.Add(new System.Object[] { "LT", AeDBEditor.RM.GetString("IDS_LT") });
            tablesGridView.Rows.Add(new System.Object[] { "MO", AeDBEditor.RM.GetString("IDS_MO") });
            tablesGridView.Rows.Add(new System.Object[] { "MS", AeDBEditor.RM.GetString("IDS_MS") });
            tablesGridView.Rows.Add(new System.Object[] { "OL", AeDBEditor.RM.GetString("IDS_OL") });
            tablesGridView.Rows.Add(new System.Object[] { "PB", AeDBEditor.RM.GetString("IDS_PB") });
            tablesGridView.Rows.Add(new System.Object[] { "TRMS", AeDBEditor.RM.GetString("IDS_TRMS") });
            tablesGridView.Rows.Add(new System.Object[] { "XF", AeDBEditor.RM.GetString("IDS_XF") });

            // Selecting the first row up front lets OK be pressed straight away and gives
            // SelectedRows an entry to read.
            tablesGridView.Rows[0].Selected = true;
        }

        string lookup;
        /// <summary>
        /// This stays null unless the dialog was closed through OK, so callers should check
        /// DialogResult before reading it.
        /// </summary>
        public string LookUp
        {
            get
            {
                return lookup;
            }
        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // MultiSelect is off, so SelectedRows holds only the one highlighted row.
            lookup = tablesGridView.SelectedRows[0].Cells[0].Value.ToString();
            Close();
        }

        private void cancel_btn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LookUpSelection));
            this.splitContainer1 = new SplitContainer();
            this.tablesGridView = new DataGridView();
            this.Tables = new DataGridViewTextBoxColumn();
            this.Description = new DataGridViewTextBoxColumn();
            this.cancel_btn = new Button();
            this.ok_btn = new Button();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablesGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.AccessibleDescription = null;
            this.splitContainer1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.BackgroundImage = null;
            this.splitContainer1.FixedPanel = FixedPanel.Panel2;
            this.splitContainer1.Font = null;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AccessibleDescription = null;
            this.splitContainer1.Panel1.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.BackgroundImage = null;
            this.splitContainer1.Panel1.Controls.Add(this.tablesGridView);
            this.splitContainer1.Panel1.Font = null;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AccessibleDescription = null;
            this.splitContainer1.Panel2.AccessibleName = null;
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.BackgroundImage = null;
            this.splitContainer1.Panel2.Controls.Add(this.cancel_btn);
            this.splitContainer1.Panel2.Controls.Add(this.ok_btn);
            this.splitContainer1.Panel2.Font = null;
            // 
            // tablesGridView
            // 
            this.tablesGridView.AccessibleDescription = null;
            this.tablesGridView.AccessibleName = null;
            this.tablesGridView.AllowUserToAddRows = false;
            this.tablesGridView.AllowUserToDeleteRows = false;
            this.tablesGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.tablesGridView, "tablesGridView");
            this.tablesGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.tablesGridView.BackgroundColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.tablesGridView.BackgroundImage = null;
            this.tablesGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            this.tablesGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.tablesGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.tablesGridView.Columns.AddRange(new DataGridViewColumn[] {
                                                                              this.Tables,
                                                                              this.Description});
            this.tablesGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.tablesGridView.Font = null;
            this.tablesGridView.MultiSelect = false;
            this.tablesGridView.Name = "tablesGridView";
            this.tablesGridView.ReadOnly = true;
            this.tablesGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.tablesGridView.RowHeadersVisible = false;
            this.tablesGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // 
            // Tables
            // 
            resources.ApplyResources(this.Tables, "Tables");
            this.Tables.Name = "Tables";
            this.Tables.ReadOnly = true;
            // 
            // Description
            // 
            resources.ApplyResources(this.Description, "Description");
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // cancel_btn
            // 
            this.cancel_btn.AccessibleDescription = null;
            this.cancel_btn.AccessibleName = null;
            resources.ApplyResources(this.cancel_btn, "cancel_btn");
            this.cancel_btn.BackgroundImage = null;
            this.cancel_btn.DialogResult = DialogResult.Cancel;
            this.cancel_btn.Font = null;
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // ok_btn
            // 
            this.ok_btn.AccessibleDescription = null;
            this.ok_btn.AccessibleName = null;
            resources.ApplyResources(this.ok_btn, "ok_btn");
            this.ok_btn.BackgroundImage = null;
            this.ok_btn.Font = null;
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.UseVisualStyleBackColor = true;
            this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
            // 
            // LookUpSelection
            // 
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.splitContainer1);
            this.Font = null;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LookUpSelection";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tablesGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private IContainer components;
        private SplitContainer splitContainer1;
        private Button cancel_btn;
        private Button ok_btn;
        private DataGridView tablesGridView;
        private DataGridViewTextBoxColumn Tables;
        private DataGridViewTextBoxColumn Description;
    }
}
