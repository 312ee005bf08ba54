using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical.Project;
using Autodesk.Mechatronics.Core;
using Microsoft.Win32;
using System.Text;
using AdCommon;
using AceCommonWrapper;
using Autodesk.Mechatronics.EMXElectrical.Common;

namespace Autodesk.Electrical.Mechatronics
{
    public class EMXDataCmdManager
    {
        #region Nested class

        public class AsyncFailException : Exception
        {
            public AsyncFailException()
            {

            }
        }

        public class DataUpdateFailException : Exception
        {
            private EMXDataUpdateFailExceptionType m_exceptionType;
            private string m_exceptionMessages;

            public DataUpdateFailException(EMXDataUpdateFailExceptionType asyncFailType, Exception originalException = null)
            {
                m_exceptionType = asyncFailType;

                if (originalException != null)
                {
                    m_exceptionMessages = originalException.ToString();
                }
            }

            public EMXDataUpdateFailExceptionType ExceptionType
            {
                get { return m_exceptionType; }
            }

            public string ExceptionMessages
            {
                get { return m_exceptionMessages; }
            }
        }

        #endregion

        #region Constructors

        private EMXDataCmdManager()
        {
        }

        #endregion

        #region Private fields


        private static EMXDataCmdManager m_Instance = new EMXDataCmdManager();
        private static string ACCORECONSOLEPATH = string.Empty;

        #endregion


        #region Public methods

        public static EMXDataCmdManager GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new EMXDataCmdManager();
            }

