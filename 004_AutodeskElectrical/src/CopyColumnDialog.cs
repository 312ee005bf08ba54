/*
 * Modal prompt for the name of a copied column. It shows the source column's name and pre-fills a
 * suggested new name built from a localized prefix. On OK it stores the trimmed text for the
 * caller. A caller constructs it with the source name or calls setDialogText, may center it with
 * initPosition, and reads NewColName after DialogResult is OK.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
	public class CopyColumnDialog : System.Windows.Forms.Form
	{
        /// <summary>
        /// Stays null until OK is pressed or ResetVar runs. Cancel leaves any earlier value in
        /// place.
        /// </summary>
        private string newColName;

        #region Constructor&Destructor
        
		public CopyColumnDialog()
		{
			InitializeComponent();
        }

        /// <summary>
        /// The suggestion has the form "&lt;localized IDS_COPYOF text&gt;_&lt;source name&gt;". The
        /// parameterless constructor leaves both controls with their resource text.
        /// </summary>
        public CopyColumnDialog(String sourceColumnName)
        {
            InitializeComponent();
            setDialogText(sourceColumnName);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases the designer container only on explicit disposal, not during finalization.
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        /// <summary>
        /// Initialize the variable.
        /// </summary>
        /// <param name="sourceColumnName"></param>
        public void setDialogText(String sourceColumnName)
        {
            oldColumnName_lbl.Text = sourceColumnName;
            newColName_txt.Text = AeDBEditor.RM.GetString("IDS_COPYOF") + "_" + sourceColumnName;
        }

        /// <summary>
        /// Set the position of the dialog.
        /// </summary>
        /// <param name="parentPos"></param>
        /// <param name="parentSize"></param>
        public void initPosition(System.Drawing.Point parentPos, System.Drawing.Size parentSize)
        {
            // Centers the dialog on the given parent rectangle. A parent at (100,50) sized 600x400
            // with a 300x200 dialog gives (250,150). A dialog larger than the parent lands above
            // or left of the parent's corner.
            int x = parentPos.X + (parentSize.Width - this.Width)/2;
            int y = parentPos.Y + (parentSize.Height - this.Height)/2;

            this.Location = new System.Drawing.Point(x, y);
        }

        /// <summary>
        /// reset the variable if necessary.
        /// </summary>
        public void ResetVar()
        {
            // Clears a previous answer, so a reused dialog does not report a stale name after
            // Cancel.
            newColName = "";
        }

        public string NewColName
        {
            get
            {
                return newColName;
            }
        }

        #region UIEvents

        /// <summary>
        /// cancel button pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_btn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// ok button pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ok_btn_Click(object sender, System.EventArgs e)
        {
            // Surrounding whitespace is removed, so input of only spaces yields an empty name
            // rather than null.
            newColName = newColName_txt.Text.Trim();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

        /// <summary>
        /// when the dialog is shown, set the focus to the text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyColumnDialog_Shown(object sender, System.EventArgs e)
        {
            // Selecting the whole suggestion lets the user replace it simply by typing.
            newColName_txt.Focus();
            newColName_txt.SelectAll();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-owned container, disposed in Dispose. The controls below are created in
        /// InitializeComponent, where ok_btn is the AcceptButton and cancel_btn the CancelButton,
        /// so Enter and Escape act as the two buttons.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.Label newColName_lbl;
        private System.Windows.Forms.TextBox newColName_txt;
        private System.Windows.Forms.Label oldColumnName_lbl;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyColumnDialog));
            this.ok_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.newColName_lbl = new System.Windows.Forms.Label();
            this.newColName_txt = new System.Windows.Forms.TextBox();
            this.oldColumnName_lbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // newColName_lbl
            // 
            this.newColName_lbl.AccessibleDescription = null;
            this.newColName_lbl.AccessibleName = null;
            resources.ApplyResources(this.newColName_lbl, "newColName_lbl");
            this.newColName_lbl.Font = null;
            this.newColName_lbl.Name = "newColName_lbl";
            // 
            // newColName_txt
            // 
            this.newColName_txt.AccessibleDescription = null;
            this.newColName_txt.AccessibleName = null;
            resources.ApplyResources(this.newColName_txt, "newColName_txt");
            this.newColName_txt.BackgroundImage = null;
            this.newColName_txt.Font = null;
            this.newColName_txt.Name = "newColName_txt";
            // 
            // oldColumnName_lbl
            // 
            this.oldColumnName_lbl.AccessibleDescription = null;
            this.oldColumnName_lbl.AccessibleName = null;
            resources.ApplyResources(this.oldColumnName_lbl, "oldColumnName_lbl");
            this.oldColumnName_lbl.Font = null;
            this.oldColumnName_lbl.Name = "oldColumnName_lbl";
            // 
            // CopyColumnDialog
            // 
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.oldColumnName_lbl);
            this.Controls.Add(this.newColName_txt);
            this.Controls.Add(this.newColName_lbl);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Font = null;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyColumnDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.CopyColumnDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
	}
}
