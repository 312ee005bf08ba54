/*
 * Modal prompt for the name of a copied table. It shows the original name, suggests "<localized
 * IDS_COPYOF text>_<original>" in the text box, and on OK stores the trimmed entry in Input. Both
 * constructors run InitializeComponent before initVar, because initVar writes to controls that
 * exist only after it. The caller reads Input once DialogResult is OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Autodesk.Electrical
{
    public class CopyTableDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null until OK is pressed or a caller assigns Input. Cancel does not change it.
        /// </summary>
        private string input;

        #region Constructor&Destructor

        public CopyTableDialog()
        {
            InitializeComponent();
            // An empty original name still gets the prefix, giving "<prefix>_" as the suggestion.
            initVar("");
        }

        public CopyTableDialog(String oldName)
        {
            InitializeComponent();
            initVar(oldName);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Initialize the variable.
        /// </summary>
        /// <param name="oldName"></param>
        public void initVar(String oldName)
        {
            oldTableName_lbl.Text = oldName;
            newName_txt.Text = AeDBEditor.RM.GetString("IDS_COPYOF") + "_" + oldName;
        }

        /// <summary>
        /// Set the position of the dialog.
        /// </summary>
        /// <param name="parentPos"></param>
        /// <param name="parentSize"></param>
        public void initPosition(System.Drawing.Point parentPos, System.Drawing.Size parentSize)
        {
            // Centers on the parent: a parent at (0,0) sized 500x300 with a 200x100 dialog gives
            // (150,100).
            int x = parentPos.X + (parentSize.Width - this.Width) / 2;
            int y = parentPos.Y + (parentSize.Height - this.Height) / 2;

            this.Location = new System.Drawing.Point(x, y);
        }

        protected override void OnShown(EventArgs e)
        {
            // Focus plus full selection makes the suggested name replaceable by typing. The Shown
            // event itself is raised afterwards by base.OnShown.
            newName_txt.Focus();
            newName_txt.SelectAll();
            base.OnShown(e);
        }

        /// <summary>
        /// Hidden from designer serialization, so the form designer never writes a runtime answer
        /// into InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Input
        {
            get
            {
                return (this.input);
            }

            set
            {
                this.input = value;
            }
        }

        #region UIEvents

        /// <summary>
        /// ok button pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ok_btn_Click(object sender, System.EventArgs e)
        {
            // DialogResult and the trimmed text are both set before Close, so the caller sees
            // Input filled once ShowDialog returns OK.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            input = newName_txt.Text.Trim();
            this.Close();
        }

        /// <summary>
        /// cancel button pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_btn_Click(object sender, System.EventArgs e)
        {
            // cancel_btn also has DialogResult Cancel set in the designer, so a click on it ends
            // the modal dialog with Cancel as well.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-owned container, disposed in Dispose only when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label msg_lbl;
        private System.Windows.Forms.TextBox newName_txt;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.Label oldTableName_lbl;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyTableDialog));
            this.msg_lbl = new System.Windows.Forms.Label();
            this.newName_txt = new System.Windows.Forms.TextBox();
            this.ok_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.oldTableName_lbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // msg_lbl
            // 
            this.msg_lbl.AccessibleDescription = null;
            this.msg_lbl.AccessibleName = null;
            resources.ApplyResources(this.msg_lbl, "msg_lbl");
            this.msg_lbl.Font = null;
            this.msg_lbl.Name = "msg_lbl";
            // 
            // newName_txt
            // 
            this.newName_txt.AccessibleDescription = null;
            this.newName_txt.AccessibleName = null;
            resources.ApplyResources(this.newName_txt, "newName_txt");
            this.newName_txt.BackgroundImage = null;
            this.newName_txt.Font = null;
            this.newName_txt.Name = "newName_txt";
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
            // cancel_btn
            // 
            this.cancel_btn.AccessibleDescription = null;
            this.cancel_btn.AccessibleName = null;
            resources.ApplyResources(this.cancel_btn, "cancel_btn");
            this.cancel_btn.BackgroundImage = null;
            this.cancel_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_btn.Font = null;
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // oldTableName_lbl
            // 
            this.oldTableName_lbl.AccessibleDescription = null;
            this.oldTableName_lbl.AccessibleName = null;
            resources.ApplyResources(this.oldTableName_lbl, "oldTableName_lbl");
            this.oldTableName_lbl.Font = null;
            this.oldTableName_lbl.Name = "oldTableName_lbl";
            // 
            // CopyTableDialog
            // 
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.oldTableName_lbl);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.newName_txt);
            this.Controls.Add(this.msg_lbl);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyTableDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
