using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Electrical.Mechatronics
{
    /// <summary>
    /// One update of the electromechanical data from the project database, queued and run by
    /// EMXDataCmdManager. In the foreground (synchronous) mode it maps the project database into
    /// the active application at once. In the background mode it works on copies of the project
    /// file and database: when a from/to update is required it first runs the host's console with
    /// a script that verifies the from/to records of the copy, then maps the copy on a worker
    /// thread, and the result is brought into the active application when the project is still
    /// the active one. When the command ends, its outcome goes to the command line and to the end
    /// callback.
    /// </summary>
    public abstract class EMXDataUpdateCommand : IDisposable, ICloneable
    {
        private readonly EMXCommandRunningMode _mode;
        private CancellationTokenSource _cancel = new CancellationTokenSource();
        private EMXCommandReturnStatus _status = EMXCommandReturnStatus.Fail;
        private bool _ended;
        private string _tempDbPath = string.Empty;
        private string _tempPrjPath = string.Empty;
        private string _tempScriptPath = string.Empty;
        private DsToMtCoreDataMapper _backgroundData;
        private Task _task;

        protected EMXDataUpdateCommand(EMXDataUpdateCommandType commandType, EMXCommandRunningMode mode)
        {
            _mode = mode;
            CommandType = commandType;
            IsAsyncMode = mode == EMXCommandRunningMode.ForceAsynchronous
                || (mode == EMXCommandRunningMode.BySetting && EMXDataCmdManager.IsAsyc());
        }

        /// <summary>
        /// Whether a background update runs the from/to verification when the project database
        /// asks for it; cleared for the one background run that compares with the foreground.
        /// </summary>
        public static bool IsFromToRequiredFromPDS { get; set; } = true;

        public EMXDataUpdateCommandType CommandType { get; }
        public bool IsAsyncMode { get; }
        /// <summary>Whether the user is asked before the running command is cancelled for another operation.</summary>
        public bool IsCheckVeto { get; set; }
        public bool IsFailed { get; private set; }
        public bool IsInProgress { get; private set; }
        public EMXDataCmdManager.CommandEndCallback CommandEndCallback { get; set; }

        /// <summary>False once the command was cancelled or has ended.</summary>
        public bool CanExecute()
        {
            return !_ended && !_cancel.IsCancellationRequested;
        }

        /// <summary>Cancels the command: a running background task stops at its next check, and the command ends as cancelled when it has stopped.</summary>
        public void CancelCmd()
        {
            if (_ended)
                return;
            _status = EMXCommandReturnStatus.Cancel;
            _cancel.Cancel();
            if (!IsInProgress)
                EndCmd();
            else
                _task?.ContinueWith(task => EndCmd(), TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>Ends the command once: stops the palette's animation, reports the outcome and calls the end callback.</summary>
        public void EndCmd()
        {
            if (_ended)
                return;
            _ended = true;
            IsInProgress = false;
            if (CommandType == EMXDataUpdateCommandType.SHARESYNC)
            {
                ClientApp.EndSyncUI();
            }
            else
            {
                ClientApp.EndRefreshUI();
                if (_status == EMXCommandReturnStatus.Successful)
                    ClientApp.SetRefreshTimestamp();
            }
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (document != null && document.Editor != null)
                document.Editor.WriteMessage(CommandType + ": " + _status + "\n");
            CommandEndCallback?.Invoke(_status);
        }

        public object Clone()
        {
            EMXDataUpdateCommand copy = Create(_mode);
            copy.IsCheckVeto = IsCheckVeto;
            copy.CommandEndCallback = CommandEndCallback;
            return copy;
        }

        public void Dispose()
        {
            EMXDataCmdManager.CleanTempFiles(_tempDbPath, _tempPrjPath, _tempScriptPath);
            _tempDbPath = _tempPrjPath = _tempScriptPath = string.Empty;
            _cancel.Dispose();
        }

        #region Foreground mode

        public void BeginSyncMode()
        {
            IsInProgress = true;
        }

        /// <summary>Maps the project database into the active application.</summary>
        public void ExecuteSyncMode()
        {
            try
            {
                var mapper = MapProjectDatabase(ClientGlobalData.GetInstance().GetClientFullDbPath(), CancellationToken.None);
                Finish(mapper != null && ApplyToActiveApplication(mapper));
            }
            catch (Exception e)
            {
                Finish(false);
                throw new EMXDataCmdManager.DataUpdateFailException(EMXDataUpdateFailExceptionType.UpdateRuntimeMtStore, e);
            }
        }

        #endregion

        #region Background mode

        /// <summary>Copies the project file and database and writes the console's script; false when there is no active project to copy.</summary>
        public bool BeginAsyncMode()
        {
            Autodesk.Electrical.Project.Project project = ClientGlobalData.GetInstance().GetClientActiveProject();
            if (project == null)
                return false;
            _tempDbPath = EMXDataCmdManager.CopyFileToTempFolder(project.GetDbFullPath());
            _tempPrjPath = EMXDataCmdManager.CopyACEProjectFile(project.GetProjectID());
            if (string.IsNullOrEmpty(_tempDbPath) || string.IsNullOrEmpty(_tempPrjPath))
                return false;
            string consolePath = EMXDataCmdManager.GetAcCoreConsolePath();
            string acadPath = string.IsNullOrEmpty(consolePath) ? string.Empty : Path.GetDirectoryName(consolePath);
            // The console reads its script with non-ASCII characters written as \U+XXXX.
            _tempScriptPath = EMXDataCmdManager.CreateScriptFile(
                EMXDataCmdManager.GetUnicodePointString(EMXDataCmdManager.BuildScriptContent(acadPath, _tempDbPath, _tempPrjPath)));
            IsInProgress = true;
            return true;
        }

        /// <summary>Verifies the copy's from/to records when required, then maps the copy, on a worker thread.</summary>
        public Task ExecuteAsyncMode()
        {
            CancellationToken token = _cancel.Token;
            bool fromToRequired = IsFromToRequiredFromPDS && ClientApp.IsFromToRequired();
            string dbPath = _tempDbPath;
            string scriptPath = _tempScriptPath;
            bool showConsole = EMXDataCmdManager.ShowConsoleWindow();
            return _task = Task.Run(() =>
            {
                if (fromToRequired)
                    RunConsole(dbPath, scriptPath, showConsole, token);
                token.ThrowIfCancellationRequested();
                _backgroundData = MapProjectDatabase(dbPath, token);
                if (_backgroundData == null)
                    Finish(false);
            }, token);
        }

        /// <summary>Brings the background result into the active application.</summary>
        public void EndAsyncMode()
        {
            try
            {
                Finish(_backgroundData != null && ApplyToActiveApplication(_backgroundData));
            }
            catch (Exception e)
            {
                Finish(false);
                throw new EMXDataCmdManager.DataUpdateFailException(EMXDataUpdateFailExceptionType.UpdateMtDocFragment, e);
            }
        }

        /// <summary>For a sync whose result is not taken: saves the project's share of the sync all the same.</summary>
        public void TransferBackgroundData2Foreground()
        {
            (ApplicationMgr.Instance.ActiveApplication as ACEApplication)?.SaveProject();
        }

        private static void RunConsole(string dbPath, string scriptPath, bool showConsole, CancellationToken token)
        {
            string console = EMXDataCmdManager.GetAcCoreConsolePath();
            if (string.IsNullOrEmpty(console) || !File.Exists(console))
                throw new EMXDataCmdManager.AsyncFailException();
            var start = new ProcessStartInfo(console, "/s \"" + scriptPath + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = !showConsole
            };
            using (Process process = Process.Start(start))
            {
                while (!process.WaitForExit(100))
                {
                    if (token.IsCancellationRequested)
                    {
                        process.Kill();
                        token.ThrowIfCancellationRequested();
                    }
                }
                if (process.ExitCode != 0)
                    throw new EMXDataCmdManager.AsyncFailException();
            }
        }

        #endregion

        /// <summary>The drawing and connection data of a project database; null when it could not be read.</summary>
        private static DsToMtCoreDataMapper MapProjectDatabase(string dbPath, CancellationToken token)
        {
            var mapper = new DsToMtCoreDataMapper(dbPath)
            {
                CatalogDbPath = Autodesk.ACE.LispUtil.LispUtil.getCatalogFile(),
                AltCatalogDbPath = AceMgdUtils.ProjectUtil.GetAltCatalogFile()
            };
            mapper.OnCheckCancel += (sender, e) => token.ThrowIfCancellationRequested();
            return mapper.UpdateMtDataStore() ? mapper : null;
        }

        private bool ApplyToActiveApplication(DsToMtCoreDataMapper mapper)
        {
            Autodesk.Electrical.Project.Project project = ClientGlobalData.GetInstance().GetClientActiveProject();
            Autodesk.Mechatronics.Core.Application application = ApplicationMgr.Instance.ActiveApplication;
            if (project == null || application == null)
                return false;
            application.UpdateDocuments(mapper.DrawingDataSet, mapper.ConnectionDataSet, project.GetFileIds());
            return Share(application);
        }

        /// <summary>What the command adds after the update: a sync exchanges with the linked project.</summary>
        protected abstract bool Share(Autodesk.Mechatronics.Core.Application application);

        protected abstract EMXDataUpdateCommand Create(EMXCommandRunningMode mode);

        private void Finish(bool succeeded)
        {
            IsFailed = !succeeded;
            if (_status != EMXCommandReturnStatus.Cancel)
                _status = succeeded ? EMXCommandReturnStatus.Successful : EMXCommandReturnStatus.Fail;
        }
    }

    /// <summary>Refreshes the local electromechanical data from the project database.</summary>
    public class RefreshUpdateCommand : EMXDataUpdateCommand
    {
        public RefreshUpdateCommand(EMXCommandRunningMode mode)
            : base(EMXDataUpdateCommandType.LOCALREFRESH, mode)
        {
        }

        protected override bool Share(Autodesk.Mechatronics.Core.Application application)
        {
            return true;
        }

        protected override EMXDataUpdateCommand Create(EMXCommandRunningMode mode)
        {
            return new RefreshUpdateCommand(mode);
        }
    }

    /// <summary>Refreshes the local data, then shares it with the linked project and reads back the other side.</summary>
    public class SyncUpdateCommand : EMXDataUpdateCommand
    {
        public SyncUpdateCommand(EMXCommandRunningMode mode)
            : base(EMXDataUpdateCommandType.SHARESYNC, mode)
        {
        }

        protected override bool Share(Autodesk.Mechatronics.Core.Application application)
        {
            ACEApplication aceApplication = application as ACEApplication;
            return aceApplication != null && aceApplication.SaveProject() && aceApplication.ReloadProject();
        }

        protected override EMXDataUpdateCommand Create(EMXCommandRunningMode mode)
        {
            return new SyncUpdateCommand(mode);
        }
    }
}
