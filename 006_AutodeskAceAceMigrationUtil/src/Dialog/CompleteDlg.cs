/*
 * Builds a read-only report of a migration run, saves it as the plain-text log acemigration.log in
 * the product's user folder, and shows it in a fixed dialog. The constructor creates the controls,
 * sets the label to a shortened log path, fills the rich text box from the shared
 * MigrationSettings data, then writes the box to disk. Filling the box also rewrites each reported
 * process's Status string in place. Esc closes the dialog, and Enter presses the Done button,
 * which returns OK.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Autodesk.Ace.AceMigrationUtil;
using Autodesk.Ace.AceMigrationUtil.Process;
using Autodesk.Ace.AceMigrationUtil.Properties;
using System.Drawing;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class CompleteDlg : Form
    {
        // Required designer variable.
        private IContainer components;
        /// <summary>
        /// Shows the log path, shortened by Common.SquishPath so it fits the label, while the file
        /// is saved under the full path.
        /// </summary>
        private Label logFileLabel;
        private Label noteLabel;
        private Button doneButton;
        /// <summary>
        /// Holds the whole report; it is read-only and is also the source of the saved log file.
        /// </summary>
        private RichTextBox richTextBox;

        /// <summary>
        /// The steps run in a fixed order: InitializeComponent must come first because the controls
        /// are null until it runs, and the text must be filled before SaveFile. As a result, the
        /// log is written when the dialog is constructed, not when it is shown.
        /// </summary>
        public CompleteDlg()
        {
            InitializeComponent();

            // The log file
            string file = Path.Combine(ProductInfo.CurrentProductInfo.userDir, "acemigration.log");
            logFileLabel.Text = string.Format(CultureInfo.CurrentCulture,
                Resources.IDS_LOG_FILE, Common.SquishPath(file, Common.DISPLAY_PATH_LEN, 38, 22));
            // Initial it's value
            InitTextBoxValue();
            // Save it to log file
            richTextBox.SaveFile(file, RichTextBoxStreamType.PlainText);
        }

        /// <summary>
        /// Elements and features appear in the order of the settings file.
        /// </summary>
        private void InitTextBoxValue()
        {
            // Date Time
            string time = string.Format(CultureInfo.CurrentCulture, Resources.IDS_DATE, DateTime.Now.ToString());
            // Writes a header of the current time, formatted by the current culture, and the login
            // name, followed by a blank line.
            richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture, "{0}\r\n", time));

            // User name
            string user = string.Format(CultureInfo.CurrentCulture, Resources.IDS_LOG_IN_NAME, Environment.UserName);
            richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture, "{0}\r\n\r\n", user));

            // Migration elements
            IDictionary elements = MigrationSettings.Instance.SettingData;
            IDictionaryEnumerator elementsEnu = (IDictionaryEnumerator)elements.GetEnumerator();
            // Walks each migration element, then its features, then each feature's processes. An
            // entry is reported only when its element and feature are both selected and the
            // process is valid and visible; a value of any other type is skipped.
            while (elementsEnu.MoveNext())
            {
                EntriesInfo elementInfo = elementsEnu.Value as EntriesInfo;
                if (elementInfo != null)
                {
                    if (elementInfo.selected)
                    {
                        // Reset for each element, so the bold heading is written once, before that
                        // element's first reported process. An element with nothing to report gets
                        // no heading at all.
                        bool isFirstItem = true;
                        IDictionary features = elementInfo.entryData;
                        IDictionaryEnumerator featuresEnu = (IDictionaryEnumerator)features.GetEnumerator();
                        while (featuresEnu.MoveNext())
                        {
                            EntryInfo featureInfo = featuresEnu.Value as EntryInfo;
                            if (featureInfo != null)
                            {
                                if (featureInfo.selected && featureInfo.processes.Count != 0)
                                {
                                    foreach (FileProcess fileProcess in featureInfo.processes)
                                    {
                                        if (fileProcess != null)
                                        {
                                            if (fileProcess.IsValid && fileProcess.Visible)
                                            {
                                                // Migration element
                                                if (isFirstItem)
                                                {
                                                    string ele = string.Format(CultureInfo.CurrentCulture,
                                                            Resources.IDS_MIGRATION_ITEM, Common.GetElementName(elementInfo.name));
                                                    // SelectionFont is set before the append so that the
                                                    // heading text is inserted in bold.
                                                    richTextBox.SelectionFont = new Font(richTextBox.Font.FontFamily,
                                                                richTextBox.Font.Size, FontStyle.Bold);
                                                    richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                                "{0}\r\n\r\n", ele));
                                                    isFirstItem = false;
                                                }

                                                // Status
                                                if (fileProcess.IsComplete)
                                                {
                                                    // When the option equals the literal
                                                    // "IDS_OPTION_COPY", the copy wording in Status
                                                    // becomes the copied wording. Any other option is
                                                    // treated as a merge. These changes alter the shared
                                                    // process object, not just the text shown here.
                                                    if (fileProcess.CopyMergeOption.Equals ("IDS_OPTION_COPY"))
                                                        fileProcess.Status = fileProcess.Status.Replace(Resources.IDS_OPTION_COPY, Resources.IDS_OPTION_COPIED);
                                                    else
                                                        fileProcess.Status = fileProcess.Status.Replace(Resources.IDS_OPTION_MERGE, Resources.IDS_OPTION_MERGED);
                                                }
                                                else
                                                {
                                                    // A process that did not complete gets a failure
                                                    // suffix. For example, a Status of "S" with ErrMsg
                                                    // "E" becomes "S - " plus the failed text, then ":
                                                    // E".
                                                    fileProcess.Status = string.Concat(fileProcess.Status, " - ", 
                                                        Resources.IDS_OPTION_FAILED, ": ", fileProcess.ErrMsg);
                                                }
                                                // Each process block lists status, source,
                                                // destination and backup lines, and ends with a
                                                // blank line.
                                                string sta = string.Format(CultureInfo.CurrentCulture,
                                                        Resources.IDS_PROCESS_STATUS, fileProcess.Status);
                                                richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                        "{0}\r\n", sta));

                                                // Source
                                                string src = string.Format(CultureInfo.CurrentCulture,
                                                        Resources.IDS_PROCESS_SOURCE, fileProcess.Source);
                                                richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                        "{0}\r\n", src));

                                                // Destination
                                                string des = string.Format(CultureInfo.CurrentCulture,
                                                        Resources.IDS_PROCESS_DESTINATION, fileProcess.Destination);
                                                richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                        "{0}\r\n", des));

                                                // Backup
                                                string bak = string.Format(CultureInfo.CurrentCulture,
                                                        Resources.IDS_PROCESS_BACKUP, fileProcess.BackupPath);
                                                // A database process that ran has its own log looked
                                                // up beside the destination file. For example, a
                                                // destination of "a.mdb" gives "a.log". The log line
                                                // is added only if that file exists.
                                                if (fileProcess is DBProcess && !fileProcess.ErrMsg.Equals(Resources.IDS_NO_EXECUTE))
                                                {
                                                    string logFile = Path.ChangeExtension(fileProcess.Destination, ".log");
                                                    if (File.Exists(logFile))
                                                    {
                                                        // The backup line goes first here with a single line
                                                        // break, so that the log-file line can close the
                                                        // block with the blank line.
                                                        richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                                "{0}\r\n", bak));
                                                        string tip = string.Format(CultureInfo.CurrentCulture,
                                                                Resources.IDS_LOG_FILE, logFile);
                                                        richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                                "{0}\r\n\r\n", tip));
                                                    }
                                                    else
                                                        richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                                "{0}\r\n\r\n", bak));
                                                }
                                                else
                                                    richTextBox.AppendText(string.Format(CultureInfo.CurrentCulture,
                                                                "{0}\r\n\r\n", bak));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Catches Esc before the controls get it, because the form sets no CancelButton.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys k)
        {
            // 0x100 and 0x104 are the Windows key-down and system key-down messages. Any other
            // message, or any key other than Esc, goes to the base handler.
            if (m.Msg == 0x100 || m.Msg == 0x104) // Messages  
            {
                switch ((int)k) // Keys  
                {
                    case (int)Keys.Escape: // Close dialog on Esc  
                        this.Close();
                        // Returning true marks the key as handled, so it is not passed on any
                        // further.
                        return true; // Event absorbed  
                }
            }
            return base.ProcessCmdKey(ref m, k);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer code adds a container; InitializeComponent
            // here never assigns it.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CompleteDlg));
            this.logFileLabel = new Label();
            this.noteLabel = new Label();
            this.doneButton = new Button();
            this.richTextBox = new RichTextBox();
            this.SuspendLayout();
            // 
            // logFileLabel
            // 
            resources.ApplyResources(this.logFileLabel, "logFileLabel");
            this.logFileLabel.Name = "logFileLabel";
            // 
            // noteLabel
            // 
            resources.ApplyResources(this.noteLabel, "noteLabel");
            this.noteLabel.Name = "noteLabel";
            // 
            // doneButton
            // 
            this.doneButton.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.doneButton, "doneButton");
            this.doneButton.Name = "doneButton";
            this.doneButton.UseVisualStyleBackColor = true;
            // 
            // richTextBox
            // 
            resources.ApplyResources(this.richTextBox, "richTextBox");
            this.richTextBox.Name = "richTextBox";
            this.richTextBox.ReadOnly = true;
            // 
            // CompleteDlg
            // 
            this.AcceptButton = this.doneButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.richTextBox);
            this.Controls.Add(this.doneButton);
            this.Controls.Add(this.noteLabel);
            this.Controls.Add(this.logFileLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompleteDlg";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
