/*
 * Lists the settings entries that have at least one process, lets the user load another settings
 * file, and edits the options of the selected entry or previews its merge. The list box shows
 * names only, so m_entries holds the group and entry name at the same index as each list item.
 * SelectedProcesses uses that pair to fetch the entry's processes from MigrationSettings. The
 * options and preview use the first of those processes, and option changes are written back to all
 * of them. FillEntries rebuilds both lists whenever settings are loaded.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Ace.AceMigrationUtil.Process;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    /// <summary>
    /// The first window of the migration: the entries of the settings that have something to
    /// migrate, a settings file to load instead, and the options and merge preview of the entry
    /// selected. OK goes on to the review.
    /// </summary>
    public class MigrationDlg : Form
    {
        /// <summary>
        /// Parallel to entriesListBox.Items: Key is the group name and Value the entry name of the
        /// item at the same index.
        /// </summary>
        readonly List<KeyValuePair<string, string>> m_entries = new List<KeyValuePair<string, string>>();
        readonly TextBox settingsFileTextBox = new TextBox { Name = "settingsFileTextBox", Left = 12, Top = 12, Width = 360 };
        readonly Button loadButton = new Button { Name = "loadButton", Text = "Load", Left = 380, Top = 10 };
        readonly ListBox entriesListBox = new ListBox { Name = "entriesListBox", Left = 12, Top = 44, Width = 360, Height = 200 };
        /// <summary>
        /// Options and Preview start disabled and are enabled by the selection handler once an
        /// entry with a usable process is selected.
        /// </summary>
        readonly Button optionsButton = new Button { Name = "optionsButton", Text = "Options...", Left = 380, Top = 44, Enabled = false };
        readonly Button previewButton = new Button { Name = "previewButton", Text = "Preview...", Left = 380, Top = 74, Enabled = false };
        readonly Button okButton = new Button { Name = "okButton", Text = "OK", Left = 296, Top = 256, DialogResult = DialogResult.OK };
        readonly Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Left = 380, Top = 256, DialogResult = DialogResult.Cancel };

        public MigrationDlg()
        {
            Text = "Migrate Settings";
            ClientSize = new System.Drawing.Size(470, 292);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { settingsFileTextBox, loadButton, entriesListBox, optionsButton, previewButton, okButton, cancelButton });
            loadButton.Click += loadButton_Click;
            optionsButton.Click += optionsButton_Click;
            previewButton.Click += previewButton_Click;
            entriesListBox.SelectedIndexChanged += (sender, e) =>
            {
                FileProcess process = SelectedProcess();
                optionsButton.Enabled = process != null;
                // The is test is false for null, so CopyMergeOption is read only when a text file
                // process exists; Preview needs that process to be merged.
                previewButton.Enabled = process is TextFileProcess && process.CopyMergeOption.Equals("IDS_OPTION_MERGE");
            };
            FillEntries();
        }

        void FillEntries()
        {
            // Both lists are cleared and filled together so that a list box index stays a valid
            // index into m_entries.
            m_entries.Clear();
            entriesListBox.Items.Clear();
            foreach (EntriesInfo entries in MigrationSettings.Instance.SettingData.Values)
            {
                foreach (EntryInfo entry in entries.entryData.Values)
                {
                    // Entries without processes are skipped, so list positions need not match the
                    // order of SettingData.
                    if (entry.processes.Count > 0)
                    {
                        m_entries.Add(new KeyValuePair<string, string>(entries.name, entry.name));
                        // Shows the entry's own name when Common.GetElementName gives null.
                        entriesListBox.Items.Add(Common.GetElementName(entry.name) ?? entry.name);
                    }
                }
            }
        }

        ArrayList SelectedProcesses()
        {
            // With no selection the list is empty and SelectedProcess gives null.
            if (entriesListBox.SelectedIndex < 0)
                return new ArrayList();
            KeyValuePair<string, string> entry = m_entries[entriesListBox.SelectedIndex];
            return MigrationSettings.Instance.GetProcesses(entry.Key, entry.Value);
        }

        FileProcess SelectedProcess()
        {
            ArrayList processes = SelectedProcesses();
            // Only the first process counts; one that is not a FileProcess also yields null.
            return processes.Count > 0 ? processes[0] as FileProcess : null;
        }

        void loadButton_Click(object sender, System.EventArgs e)
        {
            string file = settingsFileTextBox.Text.Trim();
            // An invalid file leaves the loaded settings and the list unchanged.
            if (!MigrationSettings.Instance.IsValidSettingsFile(file))
            {
                TaskDlg.Show(this, "AceMigrationUtil.InvalidSettingsFile");
                return;
            }
            MigrationSettings.Instance.InitializeSettings(file, ProductInfo.InstalledProducts.Length == 0);
            FillEntries();
        }

        /// <summary>
        /// The choices apply to every process of the entry. A copy goes into the destination
        /// folder and a merge into the destination file, so a changed choice moves the destination.
        /// </summary>
        void optionsButton_Click(object sender, System.EventArgs e)
        {
            // The dialog opens with the first process's values, and its choices then replace those
            // of every process of the entry, even ones that differed.
            FileProcess first = SelectedProcess();
            using OptionsDlg dlg = new OptionsDlg(first.DialogCopyType, first.Overwrite, first.CopyMergeOption,
                (first as DefaultCatalogDBProcess)?.DbOptions ?? new DatabaseOptions(),
                (first as PlcDBProcess)?.CatSettings ?? CategorySettings.DefaultCategory);
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;
            foreach (FileProcess process in SelectedProcesses())
            {
                if (!process.CopyMergeOption.Equals(dlg.CopyMergeOption))
                {
                    string folder = Common.GetDirectory(process.Destination);
                    // Example: with source D:\old\wd.env and the folder C:\new from the current
                    // destination, a switch to merge sets C:\new\wd.env, and a switch to copy sets
                    // C:\new.
                    process.Destination = dlg.CopyMergeOption.Equals("IDS_OPTION_COPY") ? folder : Path.Combine(folder, Path.GetFileName(process.Source));
                }
                process.CopyMergeOption = dlg.CopyMergeOption;
                process.Overwrite = dlg.Overwrite;
                if (process is DefaultCatalogDBProcess dbProcess)
                    dbProcess.DbOptions = dlg.DBOption;
                if (process is PlcDBProcess plcProcess)
                    plcProcess.CatSettings = dlg.CatSettings;
            }
            // Refreshed here because the new option may have turned merge on or off.
            previewButton.Enabled = first is TextFileProcess && first.CopyMergeOption.Equals("IDS_OPTION_MERGE");
        }

        void previewButton_Click(object sender, System.EventArgs e)
        {
            // The cast relies on Preview being enabled only for a TextFileProcess; Compare runs on
            // every click, before MergedText is handed to the preview.
            var process = (TextFileProcess)SelectedProcess();
            process.Compare();
            using PreviewDlg dlg = new PreviewDlg(process.Destination, process.MergedText);
            dlg.ShowDialog(this);
        }
    }
}