            return m_Instance;
        }


        /// <summary>
        /// static method because we have to destroy current instance first
        /// </summary>
        private static void ResetInstance()
        {
            m_Instance = new EMXDataCmdManager();
        }

        /// <summary>
        /// Create the command queue, then execute it.
        /// Default Command mode is BySetting which depends on the system setting.
        /// cancelPrevious is true means it will cancel the previously excuted command if already one is running in background;
        /// else it will veto the new one
        /// A caller can provide a call back to be called once the command is completed(successed/canceled/failed).
        /// </summary>
        public static void SendCommandToExecute(EMXDataUpdateCommandType cmdType, EMXCommandRunningMode cmdMode = EMXCommandRunningMode.BySetting, CommandEndCallback endCallback = null, bool cancelPrevious = true)
        {
            // A synchronous request cannot wait behind a console process that is still running.
            // The background work is torn down first, and the queue starts again on a fresh
            // instance.
            if (GetInstance().IsBackgroundInProgress())
            {
                if (cmdMode == EMXCommandRunningMode.ForceSynchronous || !IsAsyc())
                {
                    CancelBackgroundWork();
                }
            }

            GetInstance().SendCommandToExecute(CreateCommand(cmdType, cmdMode, endCallback), cancelPrevious);
        }

        private void SendCommandToExecute(EMXDataUpdateCommand cmd, bool cancelPrevious = true)
        {
            if (cmd == null) return;

            // The queue holds at most two commands: the active one in slot 0 and one waiting in
            // slot 1. When it is full, everything from slot 1 on is dropped, so the newest request
            // replaces the older pending one.
            if (CommandQueue.Count >= (int)CommandStatus.Overflow)
            {
                //ignore the intermediate commands
                for (int i = CommandQueue.Count - 1; i >= (int)CommandStatus.Queued; i--)
                {
                    CommandQueue.RemoveAt(i);
                }
            }
            CommandQueue.Add(cmd);

            // With two commands present, the loop is already running, so nothing new is started.
            // With cancelPrevious, the active command is cancelled, and the loop then picks up the
            // queued command when the finally block removes the cancelled one. Without it, the new
            // command stays queued until the active one finishes.
            if (CommandQueue.Count == (int)CommandStatus.Overflow)
            {
                if (cancelPrevious)
                {
                    EMXDataUpdateCommand previousCmd = CommandQueue[(int)CommandStatus.Active];
                    if (previousCmd == null) return;

                    previousCmd.CancelCmd();//will call endCmd() within the cmd, then trigger command cancel callback
                    //can't call EndCmd() here; it will be called after ExecuteCommandQueue is cancelled. 
                }
                // else veto the new one
            }
            else if (CommandQueue.Count == (int)CommandStatus.Queued)
            {
                ExecuteCommandQueue();
            }
        }


        /// <summary>
        /// cancel all background tasks and remove all pending commands in the queue
        /// </summary>
        private static void CancelBackgroundWork()
        {
            EMXDataCmdManager mgr = GetInstance();
            if (mgr.CommandQueue.Count == (int)CommandStatus.Overflow)
            {
                mgr.CommandQueue.RemoveAt((int)CommandStatus.Queued);
            }

            if (mgr.CommandQueue.Count == (int)CommandStatus.Queued)
            {
                EMXDataUpdateCommand updateCmd = mgr.CommandQueue[(int)CommandStatus.Active];
                if (updateCmd == null) return;

                mgr.CommandQueue.RemoveAt((int)CommandStatus.Active);

                // This is read by the loop of this same instance after its await returns. It is
                // never cleared, because the instance is discarded.
                mgr.isAborted = true;

                updateCmd.CancelCmd();//will cancle the running task and call endCmd(), dispose() if necessary, then trigger command cancel callback
                updateCmd.EndCmd();
                updateCmd.Dispose();
            }

            ResetInstance();
        }

        private bool IsBackgroundInProgress()
        {
            foreach (EMXDataUpdateCommand updateCmd in CommandQueue)
            {
                if (updateCmd != null && updateCmd.IsAsyncMode)
                {
                    if (updateCmd.IsInProgress)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        #endregion

        #region Other private methods

        /// <summary>
        /// Runs queued commands from index 0 onward. The finally block removes each finished
        /// command, so the next one slides into slot 0 and cmdIndex stays 0. Because the method is
        /// async void, exceptions that escape it are not returned to SendCommandToExecute.
        /// </summary>
        private async void ExecuteCommandQueue()
        {
            int cmdIndex = 0;
            while (cmdIndex < CommandQueue.Count)
            {
                EMXDataUpdateCommand updateCmd;
                updateCmd = CommandQueue[cmdIndex];

                try
                {

                    if (updateCmd == null || !updateCmd.CanExecute()) //ignore the canceled cmd
                    {
                        continue;
                    }

                    using (new PerfDebugMessager(PerfMessageType.EMXPDBFlushPerf))
                    {
                        ClientApp.FlushProjectDb(true);
                    }

                    if (updateCmd.IsAsyncMode)
                    {
                        using (new PerfDebugMessager(PerfMessageType.EMXAppCopyToPerf))
                        {
                            if (!updateCmd.BeginAsyncMode())  //will handle user.dat copy and call the custom  AsyncExecute added into AsyncScriptCustom.lsp
                            {
                                continue; //continue to next command in the queue
                            }
                        }

                        // The project is captured before the await. Background results are brought
                        // into the foreground only if the same project is still active afterwards.
                        Autodesk.Electrical.Project.Project previousPrj = ClientGlobalData.GetInstance().GetClientActiveProject();

                        using (new PerfDebugMessager(PerfMessageType.EMXBackgroundPerf))
                        {
                            await updateCmd.ExecuteAsyncMode(); //this is where the heavy lifter is. when it is done, we can move on to the next command and save some time. 
                        }  

                        // An external abort stops the whole loop, including any command still
                        // queued.
                        if (isAborted)    //external abort command
                        {
                            break;
                        }

                        if (updateCmd != null && !updateCmd.IsInProgress)//internal cancelation is handled  in async function method - cmd.ExecuteAsyncMode and Script
                        {
                            continue; //continue to next command in the queue
                        }

                        if (updateCmd != null && updateCmd.IsFailed)
                        {
                            continue; //continue to next command in the queue
                        }

                        // A newer command is already queued, or this one was cancelled, so its
                        // results are stale. Only the sync token of a share-sync is kept.
                        if (updateCmd != null && (CommandQueue.Count >= (int)CommandStatus.Overflow || !updateCmd.CanExecute()))
                        {
                            if (updateCmd.CommandType == EMXDataUpdateCommandType.SHARESYNC)
                            {
                                updateCmd.TransferBackgroundData2Foreground(); //to update MechatronicsStore_SyncToken in the store. 
                                continue;
                            }
                            else
                            {
                                continue; //endCmd() will be called in finally, no other works to do.
                            }
                        }

                        Autodesk.Electrical.Project.Project currentPrj = ClientGlobalData.GetInstance().GetClientActiveProject();

                        if (currentPrj != null && previousPrj != null &&
                            ApplicationMgr.Instance != null &&
                            ApplicationMgr.Instance.ActiveApplication != null &&
                            currentPrj.GetProjectID() == previousPrj.GetProjectID())
                        {
                            using (new PerfDebugMessager(PerfMessageType.EMXUILoadingPerf))
                            {
                                updateCmd.EndAsyncMode(); //is actually a call back (CommmandEndCallback) delegate method of AceMt/MainCommand. if somehow, failed to save, exception with crash message will be popped up.
                                //ProcessMtDocs will be called and also some saving logic. will popup VETO dialog. We should determine to use sync copy or async copy
                                continue; //endCmd() will be called in finally, no other works to do.
                            }
                        }
                        else //active project changed
                        {
                            continue; //endCmd() will be called in finally, no other works to do.
                        }

                    }
                    else
                    {
                        updateCmd.BeginSyncMode(); //will set updateCmd as the fore ground task any way
                        using (new PerfDebugMessager(PerfMessageType.EMXForegroundPerf))
                        {
                            updateCmd.ExecuteSyncMode();
                            continue; //endCmd() will be called in finally, no other works to do.
                        }
                    }

                }
                catch (OperationCanceledException) //running task cancelled by ct.ThrowIfCancellationRequested() internally
                {
                    if (isAborted)    //external abort command
                    {
                        break;
                    }
                    continue; //continue to next command in the queue
                }
                catch (AggregateException) //queued task cancelled by base.CancelToken
                {
                    if (isAborted)    //external abort command
                    {
                        break;
                    }
                    continue; //continue to next command in the queue
                }
                catch (ObjectDisposedException) //queued task cancelled by base.CancelToken
                {
                    continue; //continue to next command in the queue
                }
                catch (AsyncFailException)
                {
                    ShowBackgroundFailDlg();
                    continue;
                }
                catch (DataUpdateFailException exp)
                {
                    ShowDataUpdateFailDlg(exp.ExceptionType, exp.ExceptionMessages);
                    continue;
                }
                finally
                {
                    //command might be completed: successed, failed, or cancelled
                    if (updateCmd != null && CommandQueue.Count > (int)CommandStatus.Active)
                    {
                        if (CommandQueue.Contains(updateCmd))
                        {
                            CommandQueue.Remove(updateCmd);
                            if (CommandQueue.Count == (int)CommandStatus.Active)
                            {
                                updateCmd.EndCmd();
                            }
                            updateCmd.Dispose();
                        }
                    }
                }
            }  //line wise while loop
        }


        private static EMXDataUpdateCommand CreateCommand(EMXDataUpdateCommandType cmdType, EMXCommandRunningMode cmdMode = EMXCommandRunningMode.BySetting, CommandEndCallback endCallback = null)
        {
            EMXDataUpdateCommand dataUpdateCmd = null;
            switch (cmdType)
            {
                case EMXDataUpdateCommandType.LOCALREFRESH:
                    dataUpdateCmd = new RefreshUpdateCommand(cmdMode);
                    break;
                case EMXDataUpdateCommandType.SHARESYNC:
                    dataUpdateCmd = new SyncUpdateCommand(cmdMode);
                    break;
                default:
                    return null;
            }

            if (dataUpdateCmd != null && endCallback != null)
            {
                dataUpdateCmd.CommandEndCallback = endCallback;
            }
            return dataUpdateCmd;
        }

        /// <summary>
        /// when in background mode, anything changes in AutoCAD, we need to call this.
        /// </summary>
        public void ForegroundAppModified()
        {
            if (!IsBackgroundInProgress()) return;
            if (CommandQueue.Count <= (int)CommandStatus.Active) return;

            EMXDataUpdateCommand foregroundCmd = CommandQueue[(int)CommandStatus.Active];
            if (foregroundCmd == null) return;

            // A foreground change during a background run re-queues a copy of the active command
            // with veto checking turned on. A command that already checks veto does not cancel the
            // running one, so repeated changes only replace the pending copy.
            EMXDataUpdateCommand backgroundCmd = foregroundCmd.Clone() as EMXDataUpdateCommand;
            backgroundCmd.IsCheckVeto = true;
            SendCommandToExecute(backgroundCmd, false == foregroundCmd.IsCheckVeto);
        }

        /// <summary>
        /// Veto withdraw the item first.
        /// </summary>
        private static void ShowBackgroundFailDlg()
        {
            TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsDataUpdateFail, null);
        }

        private static void ShowDataUpdateFailDlg(EMXDataUpdateFailExceptionType exceptionType, string errorMessage)
        {
            Dictionary<string, string> msgKeyValues = new Dictionary<string, string>();
            if (errorMessage != null)
            {
                msgKeyValues.Add("exception", errorMessage);
            }
            switch (exceptionType)
            {
                case EMXDataUpdateFailExceptionType.UpdateRuntimeMtStore:
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsDataUpdateFailReadToRuntime, msgKeyValues);
                    break;
                case EMXDataUpdateFailExceptionType.UpdateMtDocFragment:
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsDataUpdateFailWriteToFragment, msgKeyValues);
                    break;
                default:
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsDataUpdateFail, null);
                    break;
            }
        }

        #endregion

        #region Veto dialog and utility functions

        /// <summary>
        /// return false means continue the original operation.
        /// </summary>
        public static bool CheckBackgroundVeto()
        {
            bool bVeto = false;
            try
            {
                EMXDataCmdManager mgr = GetInstance();
                bool bCommandInProgress = false;
                foreach (EMXDataUpdateCommand updateCmd in mgr.CommandQueue)
                {
                    if (updateCmd != null && updateCmd.IsInProgress)
                    {
                        if (updateCmd.IsCheckVeto)
                        {
                            TaskDialogUtils.TaskDialogType alertType = TaskDialogUtils.TaskDialogType.MechatronicsSyncInProgress;
                            if (updateCmd.CommandType == EMXDataUpdateCommandType.LOCALREFRESH)
                            {
                                alertType = TaskDialogUtils.TaskDialogType.MechatronicsRefreshInProgress;
                            }

                            // Answering yes cancels the running work. Any other answer vetoes the
                            // caller's operation.
                            var userMessage = (TaskDialogUtils.ShowTaskDialog(null, alertType, null) == (int)TaskDialogRefResult.IDYES);
                            bVeto = !userMessage;
                            bCommandInProgress = !bVeto;
                            break;
                        }
                        else
                        {
                            bCommandInProgress = true;
                            break;
                        }
                    }
                }

                if (bCommandInProgress)
                {
                    CancelBackgroundWork();
                }

            }
            catch (Exception)
            {
                bVeto = false;
            }
            return bVeto;
        }



        /// <summary>
        /// The result is cached after the first success. An empty result is not cached, so the
        /// lookup is tried again on the next call.
        /// </summary>
        public static string GetAcCoreConsolePath()
        {
            if (!String.IsNullOrEmpty(ACCORECONSOLEPATH))
            {
                return ACCORECONSOLEPATH;
            }

            try
            {
                //Append the command for accore console
                string acCorePath = String.Empty;

                // Computer\HKEY_LOCAL_MACHINE\Software\Autodesk\AutoCAD\R19.0\ACAD-1001:409
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey);
                // If the product root key cannot be opened, registryKey is null and this throws.
                // The catch below then returns an empty string.
                Object objAutoCAD = registryKey.GetValue("ACADLocation");
                if (objAutoCAD == null)
                    objAutoCAD = registryKey.GetValue("Location");
                if (registryKey != null)
                    registryKey.Close();

                if (objAutoCAD != null)
                {
                    acCorePath = objAutoCAD.ToString();
                    if (!String.IsNullOrEmpty(acCorePath) && !acCorePath.EndsWith("\\", StringComparison.Ordinal))
                    {
                        acCorePath += "\\";
                    }
                }
                if (String.IsNullOrEmpty(acCorePath))
                {
                    //for BVT case
                    HostApplicationServices.Current.FindFile("acad.exe", null, FindFileHint.Default);
                }
                if (String.IsNullOrEmpty(acCorePath))
                {
                    //for user case
                    return String.Empty;
                }

                ACCORECONSOLEPATH = Path.Combine(acCorePath, "accoreconsole.exe");
            }
            catch (System.Exception)
            {
                return String.Empty;
            }

            return ACCORECONSOLEPATH;
        }

        /// <summary>
        /// Clean copied temp files to prevent disk file buile up. And we will see many unneeded files if AdMt crash
        /// </summary>
        /// <param name="m_tempDbPath"></param>
        /// <param name="m_tempPrjPath"></param>
        /// <param name="m_tempScriptPath"></param>
        public static void CleanTempFiles(string m_tempDbPath, string m_tempPrjPath, string m_tempScriptPath)
        {
            DeleteIfExists(m_tempDbPath);
            DeleteIfExists(m_tempScriptPath);
            DeleteIfExists(m_tempPrjPath);
        }

        /// <summary>
        /// UTF8 encode two bytes unicode characters. Forward slash character is inserted before this ifdefining string.
        /// and %u1234% style unicode character need be changed to be visual unicode sequence(\\U+1234)
        /// </summary>
        /// <param name="originalStr"></param>
        /// <returns></returns>
        public static string GetUnicodePointString(string originalStr)
        {
            if (String.IsNullOrEmpty(originalStr))
            {
                return String.Empty;
            }
            //else all set. let it flow
            try
            {
                // Equal lengths mean every character encodes to a single UTF-8 byte, so it is
                // plain ASCII and needs no escaping.
                if (System.Text.Encoding.UTF8.GetBytes(originalStr).Length == originalStr.Length)
                {
                    //not containing unicode, no need to process it
                    return originalStr;
                }
            }
            catch
            {
                return originalStr;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                foreach (char ch in originalStr.ToCharArray())
                {
                    // Each non-ASCII UTF-16 code unit is written as \U+ followed by four hex
                    // digits. For example, é (233) becomes \U+00E9. A surrogate pair becomes two
                    // separate escapes.
                    if (ch > 127)
                    {
                        sb.Append("\\U+" + String.Format("{0:X4}", System.Convert.ToInt32(ch)));
                    }
                    else
                    {
                        sb.Append(ch);
                    }
                }
            }
            catch
            {
                return originalStr;
            }
            if (String.IsNullOrEmpty(sb.ToString()))
            {
                return originalStr;
            }
            return sb.ToString();

        }

        /// <summary>
        /// make a copy of file, move it to temp folder, return the file path
        /// </summary>
        /// <param name="fileFullPath"></param>
        public static string CopyFileToTempFolder(string fileFullPath)
        {
            if (String.IsNullOrEmpty(fileFullPath))
            {
                return string.Empty;
            }

            string tempFile = string.Empty;
            try
            {
                tempFile = GetTempFileName(Path.GetExtension(fileFullPath));
                File.Copy(fileFullPath, tempFile, true);
            }
            catch
            {
                return string.Empty;
            }

            return tempFile;
        }

        public static string CopyACEProjectFile(string fileFullPath)
        {
            // Fails fast on a missing file, while CopyFileToTempFolder relies on File.Copy
            // throwing inside its try block. Both return an empty string on failure.
            if (String.IsNullOrEmpty(fileFullPath) || !File.Exists(fileFullPath))
            {
                return string.Empty;
            }

            string tempFile = string.Empty;
            try
            {
                tempFile = GetTempFileName(Path.GetExtension(fileFullPath));
                Autodesk.Electrical.Project.Project activePrj = ClientGlobalData.GetInstance().GetClientActiveProject();
                // The active project's own copy is preferred. A plain file copy is made only if
                // there is no active project or its copy reports false.
                if (activePrj != null && activePrj.CopyWDPWithAbsoluteFilePath(tempFile))
                {
                    return tempFile;
                }
                else
                {
                    File.Copy(fileFullPath, tempFile, true);
                }
            }
            catch
            {
                return string.Empty;
            }

            return tempFile;
        }


        internal static bool DeleteIfExists(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// strExtension may include the dot or leave it out, since ChangeExtension accepts either.
        /// The Guid fallback, used when the random name cannot be deleted, adds its own dot, so an
        /// extension that already has one would give "..ext".
        /// </summary>
        internal static string GetTempFileName(string strExtension)
        {
            string outputFile = Path.ChangeExtension(Path.GetRandomFileName(), strExtension);
            string fullPath = Path.Combine(Path.GetTempPath(), outputFile);
            if (!DeleteIfExists(fullPath))
            {
                fullPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + "." + strExtension);
            }
            return fullPath;
        }

        internal static string BuildScriptContent(string acadPath, string dbFilePath, string PrjFilePath)
        {
            // The load list is static and filled once. Later calls reuse the same list and order,
            // and the CRX is loaded before the FAS files.
            if (_filesCrxLisp.Count < 1)
            {
                _filesCrxLisp.Add("wd_mdb.crx");
                _filesCrxLisp.Add("wdlang.fas");
                _filesCrxLisp.Add("wdcom1.fas");
                _filesCrxLisp.Add("wdcom1a.fas");
                _filesCrxLisp.Add("wdwdp.fas");
                _filesCrxLisp.Add("wdmdb.fas");
                _filesCrxLisp.Add("wdlev.fas");
                _filesCrxLisp.Add("wdfrm2.fas");
                _filesCrxLisp.Add("wdfrm2a.fas");
                _filesCrxLisp.Add("wdmdb2.fas");
                _filesCrxLisp.Add("wdcom4.fas");
                _filesCrxLisp.Add("wdfio.fas");
            }

            StringBuilder sb = new StringBuilder(String.Empty);
            foreach (string strFile in _filesCrxLisp)
            {
                // Backslashes are doubled because the path is placed inside a LISP string literal.
                // For example, C:\A becomes "C:\\A".
                string wholePath = Path.Combine(acadPath, "Acade", strFile).Replace("\\", "\\\\");
                string scriptLine = String.Empty;
                if (strFile.EndsWith("crx", StringComparison.Ordinal))
                {
                    scriptLine = "(arxload \"" + wholePath + "\")";
                }
                else if (strFile.EndsWith("fas", StringComparison.Ordinal))
                {
                    scriptLine = "(load \"" + wholePath + "\")";
                }
                if (!String.IsNullOrEmpty(scriptLine))
                {
                    sb.AppendLine(scriptLine);
                }
            }

            //Redefine all functions and variables that will run in analysis to make sure no properties setting 
            //are needed for AccoreConsole EHLIB2.loginEHLIB internally will generate the default DB.TEMP and return it as default prj.
            sb.AppendLine("(defun ACE_GETACTIVEPROJECT ()");
            string strActiveProject = "(setq testFRT_projectName \"" + PrjFilePath.Replace("\\", "\\\\") + "\")";
            sb.AppendLine(strActiveProject);
            sb.AppendLine("testFRT_projectName");
            sb.AppendLine(")");

            sb.AppendLine("(defun wd_pds_get_project_db (prjname)");
            string strDbPath = "(setq testFRT_dbName \"" + dbFilePath.Replace("\\", "\\\\") + "\")";
            sb.AppendLine(strDbPath);
            sb.AppendLine("testFRT_dbName");
            sb.AppendLine(")");

            sb.AppendLine("(defun wd_pds_freshen_project_db (prjname)");
            sb.AppendLine("prjname");
            sb.AppendLine(")");

            sb.AppendLine("(defun wd_pds_wfrm2all_rebuild_reqd (prjname)");
            sb.AppendLine("2");
            sb.AppendLine(")");

            sb.AppendLine("(defun wd_pds_wfrm2all_complete (prjname, prj)");
            sb.AppendLine("prjname");
            sb.AppendLine(")");

            // wd_load will be called within the above function for license control, 
            //and will frustrate AutoCAD Diesel regen 3 times to ensure complete loading for AFU modules.
            sb.AppendLine("(defun wd_load ()");
            sb.AppendLine("1");
            sb.AppendLine(")");

            sb.AppendLine("(setq GBL_wd_prj (ACE_GETACTIVEPROJECT))");
            sb.AppendLine("(wd_mdb2_WFRM2ALL_verify)");
            sb.AppendLine("(WD_CLEAR_CACHE)");
            // We need to reset our project related caches, since working across two session will cause data merging.
            return sb.ToString();
        }

        internal static string CreateScriptFile(string sContent)
        {
            string tempScriptFile = String.Empty;
            try
            {
                tempScriptFile = GetTempFileName("scr");
                // The writer is not disposed if Write throws. Any failure is swallowed, and the
                // temp path is still returned even if no file was written.
                StreamWriter scriptWriter = new StreamWriter(tempScriptFile, false, Encoding.UTF8);
                scriptWriter.Write(sContent);
                scriptWriter.Flush();
                scriptWriter.Close();
            }
            catch (Exception)
            { }
            return tempScriptFile;
        }
        #endregion

        private static StringCollection _filesCrxLisp = new StringCollection();
        /// <summary>
        /// Background mode is on only for the standard background mode or the debug mode with a
        /// console. A missing or non-numeric system variable means foreground.
        /// </summary>
        public static bool IsAsyc()
        {
            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(ADMT_ASYNC_SYSVAR))
            {
                return false;
            }

            var curMode = 0;
            if (int.TryParse($"{Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(ADMT_ASYNC_SYSVAR)}", out curMode))
            {
                return curMode == (int)ASYNCCMDMode.StdBackgroundMode || curMode == (int)ASYNCCMDMode.Debug_BackgroundWithConsole;
            }

            return false;
        }

        /// <summary>
        /// The console window is shown only in the debug background mode.
        /// </summary>
        public static bool ShowConsoleWindow()
        {
            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(ADMT_ASYNC_SYSVAR))
            {
                return false;
            }

            var curMode = 0;
            if (int.TryParse($"{Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable(ADMT_ASYNC_SYSVAR)}", out curMode))
            {
                return curMode == (int)ASYNCCMDMode.Debug_BackgroundWithConsole;
            }

            return false;
        }

        /// <summary>
        /// Perf.log is generated when COInsight.dll is installed.
        /// </summary>
        /// <returns></returns>
        public static bool IsPerfLogOutput()
        {
            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("QAFLAGS"))
            {
                return false;
            }

            var curMode = 0;
            if (int.TryParse($"{Autodesk.AutoCAD.ApplicationServices.Core.Application.TryGetSystemVariable("QAFLAGS")}", out curMode))
            {
                // This is an exact match, so any additional QAFLAGS bits turn the performance log
                // off.
                return curMode == (int)QAFLAG.LOG_PERFORMANCE_STATS;
            }

            return false;
        }

        #region Private instance fields
        private bool isAborted = false;
        private const string ADMT_ASYNC_SYSVAR = "AEEMXDATAUPDATEMODE";

        /// <summary>
        /// These values serve as queue indexes and counts: 0 is the running slot, 1 is the pending
        /// slot, and 2 is the size of a full queue.
        /// </summary>
        private enum CommandStatus
        {
            Active = 0,
            Queued = 1,
            Overflow = 2
        }

        private Collection<EMXDataUpdateCommand> CommandQueue = new Collection<EMXDataUpdateCommand>();
        #endregion Private instance fields

        public delegate void CommandEndCallback(EMXCommandReturnStatus status);
    }


}
