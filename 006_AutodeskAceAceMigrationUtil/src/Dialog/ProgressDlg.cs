/*
 * Shows one row per selected migration item that has valid, visible processes and keeps those rows
 * current while ProgressBar runs the work. InitMigrationItems builds the rows when the form is
 * created, counting processes with the same filter RunTask uses. Once this form is shown it hooks
 * UpdateProgressStatus into the progress form and opens it modally over itself; ProgressBar calls
 * back after each finished process and closes this dialog, its owner, at the end.
 */
using Autodesk.Ace.AceMigrationUtil.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class ProgressDlg : System.Windows.Forms.Form
    {
        #region Private fields
        /// <summary>
        /// Maps an item name to its two labels: index 0 shows the name and count, index 1 the done
        /// marker that stays hidden until the item finishes.
        /// </summary>
        private Hashtable m_migrationLabelTable;
        private ProgressBar progressBar = new ProgressBar();
        #endregion

        #region Constructor

        public ProgressDlg()
        {
            InitializeComponent();

            InitMigrationItems();
        }
        #endregion

        #region Event handler
        /// <summary>
        /// The callback is set before ShowDialog because the progress form starts its worker in its
        /// own Shown event; passing this as owner lets ProgressBar.ProcessFinished close this
        /// dialog too.
        /// </summary>
        private void ProgressDlg_Shown(object sender, System.EventArgs e)
        {
            this.progressBar.m_UpdateStatus = new ProgressBar.UpdateLabelStatus(UpdateProgressStatus);
            this.progressBar.ShowDialog(this);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Counts each selected item's valid, visible processes in its selected entries and, for
        /// items with any, adds a name label at x 20 and a hidden done label at x 300, moving down
        /// 25 pixels per row from y 20. A name already in the table would make Hashtable.Add throw.
        /// </summary>
        private void InitMigrationItems()
        {
            m_migrationLabelTable = new Hashtable();
            Int32 top = 20;

            Label itemNameLabel = null;
            Label migrationStatusLabel = null;

            //create a enumerator for migration setting ,then get the item which user selected, upgrade the ui.
            System.Collections.IDictionaryEnumerator itemEnumerator = (System.Collections.IDictionaryEnumerator)MigrationSettings.Instance.SettingData.GetEnumerator();

            while (itemEnumerator.MoveNext())
            {
                EntriesInfo entriesInfo = itemEnumerator.Value as EntriesInfo;
                if ((entriesInfo != null) && (entriesInfo.selected == true))
                {
                    Int32 processCount = 0;

                    //create a enumerator for each entry
                    System.Collections.IDictionaryEnumerator entryEnumerator = (System.Collections.IDictionaryEnumerator)entriesInfo.entryData.GetEnumerator();
                    while (entryEnumerator.MoveNext())
                    {
                        EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                        if ((entryInfo != null) && (entryInfo.selected == true))
                        {
                            if (entryInfo.processes.Count != 0)
                            {
                                foreach (Process.FileProcess process in entryInfo.processes)
                                {
                                    if (process != null && (process.IsValid == true) && (process.Visible == true))
                                    {
                                        processCount++;
                                    }
                                }
                            }
                        }

                    }
                    if (processCount != 0)
                    {
                        itemNameLabel = new Label();
                        // Starts at zero of the item's total, for example 'Name (0/4)'.
                        itemNameLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} (0/{1})", Common.GetElementName(entriesInfo.name), processCount);
                        itemNameLabel.Left = 20;
                        itemNameLabel.Top = top;
                        itemNameLabel.Width = 275;
                        itemNameLabel.AutoEllipsis = true;


                        migrationStatusLabel = new Label();
                        migrationStatusLabel.Text = Autodesk.Ace.AceMigrationUtil.Properties.Resources.IDS_LABEL_DONE;
                        migrationStatusLabel.Left = 300;
                        migrationStatusLabel.Top = itemNameLabel.Top;
                        migrationStatusLabel.Visible = false;

                        //make the item and its corresponding label as a key-value pair
                        List<Label> labelList = new List<Label>();
                        labelList.Add(itemNameLabel);
                        labelList.Add(migrationStatusLabel);
                        m_migrationLabelTable.Add(entriesInfo.name, labelList);

                        this.Controls.Add(itemNameLabel);
                        this.Controls.Add(migrationStatusLabel);
                        top += 25;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the item's labels by name and rewrites the count; an unknown name gives a null
        /// list, and the resulting exception is shown through TaskDlg.
        /// </summary>
        private void UpdateProgressStatus(string migrationItemName, Int32 completeProcessNumber, Int32 processCount)
        {
            try
            {

                //get complete display label according to items which get from the register status
                List<Label> labelList = (List<Label>)m_migrationLabelTable[migrationItemName];
                Label label = labelList[0];
                label.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1}/{2})", Common.GetElementName(migrationItemName), completeProcessNumber, processCount);

                // When the item's last process is done, shows the done marker and pads the name
                // with dots. The loop runs from the name's character count up to the label width
                // in pixels, so a 12-character name on the 275-wide label gets 263 dots, cut off
                // on screen by AutoEllipsis.
                if (completeProcessNumber == processCount)
                {
                    labelList[1].Visible = true;

                    for (int i = migrationItemName.Length; i < label.Width; ++i)
                    {
                        label.Text += ".";
                    }
                }

                this.Refresh();
            }
            catch (Exception exceprion)
            {
                TaskDlg.ShowDialog(this, exceprion.Message);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout only; the rows are added at run time by InitMigrationItems, and the
        /// Shown handler opens the progress form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDlg));
            this.SuspendLayout();
            // 
            // ProgressDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressDlg";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ProgressDlg_Shown);
            this.ResumeLayout(false);
        }
        #endregion
    }

}
