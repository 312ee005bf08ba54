/*
 * Runs the selected migration processes on a background thread and shows their progress. When the
 * form is first shown, ProgressBar_Shown starts RunTask, which walks
 * MigrationSettings.Instance.SettingData item by item, counts each item's valid, visible processes
 * and then runs them one at a time. UI updates are marshalled back to the form's thread through
 * Invoke, and per-item counts go out through m_UpdateStatus to whichever dialog hooked it. The
 * Cancel button and RunTask share m_waitEvent as a gate and m_cancellationTokenSource as the stop
 * flag, so the worker pauses while the confirmation is open and stops once cancellation is
 * confirmed. Start and duration waypoints are sent for each process, and ProcessFinished closes
 * this form and its owner when the run ends.
 */
using Autodesk.Ace.AceMigrationUtil.Process;
using Autodesk.Ace.AceMigrationUtil.Properties;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil.Dialog
{
    public class ProgressBar : System.Windows.Forms.Form
    {
#pragma warning disable 0067
        /// <summary>
        /// Callback signature for per-item progress: the item key, how many of its processes have
        /// finished, and how many it has in total.
        /// </summary>
        public delegate void UpdateLabelStatus(String migrationItemName, Int32 completeProcessNumber, Int32 processCount);
#pragma warning restore 0067

        #region Private fields
        /// <summary>
        /// Set by the owning dialog before the form is shown; UpdateProcessStatus calls it after
        /// each process, and a null value just skips the report.
        /// </summary>
        public UpdateLabelStatus m_UpdateStatus;
        /// <summary>
        /// Worker running RunTask; a confirmed cancel sets it to null, which is what the null check
        /// in cancelButton_Click tests.
        /// </summary>
        private Thread m_ProcessThread;
        /// <summary>
        /// Last process RunTask started, so cancelButton_Click can write the abort message into it.
        /// </summary>
        private FileProcess m_currentProcess;
        /// <summary>
        /// Created in ProgressBar_Shown; RunTask checks its token before each entry and each
        /// process and returns once it is set.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource;
        /// <summary>
        /// Gate between the Cancel button and the worker. It starts signaled so the first WaitOne
        /// passes; cancelButton_Click resets it while the confirmation is open, and RunTask
        /// re-signals it after each pass so the next wait also goes through.
        /// </summary>
        private AutoResetEvent m_waitEvent = new AutoResetEvent(true);
        #endregion

        #region Constructor
        public ProgressBar()
        {
            InitializeComponent();
        }
        #endregion

        #region Delegate declarations

        delegate void ShowProgressDelegate(Int32 totalStep, Int32 currentStep, String text);
        delegate void UpdateProgressBarDelegate(Int32 totalStep, Int32 currentStep, String source, String dest);
        delegate void ExecuteDBProcessDelegate(FileProcess process);
        delegate void ExecuteDBProcessWithoutAbortDelegate(FileProcess process);
        #endregion
        #region Private Methods

        /// <summary>
        /// Called from the worker before a non-merge process starts. It re-enters itself on the UI
        /// thread through Invoke, then, only while the form is visible, sets the bar to currentStep
        /// of totalStep, writes the item name with its count and clears the path labels that
        /// UpdateProgressBar fills in later.
        /// </summary>
        private void ShowProgress(Int32 totalStep, Int32 currentStep, String text)
        {
            if (this.InvokeRequired)
            {
                ShowProgressDelegate d = new ShowProgressDelegate(ShowProgress);
                this.Invoke(d, new object[] { totalStep, currentStep, text });
            }
            else
            {
                if (this.Visible == true)
                {
                    // update progress bar display
                    processProgressBar.Maximum = totalStep;
                    processProgressBar.Value = currentStep;
                    this.itemsProgressLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} ({1}/{2})", Common.GetElementName(text), currentStep, totalStep);
                    this.itemsProgressLabel.Refresh();

                    // update title to show the item in process
                    this.Text = this.Text.Substring(0, this.Text.IndexOf('-')+1) + " " + Common.GetElementName(text);

                    //clear the labels
                    this.fromFileLabel.Text = string.Empty;
                    this.toFileLabel.Text = string.Empty;
                }
            }

        }

        /// <summary>
        /// Callback handed to non-merge processes through UpdateStatus. Like ShowProgress it
        /// marshals onto the UI thread, then, only while visible, moves the bar and shows the
        /// shortened source and destination paths.
        /// </summary>
        private void UpdateProgressBar(Int32 totalStep, Int32 currentStep, String source, String dest)
        {
            if (this.InvokeRequired)
            {
                UpdateProgressBarDelegate d = new UpdateProgressBarDelegate(UpdateProgressBar);
                this.Invoke(d, new object[] { totalStep, currentStep, source, dest });
            }
            else
            {
                if (this.Visible == true)
                {
                    // update progress bar display
                    processProgressBar.Maximum = totalStep;
                    processProgressBar.Value = currentStep;
                    fromFileLabel.Text = Common.SquishPath(source, Common.DISPLAY_PATH_LEN, 38, 22);
                    fromFileLabel.Refresh();
                    toFileLabel.Text = Common.SquishPath(dest, Common.DISPLAY_PATH_LEN, 38, 22);
                    toFileLabel.Refresh();
                }
            }
        }

        /// <summary>
        /// Closes this form and, when there is one, its owner, on the UI thread; RunTask calls it
        /// at the normal end of the run and cancelButton_Click after a confirmed cancel.
        /// </summary>
        private void ProcessFinished()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ProcessFinished));
            }
            else
            {
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.Close();
                }
            }
        }

        /// <summary>
        /// Reports an item's progress through m_UpdateStatus, reordering the arguments to item,
        /// done, total and invoking on the UI thread when called from the worker. An exception the
        /// handler throws is shown to the user instead of reaching RunTask.
        /// </summary>
        private void UpdateProcessStatus(Int32 totalStep, Int32 currentStep, String text)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    if (null != m_UpdateStatus)
                    {
                        this.Invoke(m_UpdateStatus, new object[] { text, currentStep, totalStep });
                    }
                }
                else
                {
                    if (null != m_UpdateStatus)
                    {
                        m_UpdateStatus(text, currentStep, totalStep);
                    }
                }

            }
            catch (Exception ex)
            {
                TaskDlg.ShowDialog(this, ex.Message);
            }
        }

        #region ADP data
        /// <summary>
        /// Sends a start waypoint tagged with the process type when the CipUtils instance reports
        /// it is operational; every exception is swallowed so reporting never stops a migration.
        /// </summary>
        private static void SendDbMigrStartAdpData(String? fileTypeString)
        {
            // Send ADP data, ignore any potential exceptions
            try
            {
                if (CipUtils.Instance().IsOperational())
                {
                    Dictionary<String, String> attributes = new()
                    {
                        { "A_ACE_AeMigration_FileType", fileTypeString },
                    };

                    CipUtils.Instance().WaypointReachedWithAttributes(
                        "W_ACE_AeMigration_Start", "", attributes);
                }
            }
            catch { }
        }

        /// <summary>
        /// Same as the start report but adds the elapsed time as TimeSpan.ToString text, such as
        /// 00:01:05.2500000 for 65.25 seconds.
        /// </summary>
        private static void SendDbMigrDurationAdpData(String? fileTypeString, TimeSpan duration)
        {
            // Send ADP data, ignore any potential exceptions
            try
            {
                if (CipUtils.Instance().IsOperational())
                {
                    Dictionary<String, String> attributes = new()
                    {
                        { "A_ACE_AeMigration_FileType", fileTypeString },
                        { "A_ACE_AeMigration_FileDuration", duration.ToString() }
                    };

                    CipUtils.Instance().WaypointReachedWithAttributes(
                        "W_ACE_AeMigration_Duration", "", attributes);
                }
            }
            catch { }
        }
        #endregion

        #endregion

        #region Event handler

        /// <summary>
        /// Runs a merging database process on the UI thread with this form hidden, timing it so
        /// that an unfinished run is reported with ' Cancelled' appended to its process type.
        /// </summary>
        private void ExecuteDBProcess(FileProcess process)
        {
            if (this.InvokeRequired)
            {
                ExecuteDBProcessDelegate d = new ExecuteDBProcessDelegate(ExecuteDBProcess);
                this.Invoke(d, new object[] { process });
            }
            else
            {
                if (this.Visible == true)
                {
                    this.Visible = false;
                }

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // StartProcess runs synchronously here, so both the UI thread and the worker
                // waiting in Invoke stay in this call until it returns.
                process.IsComplete = process.StartProcess();

                if (!process.IsComplete)
                {
#pragma warning disable CA1416 // Supress platform check for methods that are only on Windows
                    try
                    {
                        stopwatch.Stop();
                        SendDbMigrDurationAdpData(process.ProcessType + " Cancelled", stopwatch.Elapsed);
                    }
                    catch { }
#pragma warning restore CA1416

                    // An unfinished process leads to the same confirmation the Cancel button
                    // shows, called with no sender; a Yes there cancels the whole run and closes
                    // the dialogs.
                    cancelButton_Click(null, EventArgs.Empty);
                }

                // Shows the form again after the process, since it was hidden above whenever it
                // had been visible.
                if (this.Visible == false)
                {
                    this.Visible = true;
                    this.Owner.Refresh();
                }
            }
        }
        /// <summary>
        /// Runs the process on the UI thread without hiding the form or checking IsComplete;
        /// RunTask uses it for the default catalog database process in copy mode.
        /// </summary>
        private void ExecuteDBProcessWithoutAbort(FileProcess process)
        {
            if (this.InvokeRequired)
            {
                ExecuteDBProcessWithoutAbortDelegate d = new ExecuteDBProcessWithoutAbortDelegate(ExecuteDBProcessWithoutAbort);
                this.Invoke(d, new object[] { process });
            }
            else
            {
                process.IsComplete = process.StartProcess();
            }
        }

        /// <summary>
        /// Worker body. For each selected item it first counts the valid, visible processes of its
        /// selected entries and skips the item when there are none; the second pass runs those same
        /// processes in order, so processCount is the total shown in every report for that item.
        /// </summary>
        private void RunTask()
        {
            try
            {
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
                                    foreach (FileProcess process in entryInfo.processes)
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
                            FileProcess process = null;
                            // Rewinds the entry enumerator so the run pass visits the same entries
                            // the count pass did.
                            entryEnumerator.Reset();

                            //the number of processes which complete running
                            Int32 completeProcessCount = 0;

                            while (entryEnumerator.MoveNext())
                            {
                                // Checked per entry; returning here skips ProcessFinished, since a
                                // confirmed cancel has already called it.
                                if (m_cancellationTokenSource != null)
                                {
                                    if (m_cancellationTokenSource.Token.IsCancellationRequested)
                                    {
                                        return;
                                    }
                                }
                                EntryInfo entryInfo = entryEnumerator.Value as EntryInfo;
                                if ((entryInfo != null) && (entryInfo.selected == true))
                                {

                                    ArrayList processes = entryInfo.processes;
                                    for (Int32 i = 0; i < processes.Count; i++)
                                    {
                                        try
                                        {
                                            // Blocks while the Cancel confirmation has reset the
                                            // gate, then re-signals it at once; without the Set,
                                            // the AutoResetEvent would stay closed after this wait
                                            // and the next process would block.
                                            m_waitEvent.WaitOne();
                                            m_waitEvent.Set();
                                            if (m_cancellationTokenSource != null)
                                            {
                                                if (m_cancellationTokenSource.Token.IsCancellationRequested)
                                                {
                                                    return;
                                                }
                                            }

                                            process = processes[i] as FileProcess;
                                            // The same filter as the count pass, so
                                            // completeProcessCount can reach processCount; invalid
                                            // or hidden processes are skipped without a report.
                                            if ((process != null) && (process.IsValid == true) && (process.Visible == true))
                                            {
                                                // The process gets the same gate, so a reset by the
                                                // Cancel button reaches it too.
                                                process.waitEvent = m_waitEvent;
                                                m_currentProcess = process;

                                                // Send ADP data if opted in. Ignore any potential error
                                                SendDbMigrStartAdpData(process.ProcessType);

                                                Stopwatch stopwatch = new Stopwatch();

                                                // Start the stopwatch to mesure migration duration
                                                stopwatch.Start();

                                                // Merging database processes run hidden on the UI
                                                // thread through ExecuteDBProcess and get no
                                                // file-step callback; all others show the item count
                                                // first and report file steps through
                                                // UpdateProgressBar.
                                                if ((process is DBProcess) && (process.CopyMergeOption.Equals("IDS_OPTION_MERGE")))
                                                {
                                                    this.ExecuteDBProcess(process);
                                                    // Reports one more finished process; for an item
                                                    // with 3 processes the owner sees 1/3, then 2/3,
                                                    // then 3/3.
                                                    this.UpdateProcessStatus(processCount, completeProcessCount + 1, itemEnumerator.Key.ToString());
                                                }
                                                else
                                                {
                                                    this.ShowProgress(processCount, completeProcessCount, itemEnumerator.Key.ToString());
                                                    process.UpdateStatus = new FileProcess.UpdateProgressBar(this.UpdateProgressBar);
                                                    // The default catalog database process in copy mode
                                                    // is marshalled to the UI thread; every other
                                                    // non-merge process runs on this worker thread.
                                                    if ((process is DBProcess) && (process.ProcessType.Equals("DefaultCatalogDBProcess")) && process.CopyMergeOption.Equals("IDS_OPTION_COPY"))
                                                    {
                                                        ExecuteDBProcessWithoutAbort(process);
                                                    }
                                                    else
                                                    {
                                                        process.IsComplete = process.StartProcess();
                                                    }
                                                    this.UpdateProcessStatus(processCount, completeProcessCount + 1, itemEnumerator.Key.ToString());
                                                }

                                                // Stop stopwatch and send duration ADP data if opted in. Ignore potential error
                                                stopwatch.Stop();
                                                SendDbMigrDurationAdpData(process.ProcessType, stopwatch.Elapsed);

                                                // Counts the process only when nothing above threw;
                                                // after an exception the count stays put, the
                                                // message goes into ErrMsg and the loop moves on to
                                                // the next process.
                                                completeProcessCount++;
                                            }
                                        }

                                        catch (Exception exception)
                                        {
                                            if (process != null)
                                            {
                                                process.ErrMsg = exception.Message;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached after every item has been walked without a cancel; an exception outside
                // a process's own try goes to the outer catch, which skips this call.
                this.ProcessFinished();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the run once the form is shown: a fresh token source, then a background thread,
        /// so it does not keep the application alive, in a single-threaded apartment, running
        /// RunTask.
        /// </summary>
        private void ProgressBar_Shown(object sender, System.EventArgs e)
        {
            m_cancellationTokenSource = new CancellationTokenSource();

            m_ProcessThread = new Thread(RunTask);
            m_ProcessThread.IsBackground = true;
            m_ProcessThread.SetApartmentState(ApartmentState.STA);
            m_ProcessThread.Start();
        }

        /// <summary>
        /// Handles both the Cancel button and an unfinished merge run from ExecuteDBProcess. The
        /// gate is reset first so the worker waits before its next process while the user answers
        /// the confirmation.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            m_waitEvent.Reset();

            // On Yes: mark the running process as aborted, request cancellation and reopen the
            // gate so the worker wakes, sees the token and returns; then both dialogs are closed.
            if (TaskDlg.Show(this, "AceMigrationUtil.CancelMigration") == (Int32)DialogResult.Yes)
            {
                if (m_ProcessThread != null)
                {

                    if (null != m_currentProcess)
                    {
                        m_currentProcess.ErrMsg = Properties.Resources.IDS_USER_ABORT_EXECUTING;
                    }
                    
                    if (null != m_cancellationTokenSource)
                    {
                        m_cancellationTokenSource.Cancel();
                    }
                    m_waitEvent.Set();

                    // Clearing the field makes a later confirmed cancel skip this block.
                    m_ProcessThread = null;

                    this.Refresh();
                }

                this.ProcessFinished();
            }
            else
            {
                // for now we only support canceling the database migration process
                if (m_currentProcess != null)
                {
                    if (m_currentProcess is DBProcess)
                    {
                        if (m_currentProcess.CopyMergeOption.Equals("IDS_OPTION_MERGE"))
                        {
                            m_currentProcess.ErrMsg = Properties.Resources.IDS_USER_ABORT_EXECUTING;
                        }
                    }
                }

                // On No, reopening the gate lets the worker go on with its next process.
                m_waitEvent.Set();
            }

        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ProgressBar processProgressBar;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label toLabel;
        private System.Windows.Forms.Label fromLabel;
        private System.Windows.Forms.Label itemLabel;
        private System.Windows.Forms.Label fromFileLabel;
        private System.Windows.Forms.Label itemsProgressLabel;
        private System.Windows.Forms.Label toFileLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the bar starts with a maximum of 1000 until ShowProgress sets the real
        /// count, the control box is off so the Cancel button is the only way out, and the Shown
        /// event starts the worker.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBar));
            this.processProgressBar = new System.Windows.Forms.ProgressBar();
            this.cancelButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toLabel = new System.Windows.Forms.Label();
            this.fromLabel = new System.Windows.Forms.Label();
            this.itemLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.toFileLabel = new System.Windows.Forms.Label();
            this.fromFileLabel = new System.Windows.Forms.Label();
            this.itemsProgressLabel = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // processProgressBar
            // 
            resources.ApplyResources(this.processProgressBar, "processProgressBar");
            this.processProgressBar.Maximum = 1000;
            this.processProgressBar.Name = "processProgressBar";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.toLabel);
            this.panel1.Controls.Add(this.fromLabel);
            this.panel1.Controls.Add(this.itemLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // toLabel
            // 
            resources.ApplyResources(this.toLabel, "toLabel");
            this.toLabel.Name = "toLabel";
            // 
            // fromLabel
            // 
            resources.ApplyResources(this.fromLabel, "fromLabel");
            this.fromLabel.Name = "fromLabel";
            // 
            // itemLabel
            // 
            resources.ApplyResources(this.itemLabel, "itemLabel");
            this.itemLabel.Name = "itemLabel";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.toFileLabel);
            this.panel2.Controls.Add(this.fromFileLabel);
            this.panel2.Controls.Add(this.itemsProgressLabel);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // toFileLabel
            // 
            resources.ApplyResources(this.toFileLabel, "toFileLabel");
            this.toFileLabel.Name = "toFileLabel";
            // 
            // fromFileLabel
            // 
            resources.ApplyResources(this.fromFileLabel, "fromFileLabel");
            this.fromFileLabel.Name = "fromFileLabel";
            // 
            // itemsProgressLabel
            // 
            resources.ApplyResources(this.itemsProgressLabel, "itemsProgressLabel");
            this.itemsProgressLabel.Name = "itemsProgressLabel";
            // 
            // ProgressBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.processProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBar";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.ProgressBar_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
