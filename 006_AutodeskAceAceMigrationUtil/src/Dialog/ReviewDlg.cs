/*
 * Builds a read-only summary of the migration about to run and lets the user confirm, cancel, save
 * the settings or open help. The constructor walks MigrationSettings.Instance.SettingData with the
 * same selection and validity filter the progress dialogs use. It writes a bold title per item,
 * then each process's mode, source and destination, and a bold warning after a schematic library
 * entry set to overwrite. As it goes it also sets each listed process's Status text. OK returns
 * DialogResult.OK to the caller, and F1 and Escape are caught before the controls see them.
 */
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class ReviewDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Win32 plain and system key-down message ids, used in ProcessCmdKey so only key presses
        /// trigger help or close.
        /// </summary>
        private const Int32 WM_KEYDOWN = 0x0100;
        private const Int32 WM_SYSKEYDOWN = 0x0104;

        #region Constructor

        public ReviewDlg()
        {
            InitializeComponent();

            InitTextBoxValue();
        }


        /// <summary>
        /// Init textbox value according to current settings
        /// </summary>
        private void InitTextBoxValue()
        {
            // create an enumerator for migration setting, then get the items to be migrated according to the user selection
            IDictionaryEnumerator itemEnumerator = (System.Collections.IDictionaryEnumerator)MigrationSettings.Instance.SettingData.GetEnumerator();
            while (itemEnumerator.MoveNext())
            {
                EntriesInfo entriesInfo = itemEnumerator.Value as EntriesInfo;
                if ((entriesInfo != null) && (entriesInfo.selected == true))
                {
                    // The item title is written once, before its first listed process; an item
                    // with no valid, visible process gets no title at all.
                    Boolean showItemTitle = true;

                    //create a enumerator for each entry
                    System.Collections.IDictionaryEnumerator entryEnumerator = (System.Collections.IDictionaryEnumerator)entriesInfo.entryData.GetEnumerator();
                    while (entryEnumerator.MoveNext())
                    {
                        EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                        if ((entryInfo != null) && (entryInfo.selected == true))
                        {
                            if (entryInfo.processes.Count != 0)
                            {
                                // warning message will be displayed if overwrite switch is on when user migrate the schematic library
                                Boolean overwriteWarning = false;

                                // Each valid, visible process adds three lines and a blank one:
                                // its mode, such as 'Copy / Overwrite', its source and its
                                // destination, each placed into a resource format string.
                                foreach (Process.FileProcess process in entryInfo.processes)
                                {
                                    if (process != null && (process.IsValid == true) && (process.Visible == true))
                                    {
                                        // migration item name used to display in the review dialog
                                        if (showItemTitle == true)
                                        {
                                            string itemTitle = string.Format(CultureInfo.CurrentCulture, Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_MIGRATION_ITEM, Common.GetElementName(entriesInfo.name));
                                            // Setting the selection font at the insertion point
                                            // makes the appended title bold.
                                            reviewTextBox.SelectionFont = new Font(reviewTextBox.Font.FontFamily, reviewTextBox.Font.Size, FontStyle.Bold);
                                            this.reviewTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n\r\n", itemTitle));
                                            showItemTitle = false;
                                        }

                                        // assign what type of migration to each status
                                        process.Status = string.Empty;
                                        // Any option other than IDS_OPTION_COPY is shown as merge;
                                        // Overwrite then appends ' / ' and its label.
                                        if (process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                                        {
                                            process.Status = Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_COPY;
                                        }
                                        else
                                        {
                                            process.Status = Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_MERGE;
                                        }

                                        if (process.Overwrite)
                                        {
                                            process.Status = process.Status + " / " + Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_OPTION_OVERWRITE;
                                        }


                                        //display process status
                                        string statusTitle = string.Format(System.Globalization.CultureInfo.CurrentCulture, Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_PROCESS_STATUS, process.Status);
                                        this.reviewTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n", statusTitle));

                                        //display source path
                                        string sourceTitle = string.Format(System.Globalization.CultureInfo.CurrentCulture, Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_PROCESS_SOURCE, process.Source);
                                        this.reviewTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n", sourceTitle));

                                        // display the destination
                                        string destTitle = string.Format(System.Globalization.CultureInfo.CurrentCulture, Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_PROCESS_DESTINATION, process.Destination);
                                        this.reviewTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n\r\n", destTitle));

                                        // The warning needs both an overwriting process and an
                                        // entry whose element name equals the schematic libraries
                                        // label in the current culture; it is written once, after
                                        // all of that entry's processes.
                                        if (process.Overwrite && (String.Compare(Common.GetElementName(entryInfo.name), Properties.Resources.IDS_SCHEMATIC_LIBRARIES, StringComparison.CurrentCulture) == 0))
                                        {
                                            overwriteWarning = true;
                                        }
                                    }
                                }

                                if (overwriteWarning)
                                {
                                    reviewTextBox.SelectionFont = new Font(reviewTextBox.Font.FontFamily, reviewTextBox.Font.Size, FontStyle.Bold);
                                    this.reviewTextBox.AppendText(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}\r\n\r\n", Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_SCHEMATIC_LIBRARIES_OVERWRITE));
                                }

                            }
                        }

                    }

                }
            }
        }

        #endregion

        #region Event hanlder function

        /// <summary>
        /// Closes the dialog; with the button's DialogResult of Cancel the caller sees Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks for a file through the AutoCAD save dialog, starting in the product's user folder
        /// with the migr extension and any extension allowed. It saves the current settings only
        /// when the user presses OK, and errors are shown through TaskDlg.
        /// </summary>
        private void saveAsButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags flags;
                flags = Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.AllowAnyExtension;

                Autodesk.AutoCAD.Windows.SaveFileDialog saveFileDialog = new Autodesk.AutoCAD.Windows.SaveFileDialog(
                    Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_SAVE_SETTINGS_FILE,
                    ProductInfo.CurrentProductInfo.userDir,
                    "migr",
                    string.Empty, flags);
                if (System.Windows.Forms.DialogResult.OK
                    == saveFileDialog.ShowDialog())
                {
                    MigrationSettings.Instance.SaveSettingsToFile(saveFileDialog.Filename);
                }
            }
            catch (System.Exception exceprion)
            {
                TaskDlg.ShowDialog(this, exceprion.Message);
            }
        }

        /// <summary>
        /// Opens this dialog's help topic in the help file named by Common.ACEHELPFILENAME.
        /// </summary>
        private void helpButton_Click(object sender, System.EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(Common.ACEHELPFILENAME, @"migration_review_dialog");
        }

        /// <summary>
        /// Override the function of escape key and F1
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // Only key-down messages are handled; returning true keeps F1 and Escape from the
            // form's controls, and every other key goes to the base handler.
            if ((m.Msg == WM_KEYDOWN) || (m.Msg == WM_SYSKEYDOWN))
            {
                if (k == Keys.F1)
                {
                    helpButton_Click(this, EventArgs.Empty);
                    return true; // signal that we’ve processed this key
                }
                if (k == Keys.Escape)
                {
                    cancelButton_Click(this, EventArgs.Empty);
                    return true; // signal that we’ve processed this key
                }
            }
            return base.ProcessCmdKey(ref m, k);
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label tipLabel;
        private System.Windows.Forms.Button saveAsButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.RichTextBox reviewTextBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: OK is the accept button and closes with DialogResult.OK without a
        /// handler, Cancel is the cancel button, and the review text box is read-only.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReviewDlg));
            this.tipLabel = new System.Windows.Forms.Label();
            this.saveAsButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.reviewTextBox = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // tipLabel
            // 
            resources.ApplyResources(this.tipLabel, "tipLabel");
            this.tipLabel.Name = "tipLabel";
            // 
            // saveAsButton
            // 
            resources.ApplyResources(this.saveAsButton, "saveAsButton");
            this.saveAsButton.Name = "saveAsButton";
            this.saveAsButton.UseVisualStyleBackColor = true;
            this.saveAsButton.Click += new System.EventHandler(this.saveAsButton_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // reviewTextBox
            // 
            resources.ApplyResources(this.reviewTextBox, "reviewTextBox");
            this.reviewTextBox.Name = "reviewTextBox";
            this.reviewTextBox.ReadOnly = true;
            // 
            // ReviewDlg
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.reviewTextBox);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.saveAsButton);
            this.Controls.Add(this.tipLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReviewDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
