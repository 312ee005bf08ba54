/*
 * Shows a read-only list of preview lines for a destination file. Lines marked as changed are
 * shown in red and lines marked as added in blue, matching the two coloured boxes on the form. The
 * Done button closes it with OK.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class PreviewDlg : Form
    {
        private System.ComponentModel.IContainer components;
        private Button doneButton;
        private RichTextBox previewRichTextBox;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Label label1;
        private Label label2;

        #region Constructor and event handlers
        public PreviewDlg(string dstFile, Collection<string> previewText)
        {
            InitializeComponent();
            // Adds the destination path, shortened by Common.SquishPath, to the resource title.
            this.Text = this.Text + " " + Common.SquishPath(dstFile, Common.DISPLAY_PATH_LEN, 38, 22);
            SetPreviewTextBox(previewText);
        }

        /// <summary>
        /// A null collection leaves the box empty. The colour is set before each append, so the
        /// appended text takes it.
        /// </summary>
        private void SetPreviewTextBox(Collection<string> previewText)
        {
            if (previewText == null)
            {
                return;
            }

            foreach (string item in previewText)
            {
                string line = item;
                previewRichTextBox.SelectionColor = System.Drawing.Color.Black;
                // Both tests use the original item. If a line has both markers it ends blue, and
                // only the added marker is removed from its text.
                if (item.Contains("IDS_MERGE_CHANGED_LINE"))
                {
                    // Removes the marker together with the space before it; a marker with no space
                    // before it keeps its text but still sets the colour.
                    line = item.Replace(" IDS_MERGE_CHANGED_LINE", string.Empty);
                    previewRichTextBox.SelectionColor = System.Drawing.Color.Red;
                }

                if (item.Contains("IDS_MERGE_ADDED_LINE"))
                {
                    line = item.Replace(" IDS_MERGE_ADDED_LINE", string.Empty);
                    previewRichTextBox.SelectionColor = System.Drawing.Color.Blue;
                }

                this.previewRichTextBox.AppendText(string.Format(CultureInfo.CurrentCulture, "{0}\r\n", line));
            }
        }
        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewDlg));
            this.doneButton = new Button();
            this.previewRichTextBox = new RichTextBox();
            this.pictureBox1 = new PictureBox();
            this.pictureBox2 = new PictureBox();
            this.label1 = new Label();
            this.label2 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // doneButton
            // 
            resources.ApplyResources(this.doneButton, "doneButton");
            this.doneButton.DialogResult = DialogResult.OK;
            this.doneButton.Name = "doneButton";
            this.doneButton.UseVisualStyleBackColor = true;
            // 
            // previewRichTextBox
            // 
            this.previewRichTextBox.AcceptsTab = true;
            resources.ApplyResources(this.previewRichTextBox, "previewRichTextBox");
            this.previewRichTextBox.Name = "previewRichTextBox";
            this.previewRichTextBox.ReadOnly = true;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = System.Drawing.Color.Red;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Blue;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // PreviewDlg
            // 
            this.AcceptButton = this.doneButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.previewRichTextBox);
            this.Controls.Add(this.doneButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreviewDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
