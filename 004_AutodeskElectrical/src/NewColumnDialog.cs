/*
 * Modal form that asks for a new column's name and data type. The constructor builds the controls,
 * then selects the first combo entry so a type is chosen from the start. OK trims the typed name,
 * maps the combo index to the type string TEXT or NUMBER, sets DialogResult.OK and closes; callers
 * read NewColumnName and NewColumnType afterwards. Until OK is clicked both properties stay null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
    public class NewColumnDialog : Form
    {
        /// <summary>
        /// Values line up with dataType_cbox item positions: index 0 is Text, index 1 is Number.
        /// </summary>
        public enum ColumnType
        {
            Text = 0,
            Number
        }
        private string newColName;
        private string newColType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label colName_label;
        private System.Windows.Forms.TextBox newColName_tbox;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.ComboBox dataType_cbox;
        private System.Windows.Forms.Label colType_label;


        public NewColumnDialog()
        {
            InitializeComponent();
            // Must run after InitializeComponent, since dataType_cbox and its two items do not
            // exist before it.
            initVar();  
        }
        private void initVar()
        {
            dataType_cbox.SelectedIndex = 0;

        }

        public string NewColumnName
        {
            get
            {
                return newColName;
            }
        }
        public string NewColumnType
        {
            get
            {
                return newColType;
            }
        }
        private void cancel_btn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            // An entry of only spaces becomes an empty string and is returned as is.
            newColName = newColName_tbox.Text.Trim();
            switch(dataType_cbox.SelectedIndex)
            {
                case (int)ColumnType.Text:
                    newColType = "TEXT";
                    break;
                case (int)ColumnType.Number:
                    newColType = "NUMBER";
                    break;
                // Index -1 (no selection) or any added item past the second falls back to TEXT.
                default:
                    newColType = "TEXT";
                    break;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewColumnDialog));
            this.colName_label = new System.Windows.Forms.Label();
            this.newColName_tbox = new System.Windows.Forms.TextBox();
            this.ok_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.dataType_cbox = new System.Windows.Forms.ComboBox();
            this.colType_label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // colName_label
            // 
            this.colName_label.AccessibleDescription = null;
            this.colName_label.AccessibleName = null;
            resources.ApplyResources(this.colName_label, "colName_label");
            this.colName_label.Name = "colName_label";
            // 
            // newColName_tbox
            // 
            this.newColName_tbox.AccessibleDescription = null;
            this.newColName_tbox.AccessibleName = null;
            resources.ApplyResources(this.newColName_tbox, "newColName_tbox");
            this.newColName_tbox.BackgroundImage = null;
            this.newColName_tbox.Name = "newColName_tbox";
            // 
            // ok_btn
            // 
            this.ok_btn.AccessibleDescription = null;
            this.ok_btn.AccessibleName = null;
            resources.ApplyResources(this.ok_btn, "ok_btn");
            this.ok_btn.BackgroundImage = null;
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.UseVisualStyleBackColor = true;
            this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
            // 
            // cancel_btn
            // 
            this.cancel_btn.AccessibleDescription = null;
            this.cancel_btn.AccessibleName = null;
            resources.ApplyResources(this.cancel_btn, "cancel_btn");
            this.cancel_btn.BackgroundImage = null;
            this.cancel_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // dataType_cbox
            // 
            this.dataType_cbox.AccessibleDescription = null;
            this.dataType_cbox.AccessibleName = null;
            resources.ApplyResources(this.dataType_cbox, "dataType_cbox");
            this.dataType_cbox.BackgroundImage = null;
            this.dataType_cbox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataType_cbox.Items.AddRange(new object[] {
            resources.GetString("dataType_cbox.Items"),
            resources.GetString("dataType_cbox.Items1")});
            this.dataType_cbox.Name = "dataType_cbox";
            // 
            // colType_label
            // 
            this.colType_label.AccessibleDescription = null;
            this.colType_label.AccessibleName = null;
            resources.ApplyResources(this.colType_label, "colType_label");
            this.colType_label.Name = "colType_label";
            // 
            // NewColumnDialog
            // 
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.colType_label);
            this.Controls.Add(this.dataType_cbox);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.newColName_tbox);
            this.Controls.Add(this.colName_label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewColumnDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
