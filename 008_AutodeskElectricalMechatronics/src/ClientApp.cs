/*
 * Connects an AutoCAD Electrical (ACE) project to a Mechatronics (EMX) project and keeps the two
 * in step. Initialize hooks project-manager, location-palette and system-variable events, then
 * activates an ACEApplication that every static helper reaches through
 * _globalData.MtApplicationMgr; Terminate undoes this in reverse. Create, link, unlink and relink
 * open an EMX project through an ACEApplication and then write the link path and project GUID into
 * the ACE project with UpdateProjectData. Palette handlers link drawing components to peer
 * components, accept property differences into drawings, and queue AutoCAD commands whose later
 * runs re-enter through Lisp functions or continuation methods. Static state carries data between
 * calls: the link-valid and offline flags, the pending catalog-browser runner, and the component
 * data cached by AEMtPreReplaceComponent for AEMtPostReplaceComponent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Microsoft.Win32;

// AutoCAD related includes
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

// Mechatronics related includes
using Autodesk.Mechatronics.Core;
using Autodesk.Electrical.Data;
using Autodesk.Electrical.Drawing;
using Autodesk.Electrical.AceCatalogBrowser;
using Autodesk.Electrical.Project;
using Autodesk.Electrical.SharedControl;
using AceMgdUtils;
using Autodesk.Electrical.Mechatronics.Resources;
using Autodesk.Mechatronics.CommonCtrls;
using Autodesk.ACE.LispUtil;
using Autodesk.Windows;

namespace Autodesk.Electrical.Mechatronics
{
    using Project = Autodesk.Electrical.Project.Project;

    public partial class ClientApp : IExtensionApplication
    {
        /// <summary>
        /// Result codes for the link operations. OK, Success and NoError all share the value 0, so
        /// a comparison against any of them matches the same result; the members after them count
        /// up from 1. The public wrappers pass the code from a private overload through unchanged,
        /// and use their own failure member when a later step fails.
        /// </summary>
        public enum ErrorCode
        {
            OK = 0,
            Success = OK,
            NoError = OK,
            InvalidFileName,
            InvalidFolderName,
            FailToCreateMechatronicsProjectLink,
            FailToLinkMechatronicsProject,
            FailToLinkMechatronicsProject_FileAlreadyLinked,
            FailToUnlinkMechatronicsProject,
            FailToRelinkMechatronicsProject,
            FailToCreateLocalProject
        }

        /// <summary>
        /// Compared against the int that ShowTaskDialog returns for the copy-or-move warning in
        /// UpdateReUsedProjectSetting. COPYPROJECT starts a relink loop and UNLINKPROJECT clears
        /// the stored link. MOVEPROJECT, or any other result, has no branch there and leaves the
        /// link data as it is.
        /// </summary>
        public enum WarningTaskDialogSelection
        {
            COPYPROJECT = 1001,
            UNLINKPROJECT = 1002,
            MOVEPROJECT = 1003
        }

        /// <summary>
        /// Result of the most recent LockProjectFiles call. It starts false, so
        /// EnsureFilesLockedBeforeLinkSetup fails and shows its dialog until a lock call has
        /// succeeded.
        /// </summary>
        static bool m_LockSuccessful = false;

        /// <summary>
        /// Singleton through which this class reaches the active ACE project, the Mechatronics
        /// application manager, the project manager and the navigation (location palette) manager.
        /// </summary>
        static ClientGlobalData _globalData = ClientGlobalData.GetInstance();
        /// <summary>
        /// Backing field of IsActiveMtLinkValid. EnterMtEnvironment sets it after ActivateMtProject
        /// succeeds and clears it after a successful deactivation; ExitMtEnvironment clears it
        /// unconditionally. IsValidLinkFile returns false while it is false.
        /// </summary>
        static bool _isActiveMtLinkValid = false;

        /// <summary>
        /// Backing field of IsEMXOfflineMode. GetMtProject overwrites it each time a project opens,
        /// so it reports the most recently opened project, which may be a temporary one rather than
        /// the active one.
        /// </summary>
        static bool _isOffline = false;

        /// <summary>
        /// Runner kept alive between the catalog-browser dialog and the queued command that
        /// continues the insertion. ContinueInsertFromCB runs it once and sets this back to null.
        /// </summary>
        static ClientApp.InsertFromCBRunner _insertFromCBRunner = null;

        /// <summary>
        /// Component data captured by PreReplaceComponent. PostReplaceComponent uses it when the
        /// handle cache has no entry and then resets it to null, so each value serves one replace.
        /// </summary>
        static FinderDataItem sCompOldData = null;

        /// <summary>
        /// Cache of component data keyed by entity handle. PreReplaceComponent creates it on first
        /// use and adds to it; PostReplaceComponent looks up the old handle in it.
        /// </summary>
        static CacheComponentInfo sCachedLinkInfo = null;

        /// <summary>
        /// Paths of the temporary foreground and background store copies written by CopyStoreFile
        /// and read by CompareData.
        /// </summary>
        static ClientApp.CompareStoreData _gCompareData = new ClientApp.CompareStoreData();

        /// <summary>
        /// Watches the database of the active project drawing for changed entities.
        /// projMgr_OnDrawingActivate ends it and may replace it; the component-assign handler reads
        /// its dirty ids to decide whether to offer a save before linking.
        /// </summary>
        DatabaseMonitor _dbMonitor = null;


        const string ACE_LEGACYVAULT_SYSVAR = "AELEGACYVAULT";

        #region Class Methods
        /// <summary>
        /// Reports whether the last LockProjectFiles call succeeded, and shows the
        /// write-access-denied dialog when it did not. LockProjectFiles has to run first; otherwise
        /// the initial false is returned.
        /// </summary>
        public static bool EnsureFilesLockedBeforeLinkSetup()
        {
            if (!m_LockSuccessful)
            {
                TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsVaultWdpWriteAccessDenied);
            }
            return m_LockSuccessful;
        }
        #endregion

        #region IExtensionApplication Members
        /// <summary>
        /// Initialize  AceMt application objects
        /// </summary>
        public void Initialize()
        {
            // Force to load AceMechatronics dependant modules explicitly
            SystemObjects.DynamicLinker.LoadModule("AcePageMan.arx", false, false);
            // Handlers are subscribed before the ACE application is activated. Terminate reverses
            // the order: it clears the application, unhooks the handlers, then unloads the module.
            RegisterEventsHandler();
            // Activate ACE client application
            ACEApplication aceApp = new ACEApplication();
            // Makes the new ACEApplication the ActiveApplication that the static helpers below
            // read, such as DeactivateMtProject, ActivateNativeProject and the private link
            // overloads.
            _globalData.MtApplicationMgr.activateApplication(aceApp);
        }


        /// <summary>
        /// Called when AceMt application is unloaded
        /// </summary>
        public void Terminate()
        {
            // Passing null leaves no active application, so the helpers that test
            // ActiveApplication for null stop acting once this has run.
            _globalData.MtApplicationMgr.activateApplication(null);
            UnRegisterEventsHandler();
            SystemObjects.DynamicLinker.UnloadModule("AcePageMan.arx", false);
        }
        #endregion

        #region Common methods
        /// <summary>
        /// Create/Link to a MtProject specified by its name, path, aceProject
        /// </summary>
        public static ErrorCode CreateMtProject(string mtProjectName, string mtProjectPath, Project aceProject)
        {
            // Creates a new EMX project from the ACE project and records the link. The ACE project
            // ID is handed to the private overload as the source project. On success the combined
            // path and the new GUID are stored with UpdateProjectData. Only OK is returned when
            // both steps succeed; a validation code such as InvalidFileName is passed through, and
            // a null project, an empty ID or a failed UpdateProjectData give
            // FailToCreateMechatronicsProjectLink.
            if (null != aceProject)
            {
                string projectId = aceProject.GetProjectID();
                if (!string.IsNullOrEmpty(projectId))
                {
                    string mtProjectId = string.Empty;
                    ErrorCode errorCode = CreateMtProject(mtProjectName, mtProjectPath, projectId, ref mtProjectId);
                    if (errorCode == ErrorCode.OK)
                    {
                        // The stored link has no file extension. For example, name "Plant" and
                        // path "C:\Work" store "C:\Work\Plant"; code that needs the file on disk
                        // appends GetMtProjectFileExtension.
                        if (aceProject.UpdateProjectData(Path.Combine(mtProjectPath, mtProjectName), mtProjectId,false))
                        {
                            return ErrorCode.OK;
                        }
                    }
                    else
                    {
                        return errorCode;
                    }
                }
            }
            return ErrorCode.FailToCreateMechatronicsProjectLink;
        }

        /// <summary>
        /// Link AceProject to a MtProject specified by its full path and ACE Project
        /// </summary>
        public static ErrorCode LinkMtProject(string mtProjectName, string mtProjectPath, Project aceProject)
        {
            // Links an existing, unlinked EMX project to this ACE project and stores the link path
            // and the EMX project GUID. FailToLinkMechatronicsProject_FileAlreadyLinked from the
            // private overload is passed through so the caller can tell an already-linked file
            // from other failures.
            if (null != aceProject)
            {
                string aceProjectId = aceProject.GetProjectID();
                if (!string.IsNullOrEmpty(mtProjectName) && !string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(aceProjectId))
                {
                    string mtProjectGUID = string.Empty;
                    ErrorCode errorCode = LinkMtProject(mtProjectName, mtProjectPath, aceProjectId, ref mtProjectGUID);
                    if (errorCode == ErrorCode.OK)
                    {
                        if (aceProject.UpdateProjectData(Path.Combine(mtProjectPath, mtProjectName), mtProjectGUID, false))
                        {
                            return ErrorCode.OK;
                        }
                    }
                    else
                    {
                        return errorCode;
                    }
                }
            }

            return ErrorCode.FailToLinkMechatronicsProject;
        }

        /// <summary>
        /// Unlink AceProject from a MtProject specified by its full path and ACE Project
        /// </summary>
        public static ErrorCode UnlinkMtProject(string mtProjectName, string mtProjectPath, Project aceProject)
        {
            // Clears the link. The private overload's result is not checked: the return value
            // depends only on UpdateProjectData writing empty path and GUID values into the ACE
            // project.
            if (null != aceProject)
            {
                string projectId = aceProject.GetProjectID();
                if (!string.IsNullOrEmpty(mtProjectName) && !string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(projectId))
                {
                    UnlinkMtProject(mtProjectName, mtProjectPath, projectId);
                    if (aceProject.UpdateProjectData(string.Empty, string.Empty,false))
                    {
                        return ErrorCode.OK;
                    }
                }
            }

            return ErrorCode.FailToUnlinkMechatronicsProject;
        }


        /// <summary>
        /// Relink ACE project to an existing Mechatronics project by selecting the EMX database file
        /// </summary>
        public static ErrorCode RelinkMtProject(string mtLinkFile, Project aceProject)
        {
            // Points the ACE project at a copy of its EMX project. The selected file must hold the
            // same project GUID that the ACE project already stores. The extension is stripped to
            // get the name, and the path is rewritten while the GUID is kept. For example, stored
            // GUID G and a chosen file "D:\Copy\Plant.ext" whose project GUID is also G store
            // "D:\Copy\Plant"; a different GUID, or no stored GUID, returns
            // FailToRelinkMechatronicsProject.
            if (null != aceProject && !string.IsNullOrEmpty(mtLinkFile))
            {
                string aceProjectId = aceProject.GetProjectID();

                string mtprojName = Path.GetFileNameWithoutExtension(mtLinkFile);
                string mtprojPath = Path.GetDirectoryName(mtLinkFile);
                if (!string.IsNullOrEmpty(mtprojName) && !string.IsNullOrEmpty(mtprojPath) && !string.IsNullOrEmpty(aceProjectId))
                {
                    string oldMtLinkFile = string.Empty;
                    string mtProjectGuid = string.Empty;
                    if (aceProject.GetProjectData(ref oldMtLinkFile, ref mtProjectGuid,false))
                    {
                        if (!string.IsNullOrEmpty(mtProjectGuid))
                        {
                            // The opened project is only used to read its GUID. The using block
                            // disposes it, and a null result from a failed open skips the body.
                            using (ACEApplication tempApp = GetMtProject(mtprojName, mtprojPath))
                            {
                                if (null != tempApp)
                                {
                                    string linkedProjectGUID = string.Empty;
                                    if (tempApp.GetProjectGUID(ref linkedProjectGUID)
                                        && !string.IsNullOrEmpty(linkedProjectGUID)
                                        && string.Compare(linkedProjectGUID, mtProjectGuid, StringComparison.Ordinal) == 0)
                                    {
                                        if (aceProject.UpdateProjectData(Path.Combine(mtprojPath, mtprojName), mtProjectGuid,false))
                                        {
                                            return ErrorCode.OK;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return ErrorCode.FailToRelinkMechatronicsProject;
        }

        /// <summary>
        /// Check if a MechatronicsLinkFile already exists from a fullpath
        /// </summary>
        public static bool IsExistingMtProject(string mtProjectFullPath)
        {
            // Splits a full path into file name and folder and asks the private overload, which
            // reports whether the project opens. Path.GetFileName keeps any extension on the name.
            if (!string.IsNullOrEmpty(mtProjectFullPath))
            {
                string mtProjectPath = Path.GetDirectoryName(mtProjectFullPath);
                return IsExistingMtProject(Path.GetFileName(mtProjectFullPath), mtProjectPath);
            }

            return false;
        }

        /// <summary>
        /// Opens the project named by a full path and returns it to the caller, who owns it; the
        /// callers here dispose it in a using block. An empty path returns null without opening
        /// anything.
        /// </summary>
        public static ACEApplication GetMtProject(string mtProjectFullPath)
        {
            if (!string.IsNullOrEmpty(mtProjectFullPath))
            {
                string mtProjectPath = Path.GetDirectoryName(mtProjectFullPath);
                return GetMtProject(Path.GetFileName(mtProjectFullPath), mtProjectPath);
            }

            return null;
        }

        /// <summary>
        /// Return Mechatronics vault projet file extension string
        /// </summary>
        public static string GetMtProjectFileExtension(bool withDot = true)
        {
            // The extension comes from the Mechatronics core. For example, if the core returns
            // "ext", withDot gives ".ext" and withDot false gives "ext".
            string fileExtension = Autodesk.Mechatronics.Core.Application.GetProjectFileExtension();
            if (withDot)
            {
                fileExtension = "." + fileExtension;
            }

            return fileExtension;
        }
        #endregion

        /// <summary>
        /// Enter AceMechanical environment. An associated MechatronicsProject is activated
        /// </summary>
        /// <returns>true if successfully entered environment; else false </returns>
        public static bool EnterMtEnvironment()
        {
            // Activates the EMX project linked to the active ACE project. The reuse check runs
            // first because UpdateReUsedProjectSetting may relink or clear the stored link that
            // ValidateActiveMtLink reads next. True is returned once the link validates, whether
            // or not activation succeeded; IsActiveMtLinkValid records the activation result.
            // False is returned when there is no navigation manager, no stored link, or the link
            // fails validation.
            if (_globalData.ClientNavMgr != null)
            {
                // Check if an existing project has been reused/copied; if so indicate the same to user
                bool reUsedProject = IsReusedProject();
                if (reUsedProject)
                {
                    UpdateReUsedProjectSetting();
                }

                //Validate active MtProject
                Tuple<string, string> activeMtLinkDetails = null;
                bool isValidActMtLink = ValidateActiveMtLink(ref activeMtLinkDetails);
                // ValidateActiveMtLink can return false while still filling in the details, so
                // both tuple items are checked again here before they are used.
                if (activeMtLinkDetails != null && !string.IsNullOrEmpty(activeMtLinkDetails.Item1) && !string.IsNullOrEmpty(activeMtLinkDetails.Item2))
                {
                    string mtLinkFile = activeMtLinkDetails.Item1;
                    string mtProjectGUID = activeMtLinkDetails.Item2;

                    if (isValidActMtLink)
                    {
                        // Any project that is already active is deactivated first, so activation
                        // starts from no project. The flag is cleared only if the deactivation
                        // reports success.
                        if (IsActiveMtLinkValid
                            && DeactivateMtProject())
                        {
                            IsActiveMtLinkValid = false;
                        }

                        if (ActivateMtProject(mtLinkFile))
                        {
                            IsActiveMtLinkValid = true;
                        }

                        // Revert to native emx project and correct project link for reused project
                        if (reUsedProject)
                        {   
                            // For a copied or moved project the EMX project's logical name may
                            // still hold the old ACE project ID. UpdateMtProjectDetails relinks it
                            // to the current ID. False is returned when no ACE application or no
                            // active project is available, even though activation has already
                            // happened.
                            ACEApplication mtApp = _globalData.MtApplicationMgr.ActiveApplication as ACEApplication;

                            if (mtApp == null)
                                return false;

                            Project project = _globalData.GetClientActiveProject();

                            if (project == null)
                                return false;

                            UpdateMtProjectDetails(mtApp, project);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Exit AceMechanical environment
        /// </summary>
        public static void ExitMtEnvironment()
        {
            // The flag is cleared whether or not DeactivateMtProject reports success.
            DeactivateMtProject();
            IsActiveMtLinkValid = false;
        }

        /// <summary>
        /// The five palette helpers that follow do nothing when there is no navigation manager.
        /// Start and Stop calls are meant to be paired around a refresh or sync.
        /// </summary>
        internal static void StartRefreshWithUI()
        {
            var locationPalette = _globalData.ClientNavMgr;

            if (locationPalette != null)
            {
                locationPalette.StartRefreshWithAnimation();
            }
        }

        internal static void StartSyncWithUI()
        {
            var locationPalette = _globalData.ClientNavMgr;

            if (locationPalette != null)
            {
                locationPalette.StartSyncWithAnimation();
            }
        }

        internal static void EndRefreshUI()
        {
            var locationPalette = _globalData.ClientNavMgr;

            if (locationPalette != null)
            {
                locationPalette.StopRefreshAnimation();
            }
        }

        internal static void EndSyncUI()
        {
            var locationPalette = _globalData.ClientNavMgr;

            if (locationPalette != null)
            {
                locationPalette.StopSyncAnimation();
            }
        }

        internal static void SetRefreshTimestamp()
        {
            var locationPalette = _globalData.ClientNavMgr;

            if (locationPalette != null)
            {
                // The timestamp uses DateTime.Now.ToString(), so its format follows the current
                // culture.
                locationPalette.SetLastLocalRefreshTime(System.DateTime.Now.ToString());
            }
        }

        #region Toolbar handlers
        /// <summary>
        /// Rebuilds the Mechatronics data from the ACE project database. The mapper reads the full
        /// database path and the catalog file, updates its data store, and then its drawing and
        /// connection datasets are pushed into the active application together with the project's
        /// file IDs. Nothing happens when there is no active ACE project.
        /// </summary>
        public static void UpdateActiveApplication()
        {
            Project project = ClientGlobalData.GetInstance().GetClientActiveProject();
            if (null == project)
                return;

            DsToMtCoreDataMapper utils = new DsToMtCoreDataMapper(ClientGlobalData.GetInstance().GetClientFullDbPath());
            utils.CatalogDbPath = Autodesk.ACE.LispUtil.LispUtil.getCatalogFile();
            utils.UpdateMtDataStore();

            ClientGlobalData.GetInstance().MtApplicationMgr.ActiveApplication.UpdateDocuments(utils.DrawingDataSet, utils.ConnectionDataSet, project.GetFileIds());
        }
        #endregion

        #region Query methods
        /// <summary>
        /// check if connected or not
        /// </summary>
        public static bool IsValidLinkFile()
        {
            // All three conditions must hold: the cached flag, a fresh on-disk validation, and an
            // active application. The validation opens and disposes a temporary project, so each
            // call costs a project open.
            if (IsActiveMtLinkValid)
            {
                Tuple<string, string> activeMtLinkDetails = null;
                bool isLinkValid = ValidateActiveMtLink(ref activeMtLinkDetails);
                if (isLinkValid)
                {
                    Autodesk.Mechatronics.Core.Application currentMtApp = _globalData.MtApplicationMgr.ActiveApplication;
                    if (null != currentMtApp)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the flag last set by GetMtProject, that is, the offline state of the most
        /// recently opened project.
        /// </summary>
        public static bool IsOffline()
        {
            return IsEMXOfflineMode;
        }

        /// <summary>
        /// Exceptions from the navigation manager are caught and ignored, and nothing happens
        /// without a manager. UpdateComponentForAccept calls the Unregister counterpart at its
        /// start.
        /// </summary>
        public static void RegisterEMXCompUpdate()
        {
            var locationPalette = _globalData.ClientNavMgr;
            if (locationPalette == null)
                return;

            try
            {
                locationPalette.RegisterEMXCompUpdate();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// False is returned when there is no manager or when the manager throws, so callers cannot
        /// tell a failure from a false status.
        /// </summary>
        public static bool CheckClientQueueStatus()
        {
            var locationPalette = _globalData.ClientNavMgr;
            if (locationPalette == null)
                return false;

            bool queueStatus = false;
            try
            {
                queueStatus = locationPalette.CheckClientQueueStatus();
            }
            catch (System.Exception)
            {
                queueStatus = false;
            }

            return queueStatus;
        }

        public static void UnregisterEMXCompUpdate()
        {
            var locationPalette = _globalData.ClientNavMgr;
            if (locationPalette == null)
                return;

            try
            {
                locationPalette.UnregisterEMXCompUpdate();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The GUID comparison is ordinal and therefore case-sensitive. A null application, or a
        /// GetProjectGUID call that fails, gives false.
        /// </summary>
        internal static bool IsMatchingMtApp(ACEApplication mtApp, string expectedMtProjectGuid)
        {
            string mtProjectGUID = null;
            if (null != mtApp
                && mtApp.GetProjectGUID(ref mtProjectGUID)
                && string.Compare(mtProjectGUID, expectedMtProjectGuid, StringComparison.Ordinal) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The out tuple is written even when false is returned, and is null when there is no
        /// active project or its link data cannot be read. The linked file is opened temporarily
        /// and its GUID is compared with the stored one. For example, stored "A1" against project
        /// "a1" fails because the comparison is ordinal.
        /// </summary>
        internal static bool ValidateActiveMtLink(ref Tuple<string, string> mtLinkFileDetails)
        {
            mtLinkFileDetails = GetActiveMtProjectLinkFilePath();
            if (mtLinkFileDetails != null && !string.IsNullOrEmpty(mtLinkFileDetails.Item1) && !string.IsNullOrEmpty(mtLinkFileDetails.Item2))
            {
                string mtLinkFile = mtLinkFileDetails.Item1;
                string mtProjectGUID = mtLinkFileDetails.Item2;
                using (ACEApplication tempApp = GetMtProject(mtLinkFile))
                {
                    if (null != tempApp && IsMatchingMtApp(tempApp, mtProjectGUID))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// If the EMX project's logical name can be read and differs from the ACE project ID, every
        /// link is removed (UnlinkProject with null) and the project is linked to the current ID. A
        /// matching name, an unreadable name, or a null argument changes nothing.
        /// </summary>
        public static void UpdateMtProjectDetails(ACEApplication mtApp, Project project)
        {
            if (null != project && null != mtApp)
            {
                string projectId = project.GetProjectID();
                if (!string.IsNullOrEmpty(projectId))
                {
                    string logicalProjectName = null;
                    if (mtApp.GetLogicalProjectName(ref logicalProjectName)
                        && string.Compare(logicalProjectName, projectId, StringComparison.Ordinal) != 0)
                    {
                        mtApp.UnlinkProject(null);
                        mtApp.LinkProject(projectId);
                    }
                }
            }
        }
        #endregion

        #region Private Methods

        #region EventHandler registration
        /// <summary>
        /// Leaving an ACE project deactivates the EMX project and clears the link flag.
        /// </summary>
        void projMgr_OnProjectDeactivated(object sender, EventArgs e)
        {
            ExitMtEnvironment();
        }

        /// <summary>
        /// The veto flag is replaced by the command manager's answer, not combined with the
        /// caller's value.
        /// </summary>
        public static void OnBackgroundVetoCheck(ref bool bVeto)
        {
            bVeto = EMXDataCmdManager.CheckBackgroundVeto();
        }

        /// <summary>
        /// Each project activation goes through EnterAceProjectEnvironment with a local refresh as
        /// the command type.
        /// </summary>
        void projMgr_OnProjectActivated(object sender, EventArgs e)
        {
            EnterAceProjectEnvironment(EMXDataUpdateCommandType.LOCALREFRESH);
        }

        /// <summary>
        /// With an open document the sync is queued as a command, and syncSucceeded is left as the
        /// caller set it because the command runs later; SyncStatusForAddin is the separate entry
        /// that reports a status to the project manager. Without a document the flag is set false
        /// and the sync-failed dialog is shown.
        /// </summary>
        void projMgr_OnAddinSynchronize(ref bool syncSucceeded)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null != curDoc)
            {
                curDoc.SendStringToExecute("\x03\x03_.AEMTSYNCFG\n", true, false, false);
            }
            else
            {
                syncSucceeded = false;
                TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsSyncFailed);
            }
        }

        /// <summary>
        /// Fills the list with the EMX files the project manager should process. Shared files from
        /// the active application that no longer exist are removed; the loop runs backwards so
        /// RemoveAt does not skip the entry after a removed one. The project file is then put
        /// first. For example, shared [a, b] with b missing becomes [Plant.ext, a].
        /// </summary>
        void projMgr_OnAddinQueryEMXFiles(ref Collection<string> emxFiles)
        {
            ACEApplication mtApp = _globalData.MtApplicationMgr.ActiveApplication as ACEApplication;
            if (null == mtApp)
                return;

            var mtLinkData = ClientApp.GetActiveMtProjectLinkFilePath();
            mtApp.GetSharedFiles(ref emxFiles);

            // Check for existence of shared files
            for (int i = emxFiles.Count - 1; i >= 0; --i)
            {
                if (!File.Exists(emxFiles[i]))
                {
                    emxFiles.RemoveAt(i);
                }
            }

            // The stored link path has no extension, so it is appended here. A null path gives
            // null, and File.Exists(null) is false, so nothing is inserted.
            var mtLdbFile = mtLinkData == null ? null : mtLinkData.Item1 + ClientApp.GetMtProjectFileExtension();
            if (File.Exists(mtLdbFile))
            {
                emxFiles.Insert(0, mtLdbFile);
            }
            return;
        }

        /// <summary>
        /// Lists EMX files for a project that is not active. The project file path is added before
        /// the shared files, and it is added without checking that the file exists. Nothing is
        /// added when the link data cannot be read or the project does not open.
        /// </summary>
        void projMgr_OnAddinQueryNonActiveProjEMXFiles(Project aceProject, ref Collection<string> emxFiles)
        {
            string mtFullPath = string.Empty;
            string mtProjectGuid = string.Empty;
            if (aceProject.GetProjectData(ref mtFullPath, ref mtProjectGuid, false))
            {
                ACEApplication tempApp = ClientApp.GetMtProject(mtFullPath);
                if (null != tempApp)
                {
                    emxFiles.Add(mtFullPath + GetMtProjectFileExtension());
                    tempApp.GetSharedFiles(ref emxFiles);
                }
            }
        }


        /// <summary>
        /// Called when the project manager relinks a project. The extension is stripped so the path
        /// matches the stored link form; for example "D:\P\Plant.ext" becomes "D:\P\Plant". The
        /// project is opened and its logical project name is set to this ACE project's ID.
        /// </summary>
        void projMgr_OnAddinRelinkProject(string emxProject, Project aceProject)
        {
            if (string.IsNullOrEmpty(emxProject) || null == aceProject)
                return;

            if (Path.HasExtension(emxProject))
                emxProject = Path.Combine(Path.GetDirectoryName(emxProject), Path.GetFileNameWithoutExtension(emxProject));

            ACEApplication mtApp = GetMtProject(emxProject);
            if (null != mtApp)
            {
                UpdateMtProjectDetails(mtApp, aceProject);
            }
        }

        /// <summary>
        /// Converts the command status into the bool the project manager expects: true only for
        /// Successful.
        /// </summary>
        public static void SyncStatusForAddin(EMXCommandReturnStatus status)
        {
            ProjectManager.GetInstance().NotifyAddinPostSync(status == EMXCommandReturnStatus.Successful);
        }

        /// <summary>
        /// Stores the lock result that EnsureFilesLockedBeforeLinkSetup later reports. The
        /// collection is passed by ref, so the project manager may change which files it holds.
        /// </summary>
        public static void LockProjectFiles(ref Collection<string> filesToProcess)
        {
            m_LockSuccessful = ProjectManager.GetInstance().LockProjectFiles(ref filesToProcess);
        }

        /// <summary>
        /// Passes the files to the project manager to unlock; no result is kept.
        /// </summary>
        public static void UnlockProjectFiles(Collection<string> filesToCheckin)
        {
            ProjectManager.GetInstance().UnlockProjectFiles(filesToCheckin);
        }

        /// <summary>
        /// Removes drawings from the EMX data only when the event is for the active project.
        /// Project IDs are compared without regard to case.
        /// </summary>
        void projMgr_OnProjectRemoveDrawings(object sender, RemoveDrawingsEventArgs e)
        {
            Project curProject = _globalData.GetClientActiveProject();
            if (e == null || null == e.Drawings || string.IsNullOrEmpty(e.Project) || null == curProject)
                return;

            if (string.Compare(e.Project, curProject.GetProjectID(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                DsToMtCoreDataMapper.RemoveDrawings(_globalData.MtApplicationMgr.ActiveApplication, e.Drawings);
            }
        }

        /// <summary>
        /// Only a change that marks a drawing as reference-only removes it from the EMX data; other
        /// detail changes are ignored.
        /// </summary>
        void projMgr_OnProjectDrawingDetailsModify(object sender, DrawingDetailsModifyEventArgs e)
        {
            Project curProject = _globalData.GetClientActiveProject();
            if (e == null || string.IsNullOrEmpty(e.Drawing) || string.IsNullOrEmpty(e.Project) || null == curProject)
                return;

            if (string.Compare(e.Project, curProject.GetProjectID(), StringComparison.OrdinalIgnoreCase) == 0
                && e.ReferenceOnly)
            {
                Collection<string> removeDrawings = new Collection<string>();
                removeDrawings.Add(e.Drawing);

                DsToMtCoreDataMapper.RemoveDrawings(_globalData.MtApplicationMgr.ActiveApplication, removeDrawings);
            }
        }

        /// <summary>
        /// Removes the old drawing from the EMX data unless it is being replaced by itself as
        /// reference-only. For example, same name with ReferenceOnly true does nothing, and same
        /// name with ReferenceOnly false removes it.
        /// </summary>
        void projMgr_OnProjectReplaceDrawing(object sender, ReplaceDrawingEventArgs e)
        {
            Project curProject = _globalData.GetClientActiveProject();
            if (e == null || string.IsNullOrEmpty(e.OldDrawing) || string.IsNullOrEmpty(e.NewDrawing)
                || string.IsNullOrEmpty(e.Project) || null == curProject)
                return;

            if (string.Compare(e.Project, curProject.GetProjectID(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                if ((e.NewDrawing != e.OldDrawing) || (!e.ReferenceOnly))
                {
                    Collection<string> removeDrawings = new Collection<string>();
                    removeDrawings.Add(e.OldDrawing);

                    DsToMtCoreDataMapper.RemoveDrawings(_globalData.MtApplicationMgr.ActiveApplication, removeDrawings);
                }
            }
        }

        /// <summary>
        /// Monitoring is ended on every activation, even one that fails the checks below. When no
        /// new monitor is created, _dbMonitor keeps referring to the ended one.
        /// </summary>
        void projMgr_OnDrawingActivate(object sender, DrawingActivateEventArgs e)
        {
            if (_dbMonitor != null)
                _dbMonitor.EndMonitoring();

            Project curProject = _globalData.GetClientActiveProject();

            if (e == null || string.IsNullOrEmpty(e.Drawing) || string.IsNullOrEmpty(e.Project) || null == curProject)
                return;

            string drwToActivate = e.Drawing;

            if (string.Compare(e.Project, curProject.GetProjectID(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == doc || string.IsNullOrEmpty(doc.Name))
                    return;

                // A new monitor is attached only when the activated drawing name matches the MDI
                // document's name exactly (case-sensitive Equals).
                if (doc.Name.Equals(drwToActivate))
                {
                    this._dbMonitor = new DatabaseMonitor();
                    _dbMonitor.BeginMonitoring(doc.Database);
                }
            }
        }

        /// <summary>
        /// With a document the refresh runs as a queued command. Without one it goes through the
        /// command manager in async mode; otherwise the refresh animation is stopped and the
        /// failure dialog is shown, so the palette does not stay in a refreshing state.
        /// </summary>
        private void navProjMgr_OnLocationPaletteRefresh(object sender, EventArgs e)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            
            if (null != curDoc)
            {
                curDoc.SendStringToExecute("\x03\x03_.AEMTRELOAD\n", true, false, false);
            }
            else
            {
                //Segregate async
                if (EMXDataCmdManager.IsAsyc())
                {
                    EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.LOCALREFRESH, EMXCommandRunningMode.BySetting, null, true);
                }
                else
                {
                    EndRefreshUI();

                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsLocalRefreshFailed);
                }
            }
        }

        /// <summary>
        /// Opens the help topic for the location tab.
        /// </summary>
        private void navProjMgr_OnLocationPaletteHelp(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, "LocationTabProjectManagerDialog");
        }

        /// <summary>
        /// Links a local component to a peer component picked in the palette tree. Both must exist
        /// in the current design. When their categories differ (compared without regard to case),
        /// components of different CLR types are rejected outright, and same-typed ones are linked
        /// only if the user answers Yes to the mismatch dialog.
        /// </summary>
        private void navProjMgr_OnLocationPaletteAssignComponentTree(object sender, ComponentEventArgsWrapper e)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == curDoc)
                return;

            var localComp = GetComponent(e.LocalId, (nuint)0);
            var peerComp = GetComponent((nuint)0, e.PeerId);
            if (null == localComp || null == peerComp)
                return;

            if (!peerComp.Category.Equals(localComp.Category, StringComparison.OrdinalIgnoreCase))
            {
                Type treeItemType = null;
                if (localComp != null)
                    treeItemType = localComp.GetType();
                else
                {
                    if (localComp != null)
                        treeItemType = localComp.GetType();
                }

                //If both the types are not equal, then ask the user for confirmation..
                if ((null != treeItemType) && treeItemType != peerComp.GetType())
                {
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompLinkInvalidSelection);
                    return;
                }
                else
                {
                    var userConfirmation = TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentCategoryMismatch);

                    //Return without linking.
                    if ((int)TaskDialogResult.Yes != userConfirmation)
                        return;
                }
            }
            _globalData.MtApplicationMgr.ActiveApplication.LinkComponents(e.LocalId, e.PeerId);
        }

        /// <summary>
        /// Links a palette peer component to a drawing entity the user picks. An entry that already
        /// has both ids is reported as already linked, and a missing peer id or peer component is
        /// reported on the command line. The prompt then repeats until a link succeeds or the user
        /// cancels the pick.
        /// </summary>
        private void navProjMgr_OnLocationPaletteAssignComponent(object sender, ComponentEventArgsWrapper e)
        {
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null == curDoc)
                return;

            if (e.LocalId != (nuint)0 && e.PeerId != (nuint)0)
            {
                TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentAlreadyLinked);
                return;
            }

            if (e.PeerId == (nuint)0)
            {
                if (null != curDoc.Editor)
                {
                    // Write a message to Command Line
                    curDoc.Editor.WriteMessage(StringResource.InvalidComponentSelection + "\n");
                }
                return;
            }
            var peerComp = GetComponent(e.LocalId, e.PeerId);
            if (null == peerComp)
            {
                if (null != curDoc.Editor)
                {
                    // Write a message to Command Line
                    curDoc.Editor.WriteMessage(StringResource.InvalidComponentSelection + "\n");
                }
                return;
            }
            bool cancelled = false;
            // Only a cancelled pick or a successful link sets cancelled; each failure path uses
            // continue to prompt for another pick.
            while (!cancelled)
            {
                ObjectId selectedId = PickObject(curDoc, out cancelled);
                // A null id comes from both a cancel and an empty or failed pick. After continue,
                // the loop test ends a cancel and re-prompts otherwise.
                if (selectedId.IsNull)
                    continue; // Loop back, if user Cancels the dialog

                // Iterate through each result and collate the final output
                ComponentFinder finder = ComponentFinderFactory.CreateFinder(peerComp);
                // The finder kind follows the peer component, and the picked entity is searched by
                // drawing name and handle string.
                if ((null == finder) || (!finder.Find(curDoc.Name, selectedId.Handle.ToString())))
                {
                    if (null != curDoc.Editor)
                    {
                        // Write a message to Command Line
                        curDoc.Editor.WriteMessage(StringResource.InvalidComponentSelection + "\n");
                    }
                    continue;
                }

                // Populate the component and panel lists with the finder results. 
                // Unlinked entries will not be added to these list. 
                Collection<FinderData> unlinkedComponentData;
                Collection<Component> unlinkedLocalComponents;
                Collection<Component> unlinkedPanelComponents;


                // False means no finder result carried component data, so the pick is treated as
                // invalid.
                if (!GetUnlinkedComponents(finder.CompDataResults, out unlinkedComponentData, out unlinkedLocalComponents, out unlinkedPanelComponents))
                {
                    if (null != curDoc.Editor)
                    {
                        // Write a message to Command Line
                        curDoc.Editor.WriteMessage(StringResource.InvalidComponentSelection + "\n");
                    }
                    continue;
                }

                // Every result found is already linked, at design or panel level.
                if (0 == unlinkedComponentData.Count)
                {
                    // Notify the user that none of the results are available for linking
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentAlreadyLinked);
                    continue;
                }

                bool userCancel = false;
                // With one result index 0 is used without a dialog; with several the user chooses
                // by display name.
                int index = SelectComponent(unlinkedComponentData, out userCancel);

                if (userCancel) // Loop back, if user Cancels the selection dialog
                {
                    continue;
                }
                else
                {
                    // The three collections are filled in step, so one index picks the finder data
                    // and its design and panel components together.
                    FinderData compData = unlinkedComponentData[index];
                    Component localComp = unlinkedLocalComponents[index];
                    Component panelComp = unlinkedPanelComponents[index];

                    //If the category is not equal then ask the user.
                    if (!peerComp.Category.Equals(compData.CompData.Data.GetAttributeValue(ComponentData.CATEGORY) as string, StringComparison.OrdinalIgnoreCase))
                    {
                        //If the types are not the same; dont even ask the user - Just Say No.
                        Type treeItemType = null;

                        if (localComp != null)
                            treeItemType = localComp.GetType();
                        else   
                        {
                            if (panelComp != null)
                                treeItemType = panelComp.GetType();
                        }

                        if (null != treeItemType && treeItemType != peerComp.GetType())
                        {
                            TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompLinkInvalidSelection);
                            continue;
                        }

                        //Not causioned the user yet.. Provide the opportunity to decide only once.
                        var userConfirmation = TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentCategoryMismatch);

                        //Return without linking.
                        if ((int)TaskDialogResult.Yes != userConfirmation)
                            continue;
                    }          

                    // With no design-level component the panel-level one is removed first, then
                    // the design-level data is added under its document index and queried back, so
                    // the link is made on the design level. A failure at any step goes back to the
                    // pick prompt.
                    if (localComp == null)
                    {
                        //No design level component found; remove the panel level one before adding it.
                        if (null != panelComp)
                        {
                            var removed = ClientApp._globalData.MtApplicationMgr.ActiveApplication.RemoveComponent(compData.PanelData.DocName, compData.PanelData.Data);
                            if (!removed) continue;
                        }

                        if (null == compData.CompData.Data.DocHdl)
                            continue;

                        bool added = _globalData.MtApplicationMgr.ActiveApplication.AddComponent(compData.CompData.Data.DocHdl.DocIndex.ToString(), compData.CompData.Data);
                        if (!added) continue;

                        // Query the newly added component from the MT app.
                        localComp = GetComponent(compData.CompData.Data);
                        if (null == localComp)
                            continue;
                    }

                    //Finally link the accepeted level element with the peer designelement
                    if (null != localComp)
                    {
                        // After a successful link, a save is offered only if the monitor saw a
                        // BlockReference among the changed entities. Otherwise the dirty list is
                        // cleared without asking. The loop ends after any successful link, whether
                        // or not the user saves.
                        bool linked = _globalData.MtApplicationMgr.ActiveApplication.LinkComponents(localComp.Id.LocalId, peerComp.Id.PeerId);
                        if (linked)
                        {
                            if (null != _dbMonitor)
                            {
                                if (_dbMonitor.DirtyEntitIds.Count() > 0)
                                {
                                    bool isInsert = false;
                                    foreach (var entId in _dbMonitor.DirtyEntitIds)
                                    {
                                        if (entId.ObjectClass == RXObject.GetClass(typeof(BlockReference)))
                                        {
                                            isInsert = true;
                                            break;
                                        }
                                    }

                                    if (isInsert)
                                    {
                                        var result = TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtSaveBeforeLinkingComp);

                                        if (result == (int)TaskDialogResult.Yes)
                                        {
                                            curDoc.SendStringToExecute("_.QSAVE\n", true, false, false);
                                            _dbMonitor.ClearEntities();
                                        }                            
                                    }
                                    else
                                        _dbMonitor.ClearEntities();
                                }
                            }


                            cancelled = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Any runner still waiting from an earlier insertion is replaced, so only the latest
        /// insertion can be continued.
        /// </summary>
        private void navProjMgr_OnLocationPaletteInsertFromCB(object sender, ComponentEventArgsWrapper e)
        {
            _insertFromCBRunner = new InsertFromCBRunner(e.PeerId);
            _insertFromCBRunner.Execute();
        }

        private void navProjMgr_OnLocationPaletteSurf(object sender, SurfEventArgsWrapper e)
        {
            // Builds a call of the form (c:wd_wdsurf <SurfType> nil "tag" "installation"
            // "location"). The three strings are escaped so quotes and backslashes cannot end the
            // Lisp string early; SurfType is inserted as it stands.
            string wdSurfCommand = "(c:wd_wdsurf " + e.SurfType + " nil \"" + EscapeLispString(e.Tag) + "\" \"" + EscapeLispString(e.Installation) + "\"" + " \"" + EscapeLispString(e.Location) + "\"" + ") ";
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(wdSurfCommand, true, false, false);
            return;
        }

        /// <summary>
        /// Escapes a value for use inside a Lisp string. Backslash and double quote get a leading
        /// backslash, and control characters and DEL become a backslash plus three octal digits.
        /// For example, tab (9) becomes \011, newline (10) becomes \012, and DEL (127) becomes
        /// \177. Null or empty input gives an empty string.
        /// </summary>
        private static string EscapeLispString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '"')
                    sb.Append('\\').Append(c);
                else if (c < ' ' || c == '\x7f')
                    sb.Append('\\').Append(Convert.ToString((int)c, 8).PadLeft(3, '0'));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs the second half of the pending insertion once and clears the field, so a repeated
        /// call does nothing.
        /// </summary>
        public static void ContinueInsertFromCB()
        {
            if (_insertFromCBRunner != null)
            {
                _insertFromCBRunner.ContinueExecute();
                _insertFromCBRunner = null;
            }
        }

        /// <summary>
        /// Before a sync, the active application's sync setting is compared with the one read from
        /// a freshly opened copy of the same project. If the local setting is defined and they
        /// differ, the active project is reloaded and the project properties dialog is shown marked
        /// out of sync. The sync command is then dispatched in the same way as a refresh.
        /// </summary>
        private void navProjMgr_OnLocationPaletteSync(object sender, EventArgs e)
        {
            var activeApp = _globalData.MtApplicationMgr.ActiveApplication;

            string emxFile = string.Empty;
            string emxPath = string.Empty;
            int localSetting = -1;
            int onlineSetting = -1;
            activeApp.GetProjectName(ref emxFile);
            activeApp.GetProjectPath(ref emxPath);

            using (ACEApplication app = ClientApp.GetMtProject(emxFile, emxPath))
            {
                //Compare Both the user settings.
                if (null != app && null != activeApp)
                {
                    localSetting = activeApp.GetSyncSetting();
                    onlineSetting = app.GetSyncSetting();
                    // An undefined local setting skips the comparison, so a project with no local
                    // setting goes straight to the sync.
                    if (localSetting != (int)SyncSetting.SYNCSetting_Undefined &&
                        onlineSetting != localSetting)
                    {
                        activeApp.ReloadProject();

                        ProjectManager projMgr = ProjectManager.GetInstance();
                        ProjectPropertiesWindow ppw = new ProjectPropertiesWindow();
                        ppw.ACEProject = _globalData.GetClientActiveProject();
                        ppw.MtApp = app;
                        ppw.IsSyncSettingInSync = false;
                        UIUtils.ShowModalDialog(ppw);
                    }
                }
                
            }

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (null != curDoc)
            {
                curDoc.SendStringToExecute("\x03\x03_.AEMTSYNC\n", true, false, false);
            }
            else
            {
                //Segregate async
                if (EMXDataCmdManager.IsAsyc())
                {
                    EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.SHARESYNC, EMXCommandRunningMode.BySetting, null, true);
                }
                else
                {
                    EndSyncUI();

                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsSyncFailed);
                }
            }
        }

        private void navProjMgr_OnLocationPaletteSyncHelp(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(AceCommonWrapper.Common.ACE_HELPFILENAME, "SyncSettingsDialog");
        }

        /// <summary>
        /// The component and wire handlers differ only in the element type. ProcessElementDiffs
        /// picks its handler from that type.
        /// </summary>
        private void navProjMgr_OnLocationPaletteAcceptCompDiffs(object sender, DiffElementsEventArgs<CompPropToExchange> e)
        {
            if (e == null)
                return;
            this.ProcessElementDiffs(e.ElementDiffInfos);
        }

        private void navProjMgr_OnLocationPaletteAcceptWireDiffs(object sender, DiffElementsEventArgs<WirePropToExchange> e)
        {
            if (e == null)
                return;
            this.ProcessElementDiffs(e.ElementDiffInfos);
        }

        /// <summary>
        /// Builds (c:ace_connector_import inst loc "tag"). A null installation or location is
        /// passed as Lisp nil rather than an empty string. For example, Installation null, Location
        /// "L1" and Tag "X" give (c:ace_connector_import nil "L1" "X"). The command is sent only
        /// when a document with an editor exists.
        /// </summary>
        private void navProjMgr_OnLocationPaletteInsertConnectors(object sender, InsertConnectorEventArgs e)
        {
            Utils.ClearCommandEditor();
            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            string inst;
            if (e.Installation == null)
                inst = "nil";
            else
                inst = string.Format("\"{0}\"", EscapeLispString(e.Installation));
            string loc;
            if (e.Location == null)
                loc = "nil";
            else
                loc = string.Format("\"{0}\"", EscapeLispString(e.Location));
            string lispCommand = string.Format("(c:ace_connector_import {0} {1} \"{2}\")\n", inst, loc, EscapeLispString(e.Tag));

            if (null != curDoc && null != curDoc.Editor)
            {
                curDoc.SendStringToExecute(lispCommand, true, false, false);
            }
        }

        /// <summary>
        /// Shared failure dialog used when a drawing cannot be written while accepting differences.
        /// </summary>
        public static void ShowAcceptFailDlg()
        {
            TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsAcceptFailWarning);
        }

        /// <summary>
        /// Tests write access by opening the file with FileMode.Append and closing it at once. Any
        /// exception counts as failure and shows the accept-fail dialog. True means the file could
        /// not be opened.
        /// </summary>
        private bool CheckFileOpenFail(string fileName)
        {
            FileStream f = null;
            bool openFail = false;
            try
            {
                f = new FileStream(fileName, FileMode.Append);
            }
            catch (System.Exception)
            {
                openFail = true;
            }
            finally
            {
                if (f != null)
                    f.Dispose();
            }

            if (openFail)
                ClientApp.ShowAcceptFailDlg();

            return openFail;
        }

        /// <summary>
        /// Applies accepted differences drawing by drawing. The project database is flushed first
        /// so the handler groups elements against current data. Drawings already open are
        /// activated, and closed ones are opened and closed again afterwards. The method is async
        /// void, so callers do not wait for it.
        /// </summary>
        private async void ProcessElementDiffs<T>(Dictionary<IdPair, T> elemDiffs)
        {
            if (null == elemDiffs || 0 == elemDiffs.Count)
                return;

            AcceptDiffsHandler handler = AcceptDiffsHandlerFactory.GetHandlerInstance(typeof(T));
            if (null == handler)
                return;

            FlushProjectDb();
            Dictionary<string, Collection<ElemDiffsContext>> dwgGroups = handler.GetDwgGroups(elemDiffs.Keys);
            if (null == dwgGroups)
                return;


            Dictionary<string, Document> openedDwgDocs = new Dictionary<string, Document>();
            DocumentCollection docMgr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            // Only named drawings with a database are mapped. The keys are upper-cased original
            // file names, and group keys are looked up unchanged, so a match needs the group key
            // in upper case too.
            foreach (object obj in docMgr)
            {
                Document doc = obj as Document;

                //continue if document is null or is not named drawing
                if (null == doc || !doc.IsNamedDrawing)
                    continue;
                Autodesk.AutoCAD.DatabaseServices.Database dwg = doc.TryGetDatabase();

                //continue if document has no database
                if (null == dwg)
                    continue;

                string originalFileName = dwg.OriginalFileName;
                openedDwgDocs[originalFileName.ToUpper()] = doc;
            }

            foreach (KeyValuePair<string, Collection<ElemDiffsContext>> dwgGroup in dwgGroups)
            {
                bool closeCurDoc = false;
                string dwgName = dwgGroup.Key;
                // An open read-only drawing is skipped with the fail dialog. Otherwise it becomes
                // the MDI active document so the command-context step works on it.
                if (openedDwgDocs.ContainsKey(dwgName))
                {
                    //Check the document whether it is readonly.
                    if (openedDwgDocs[dwgName] != null && openedDwgDocs[dwgName].IsReadOnly == true)
                    {
                        ClientApp.ShowAcceptFailDlg();
                        continue;
                    }

                    if (docMgr.MdiActiveDocument != openedDwgDocs[dwgName])
                    {
                        docMgr.MdiActiveDocument = openedDwgDocs[dwgName];
                    }
                }
                else
                {
                    // A closed drawing is write-tested before opening; on failure the group is
                    // skipped. A drawing opened here is marked to be closed after its changes.
                    if (this.CheckFileOpenFail(dwgName) == true)
                    {
                        continue;
                    }

                    docMgr.AppContextOpenDocument(dwgName);
                    closeCurDoc = true;
                }
                // handle 1to 1 diff
                if (handler.TryAcceptDiffsForSingleElement<T>(elemDiffs, dwgGroups))
                    return;
                // Within the command context each element in the group is applied with its own
                // difference value looked up by MtIdPair, and the drawing is saved with QSAVE.
                // Elements without an entry in elemDiffs are skipped.
                await docMgr.ExecuteInCommandContextAsync(
                        new Func<object, System.Threading.Tasks.Task>(
                            o =>
                        {
                            if (dwgGroup.Value != null)
                            {
                                foreach (ElemDiffsContext singleContext in dwgGroup.Value)
                                {
                                    T tmpVal;
                                    if (elemDiffs.TryGetValue(singleContext.MtIdPair, out tmpVal))
                                    {
                                        handler.DoAcceptDiffs<T>(singleContext, tmpVal);
                                    }
                                }
                                docMgr.MdiActiveDocument.Editor.Command("_QSAVE", null);
                            }
                            // The delegate must return a Task; an empty task is run synchronously
                            // so that it is already completed when returned.
                            System.Threading.Tasks.Task result = new System.Threading.Tasks.Task(() => { });
                            result.RunSynchronously();
                            return result;
                        }
                        ), null);
                if (closeCurDoc)
                {
                    AceMgdUtils.DwgUtil.CloseCurDoc();
                }
            }
        }
        #endregion

        /// <summary>
        /// Support for ace project events and map appropriate MtProject/MtApp events
        /// </summary>
        void RegisterEventsHandler()
        {
            // Subscribes the handlers only for managers that exist. HookEMXAddinHandler runs after
            // the project-manager subscriptions, and UnRegisterEventsHandler unhooks it before
            // removing them. Each removal builds a new delegate, which compares equal to the added
            // one because the target and method are the same.
            ProjectManager projMgr = _globalData.ClientProjectMgr;
            if (null != projMgr)
            {
                projMgr.OnProjectActivated += new ProjectManager.ProjectSetActiveEventHandler(projMgr_OnProjectActivated);
                projMgr.OnProjectDeactivated += new ProjectManager.ProjectDeactivatedEventHandler(projMgr_OnProjectDeactivated);
                projMgr.OnProjectEventVetoCheck += new ProjectManager.ProjectEventVetoCheckHandler(OnBackgroundVetoCheck);
                projMgr.OnProjectRemoveDrawings += new ProjectManager.ProjectRemoveDrawingsEventHandler(projMgr_OnProjectRemoveDrawings);
                projMgr.OnProjectDrawingDetailsModify += new ProjectManager.ProjectDrawingDetailsModifyEventHandler(projMgr_OnProjectDrawingDetailsModify);
                projMgr.OnProjectReplaceDrawing += new ProjectManager.ProjectReplaceDrawingEventHandler(projMgr_OnProjectReplaceDrawing);
                projMgr.OnProjectDrawingActivate += new ProjectManager.ProjectDrawingActivateEventHandler(projMgr_OnDrawingActivate);
                projMgr.OnAddinQueryEMXFiles += new ProjectManager.ProjectAddinQueryEMXFilesEventHandler(projMgr_OnAddinQueryEMXFiles);
                projMgr.OnAddinSynchronize += new ProjectManager.ProjectAddinSynchronizeHandler(projMgr_OnAddinSynchronize);
                projMgr.OnAddinRelinkProject += new ProjectManager.ProjectAddinRelinkProjectHandler(projMgr_OnAddinRelinkProject);
                projMgr.OnAddinQueryNonActiveProjEMXFiles += new ProjectManager.ProjectAddinQueryNonActiveProjEMXFilesEventHandler(projMgr_OnAddinQueryNonActiveProjEMXFiles);
                projMgr.HookEMXAddinHandler();
            }

            NavManager navProjMgr = _globalData.ClientNavMgr;
            if (null != navProjMgr)
            {
                navProjMgr.OnLocationPaletteHelp += new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteHelp);
                navProjMgr.OnLocationPaletteRefresh += new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteRefresh);
                navProjMgr.OnLocationPaletteAssignComponent += new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteAssignComponent);
                navProjMgr.OnLocationPaletteAssignComponentTree += new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteAssignComponentTree);
                navProjMgr.OnLocationPaletteInsertFromCB += new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteInsertFromCB);
                navProjMgr.OnLocationPaletteSurf += new EventHandler<SurfEventArgsWrapper>(navProjMgr_OnLocationPaletteSurf);
                navProjMgr.OnLocationPaletteSync += new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteSync);
                navProjMgr.OnLocationPaletteSyncHelp += new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteSyncHelp);
                navProjMgr.OnLocationPaletteAcceptCompDiffs += new EventHandler<DiffElementsEventArgs<CompPropToExchange>>(navProjMgr_OnLocationPaletteAcceptCompDiffs);
                navProjMgr.OnLocationPaletteAcceptWireDiffs += new EventHandler<DiffElementsEventArgs<WirePropToExchange>>(navProjMgr_OnLocationPaletteAcceptWireDiffs);
                navProjMgr.OnLocationPaletteInsertConnectors +=
                    new EventHandler<InsertConnectorEventArgs>(navProjMgr_OnLocationPaletteInsertConnectors);
            }

            // Watches system variable changes so OnSystemVariableChanged can re-enter the
            // environment when the location view setting changes.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged
                       += new SystemVariableChangedEventHandler(OnSystemVariableChanged);
        }

        /// <summary>
        /// unRegister ace project events and map appropriate MtProject/MtApp events
        /// </summary>
        void UnRegisterEventsHandler()
        {
            // Reverses RegisterEventsHandler; the add-in handler is unhooked before the
            // project-manager events are removed.
            ProjectManager projMgr = _globalData.ClientProjectMgr;
            if (null != projMgr)
            {
                projMgr.UnhookEMXAddinHandler();
                projMgr.OnProjectActivated -= new ProjectManager.ProjectSetActiveEventHandler(projMgr_OnProjectActivated);
                projMgr.OnProjectDeactivated -= new ProjectManager.ProjectDeactivatedEventHandler(projMgr_OnProjectDeactivated);
                projMgr.OnProjectEventVetoCheck -= new ProjectManager.ProjectEventVetoCheckHandler(OnBackgroundVetoCheck);
                projMgr.OnProjectRemoveDrawings -= new ProjectManager.ProjectRemoveDrawingsEventHandler(projMgr_OnProjectRemoveDrawings);
                projMgr.OnProjectDrawingDetailsModify -= new ProjectManager.ProjectDrawingDetailsModifyEventHandler(projMgr_OnProjectDrawingDetailsModify);
                projMgr.OnProjectReplaceDrawing -= new ProjectManager.ProjectReplaceDrawingEventHandler(projMgr_OnProjectReplaceDrawing);
                projMgr.OnProjectDrawingActivate -= new ProjectManager.ProjectDrawingActivateEventHandler(projMgr_OnDrawingActivate);
                projMgr.OnAddinQueryEMXFiles -= new ProjectManager.ProjectAddinQueryEMXFilesEventHandler(projMgr_OnAddinQueryEMXFiles);
                projMgr.OnAddinSynchronize -= new ProjectManager.ProjectAddinSynchronizeHandler(projMgr_OnAddinSynchronize);
                projMgr.OnAddinRelinkProject -= new ProjectManager.ProjectAddinRelinkProjectHandler(projMgr_OnAddinRelinkProject);
                projMgr.OnAddinQueryNonActiveProjEMXFiles -= new ProjectManager.ProjectAddinQueryNonActiveProjEMXFilesEventHandler(projMgr_OnAddinQueryNonActiveProjEMXFiles);

            }

            NavManager navProjMgr = _globalData.ClientNavMgr;
            if (null != navProjMgr)
            {
                navProjMgr.OnLocationPaletteHelp -= new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteHelp);
                navProjMgr.OnLocationPaletteRefresh -= new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteRefresh);
                navProjMgr.OnLocationPaletteAssignComponent -= new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteAssignComponent);
                navProjMgr.OnLocationPaletteAssignComponentTree -= new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteAssignComponentTree);
                navProjMgr.OnLocationPaletteInsertFromCB -= new EventHandler<ComponentEventArgsWrapper>(navProjMgr_OnLocationPaletteInsertFromCB);
                navProjMgr.OnLocationPaletteSurf -= new EventHandler<SurfEventArgsWrapper>(navProjMgr_OnLocationPaletteSurf);
                navProjMgr.OnLocationPaletteSync -= new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteSync);
                navProjMgr.OnLocationPaletteSyncHelp -= new EventHandler<EventArgs>(navProjMgr_OnLocationPaletteSyncHelp);
                navProjMgr.OnLocationPaletteAcceptCompDiffs -= new EventHandler<DiffElementsEventArgs<CompPropToExchange>>(navProjMgr_OnLocationPaletteAcceptCompDiffs);
                navProjMgr.OnLocationPaletteAcceptWireDiffs -= new EventHandler<DiffElementsEventArgs<WirePropToExchange>>(navProjMgr_OnLocationPaletteAcceptWireDiffs);
                navProjMgr.OnLocationPaletteInsertConnectors -=
                    new EventHandler<InsertConnectorEventArgs>(navProjMgr_OnLocationPaletteInsertConnectors);
            }

            Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged
                  -= new SystemVariableChangedEventHandler(OnSystemVariableChanged);
        }

        /// <summary>
        /// Reads the link path and EMX project GUID from the active ACE project's link data (flag
        /// false). Null means no active project or unreadable data; a returned tuple may still hold
        /// empty strings.
        /// </summary>
        static Tuple<string, string> GetActiveMtProjectLinkFilePath()
        {
            string mtLinkFile = string.Empty;
            string mtProjectGUID = string.Empty;

            Project curAceProject = _globalData.GetClientActiveProject();
            if (null != curAceProject
                && curAceProject.GetProjectData(ref mtLinkFile, ref mtProjectGUID, false))
            {
                return new Tuple<string, string>(mtLinkFile, mtProjectGUID);
            }

            return null;
        }

        /// <summary>
        /// Opens an EMX project in a new, separate ACEApplication. The local store path and the
        /// local project GUID are set before OpenProject, from the active ACE project. A successful
        /// open also updates the offline flag. Null is returned for empty arguments or a failed
        /// open; on success the caller owns the returned object.
        /// </summary>
        public static ACEApplication GetMtProject(string mtProjectName, string mtProjectPath)
        {
            if (!string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(mtProjectName))
            {
                ACEApplication tempApp = new ACEApplication();

                tempApp.SetLocalStorePath(getMtLocalStorePath());
                tempApp.SetProjectLocalGUID(GetAceLocalProjectGuid().ToString());

                if (tempApp.OpenProject(mtProjectName, mtProjectPath))
                {
                    IsEMXOfflineMode = tempApp.IsOffline();
                    return tempApp;
                }
            }

            return null;
        }

        /// <summary>
        /// An EMX project exists when it can be opened. The opened instance is disposed at once.
        /// </summary>
        static bool IsExistingMtProject(string mtProjectName, string mtProjectPath)
        {
            bool returnValue = false;
            if (!string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(mtProjectName))
            {
                using (var app = GetMtProject(mtProjectName, mtProjectPath))
                {
                    if (null != app)
                        returnValue = true;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Checks the name for invalid file-name characters and that the folder exists. For
        /// example, a name containing ':' gives InvalidFileName, and a missing folder gives
        /// InvalidFolderName. The name is checked first.
        /// </summary>
        static ErrorCode ValidateLinkFilePath(string projectName, string projectPath)
        {
            if (string.IsNullOrEmpty(projectName) || projectName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return ClientApp.ErrorCode.InvalidFileName;
            }
            else if (string.IsNullOrEmpty(projectPath) || !Directory.Exists(projectPath))
            {
                return ClientApp.ErrorCode.InvalidFolderName;
            }

            return ClientApp.ErrorCode.OK;
        }
        /// <summary>
        /// Get the Mechatronics Local Store File Path for the open project.
        /// </summary>
        public static string getMtLocalStorePath()
        {
            // The local store is the "EM\" folder beside the active project's database. For
            // example, a database at "C:\Proj\p.mdb" gives "C:\Proj\EM\". An empty string is
            // returned when there is no project or the path cannot be built.
            Autodesk.Electrical.Project.Project curAceProject = _globalData.GetClientActiveProject();

            if (null == curAceProject)
                return "";

            try
            {
                return Path.Combine(System.IO.Path.GetDirectoryName(curAceProject.GetDbFullPath()), "EM\\");
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Splits the stored link path and activates it as a linked (non-local) project. An empty
        /// path or part gives false.
        /// </summary>
        static bool ActivateMtProject(string mtProjectFullPath)
        {
            if (!string.IsNullOrEmpty(mtProjectFullPath))
            {
                string mtProjectPath = Path.GetDirectoryName(mtProjectFullPath);
                string mtProjectName = Path.GetFileName(mtProjectFullPath);

                if (!string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(mtProjectName))
                {
                    return ActivateNativeProject(mtProjectName, mtProjectPath, true, false);
                }
            }

            return false;
        }

        /// <summary>
        /// A project counts as reused when its local-data record (flag true) holds a folder that is
        /// not empty and differs, without regard to case, from the folder the active project now
        /// sits in. For example, stored "C:\A" and current "D:\B" give true, while an empty stored
        /// folder gives false.
        /// </summary>
        static bool IsReusedProject()
        {
            string sProjPath = GetActiveProjectPath();
            if (string.IsNullOrEmpty(sProjPath))
            {
                return false;
            }

            Project currentProject = _globalData.GetClientActiveProject();
            if (currentProject == null)
            {
                return false;
            }

            string localProjGuid = null;
            string localProjPath = null;
            currentProject.GetProjectData(ref localProjPath, ref localProjGuid,true);

            if (!String.Equals(localProjPath, sProjPath, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(localProjPath))
                return true;
            else
                return false;

        }

        /// <summary>
        /// Asks the user what to do with the EMX link of a copied or moved project. For COPYPROJECT
        /// the user browses for an EMX file until RelinkMtProject succeeds; a failed relink shows a
        /// dialog and loops again, and cancelling the browse clears the link. UNLINKPROJECT clears
        /// the link. Other answers leave it unchanged.
        /// </summary>
        static void UpdateReUsedProjectSetting()
        {
            Project currentProject = _globalData.GetClientActiveProject();
            if (currentProject == null)
                return;

            string mtProjectGuid = null;
            string mtLinkFile = null;
            Dictionary<string, string> paramList = new Dictionary<string, string>();

            // Check if there is an EMX Link file; if so indicate the same to user
            currentProject.GetProjectData(ref mtLinkFile, ref mtProjectGuid, false);
            if (string.IsNullOrEmpty(mtLinkFile))
            {
                return;
            }

            // Only the file name with its extension is shown in the dialog, passed through the
            // mt_EmxFileName parameter.
            string ceExtFile = Path.GetFileName(mtLinkFile) + ClientApp.GetMtProjectFileExtension();
            paramList.Add("mt_EmxFileName", ceExtFile);
            int resValue = TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsCopyorMoveProjectWarning, paramList);

            if ((int)ClientApp.WarningTaskDialogSelection.COPYPROJECT == resValue)
            {
                string aceLinkFile = string.Empty;
                bool rbSucceeded = false;
                while (!rbSucceeded)
                {
                    //browse for the mechatronics Link file
                    if (UIUtils.BrowseMtLinkFile(null, ref aceLinkFile))
                    {
                        if (!string.IsNullOrEmpty(aceLinkFile))
                        {
                            var ret = ClientApp.RelinkMtProject(aceLinkFile, _globalData.GetClientActiveProject());
                            if (ErrorCode.OK == ret)
                            {
                                rbSucceeded = true;
                            }
                            else if (ErrorCode.FailToRelinkMechatronicsProject == ret)
                            {
                                TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsRelinkFailed);
                            }
                        }
                    }
                    else
                    {
                        rbSucceeded = true;
                        currentProject.UpdateProjectData(string.Empty, string.Empty, false);
                    }
                }
            }
            else if ((int)ClientApp.WarningTaskDialogSelection.UNLINKPROJECT == resValue)
            {
                currentProject.UpdateProjectData(string.Empty, string.Empty, false);
            }
        }

        /// <summary>
        /// Deactivation is an activation with empty name and path. False is returned when there is
        /// no active application.
        /// </summary>
        static bool DeactivateMtProject()
        {
            Autodesk.Mechatronics.Core.Application currentMtApp = _globalData.MtApplicationMgr.ActiveApplication;
            if (null != currentMtApp)
            {
                return currentMtApp.ActivateProject("", "", false);
            }

            return false;
        }

        /// <summary>
        /// Creates a new EMX project in the active application from the ACE project identified by
        /// projectFullPath. projGUID is cleared first, so it stays empty on any failure. Validation
        /// errors are returned as they are; an existing project with the same name and path, or a
        /// failed creation, gives FailToCreateMechatronicsProjectLink.
        /// </summary>
        static ErrorCode CreateMtProject(string mtProjectName, string mtProjectPath, string projectFullPath, ref string projGUID)
        {
            projGUID = string.Empty;
            ErrorCode returnValue = ValidateLinkFilePath(mtProjectName, mtProjectPath);
            if (ErrorCode.OK == returnValue)
            {
                if (!string.IsNullOrEmpty(mtProjectName) && !string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(projectFullPath)
                    && !IsExistingMtProject(mtProjectName, mtProjectPath))
                {
                    ACEApplication mtApp = null;

                    if ((null != _globalData.MtApplicationMgr) && (null != _globalData.MtApplicationMgr.ActiveApplication))
                    {
                        mtApp = _globalData.MtApplicationMgr.ActiveApplication as ACEApplication;
                    }

                    // Create MtProject with contents from given ACE project
                    if (null != mtApp && mtApp.CreateProject(mtProjectName, mtProjectPath, projectFullPath))
                    {
                        mtApp.GetProjectGUID(ref projGUID);
                        return ClientApp.ErrorCode.OK;
                    }
                }
            }
            else
            {
                return returnValue;
            }

            return ErrorCode.FailToCreateMechatronicsProjectLink;
        }

        /// <summary>
        /// Opens the EMX project in the active application itself, not in a temporary one. An empty
        /// logical project name means it is not linked yet: the local project id is made available
        /// and LinkProject is called. A non-empty name gives FileAlreadyLinked. A failed open or
        /// name read gives the generic failure.
        /// </summary>
        static ErrorCode LinkMtProject(string mtProjectName, string mtProjectPath, string projectFullPath, ref string mtProjectGUID)
        {
            mtProjectGUID = string.Empty;

            if (!string.IsNullOrEmpty(mtProjectName) && !string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(projectFullPath))
            {
                if (null != _globalData.MtApplicationMgr && null != _globalData.MtApplicationMgr.ActiveApplication)
                {
                    ACEApplication mtApp = _globalData.MtApplicationMgr.ActiveApplication as ACEApplication;

                    if (null != mtApp && mtApp.OpenProject(mtProjectName, mtProjectPath))
                    {
                        string logicalProjectName = string.Empty;
                        if (mtApp.GetLogicalProjectName(ref logicalProjectName))
                        {
                            if (string.IsNullOrEmpty(logicalProjectName))
                            {
                                // Runs before LinkProject so the active application carries the
                                // ACE local project id when the link is written.
                                UpdateLocalProjectId();
                                // Link an existing MtProject to given ACE project
                                if (mtApp.LinkProject(projectFullPath))
                                {
                                    mtApp.GetProjectGUID(ref mtProjectGUID);
                                    return ClientApp.ErrorCode.OK;
                                }
                            }
                            else
                            {
                                return ClientApp.ErrorCode.FailToLinkMechatronicsProject_FileAlreadyLinked;
                            }
                        }
                    }
                }
            }

            return ClientApp.ErrorCode.FailToLinkMechatronicsProject;
        }

        /// <summary>
        /// Opens the EMX project in the active application and removes the link to the given ACE
        /// project. A missing argument, no application, a failed open or a failed unlink all give
        /// FailToUnlinkMechatronicsProject.
        /// </summary>
        static ErrorCode UnlinkMtProject(string mtProjectName, string mtProjectPath, string projectFullPath)
        {
            if (!string.IsNullOrEmpty(mtProjectName) && !string.IsNullOrEmpty(mtProjectPath) && !string.IsNullOrEmpty(projectFullPath))
            {
                ACEApplication mtApp = _globalData.MtApplicationMgr.ActiveApplication as ACEApplication;

                if (null != mtApp)
                {
                    if (mtApp.OpenProject(mtProjectName, mtProjectPath))
                    {
                        // Unlink existing MtProject from given ACE project
                        if (mtApp.UnlinkProject(projectFullPath))
                        {
                            return ClientApp.ErrorCode.OK;
                        }
                    }
                }
            }

            return ClientApp.ErrorCode.FailToUnlinkMechatronicsProject;
        }

        /// <summary>
        /// Flushes the active project and freshens the project database of the active ACE project.
        /// </summary>
        public static void FlushProjectDb(bool bHideUI = false)
        {
            // Flushes the active project first, then freshens its database by project ID so later
            // reads see the flushed data. bHideUI is passed through to the freshen call.
            NativeMethods.PmFlushActive(true);

            Project curProject = _globalData.GetClientActiveProject();
            if (null != curProject)
            {
                string projectId = curProject.GetProjectID();
                if (!string.IsNullOrEmpty(projectId))
                {
                    NativeMethods.PmFreshenProjectDb(projectId, bHideUI);
                }
            }
        }

        ///<summary>
        /// Checks whether fromto update is required 
        /// </summary>
        public static bool IsFromToRequired()
        {
            // True when the native from-to request count is above zero. Without an active project
            // or ID the result is true.
            Project curProject = _globalData.GetClientActiveProject();
            if (null != curProject)
            {
                string projectId = curProject.GetProjectID();
                if (!string.IsNullOrEmpty(projectId))
                {
                    return (NativeMethods.PmGetFromToReqCount(projectId) > 0);
                }
            }
            // Return a default true value.
            return true; 
        }

        /// <summary>
        /// A missing active application or current design makes the property chain throw
        /// NullReferenceException. That exception and ArgumentNullException are turned into null,
        /// so callers only need a null check.
        /// </summary>
        internal static Component GetComponent(ComponentData compData)
        {
            try
            {
                return _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign.GetComponent(compData);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps the two ids in a CompositeElementId. Callers pass zero for the half they do not
        /// search by.
        /// </summary>
        internal static Component GetComponent(UIntPtr localId, UIntPtr peerId)
        {
            return GetComponent(new CompositeElementId() { LocalId = localId, PeerId = peerId });
        }

        internal static Component GetComponent(CompositeElementId id)
        {
            try
            {
                return _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign.GetComponent(id);
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for a single entity. A cancel sets userCancel; any other non-OK status or an empty
        /// set prints a newline; otherwise the first selected id is returned. ObjectId.Null is
        /// returned in every case except a good pick.
        /// </summary>
        static ObjectId PickObject(Document doc, out bool userCancel)
        {
            ObjectId pickedEntId = ObjectId.Null;
            userCancel = false;

            PromptSelectionOptions options = new PromptSelectionOptions();
            options.SingleOnly = true;
            options.SelectEverythingInAperture = true;
            PromptSelectionResult result = doc.Editor.GetSelection(options);
            if (result.Status == PromptStatus.Cancel)
                userCancel = true;
            else if (result.Status != PromptStatus.OK || result.Value.Count == 0)
            {
                if (null != doc.Editor)
                {
                    // Write a new line to Command Line
                    doc.Editor.WriteMessage("\n");
                }
            }
            else
            {
                // Since user selection is single, 
                // we only process the first result and ignore the remaining ones.
                pickedEntId = result.Value[0].ObjectId;
            }

            return pickedEntId;
        }

        /// <summary>
        /// Keeps the finder results that can still be linked. Entries without component data are
        /// skipped. The panel component is looked up only when there is no design-level one, and an
        /// entry is kept when neither level is linked. For example, a linked design component is
        /// dropped, while no design component plus an unlinked panel one is kept as (data, null,
        /// panel). True requires at least one entry with component data.
        /// </summary>
        static bool GetUnlinkedComponents(Collection<FinderData> componentData,
            out Collection<FinderData> unlinkedComponents, out Collection<Component> localComponents,
            out Collection<Component> panelComponents)
        {
            unlinkedComponents = new Collection<FinderData>();
            localComponents = new Collection<Component>();
            panelComponents = new Collection<Component>();

            bool validData = false;
            foreach (FinderData finderData in componentData)
            {
                if (null == finderData.CompData || null == finderData.CompData.Data)
                    continue;

                validData = true;
                Component localComp = ClientApp.GetComponent(finderData.CompData.Data);
                Component panelComp = null;
                if (null == localComp && null != finderData.PanelData)
                {
                    panelComp = ClientApp.GetComponent(finderData.PanelData.Data);
                }

                if (null == localComp || !localComp.IsLinked)
                {
                    if (null == panelComp || !panelComp.IsLinked)
                    {
                        unlinkedComponents.Add(finderData);
                        localComponents.Add(localComp);
                        panelComponents.Add(panelComp);
                    }
                }
            }

            return (validData && unlinkedComponents.Count == localComponents.Count && unlinkedComponents.Count == panelComponents.Count);
        }

        /// <summary>
        /// Returns -1 for an empty list and 0 for a single entry. With several, the dialog is shown
        /// only when every entry has a non-empty display name; if any name is missing, 0 is
        /// returned without asking. Closing the dialog without a true result sets userCancel, and 0
        /// is returned.
        /// </summary>
        static int SelectComponent(Collection<FinderData> components, out bool userCancel)
        {
            userCancel = false;
            if (0 == components.Count)
                return -1;

            int retVal = 0;
            if (components.Count > 1)
            {
                Collection<string> namesToSelect = new Collection<string>();
                foreach (FinderData data in components)
                {
                    if (null != data.CompData)
                    {
                        string displayName = data.CompData.Data.GetAttributeValue(ComponentData.DISPNAME) as string;
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            namesToSelect.Add(displayName);
                        }
                    }
                }

                if (namesToSelect.Count == components.Count)
                {
                    SelectComponentWindow componentDlg = new SelectComponentWindow(namesToSelect);
                    bool? dlgResult = UIUtils.ShowModalDialog(componentDlg);
                    if (dlgResult.HasValue && dlgResult == true)
                    {
                        retVal = componentDlg.Selection;
                    }
                    else
                    {
                        userCancel = true;
                    }
                }
            }

            return retVal;
        }

        #endregion

        #region Private Properties
        /// <summary>
        /// Whether an EMX project was activated for the current link; see _isActiveMtLinkValid.
        /// </summary>
        static bool IsActiveMtLinkValid
        {
            get { return _isActiveMtLinkValid; }
            set { _isActiveMtLinkValid = value; }
        }

        /// <summary>
        /// Offline state of the last project opened by GetMtProject; see _isOffline.
        /// </summary>
        static bool IsEMXOfflineMode
        {
            get { return _isOffline; }
            set { _isOffline = value; }
        }

        #endregion

        #region LISPCallables


        #region ACE-MtLink Lisp API
        /// <summary>
        /// Lisp call made before a component is replaced; it takes one string handle argument. The
        /// component at that handle in the active drawing is found, and its first data item is kept
        /// both in sCompOldData and in the handle cache. T is returned on success and nil (a null
        /// buffer) otherwise.
        /// </summary>
        [LispFunction("AEMtPreReplaceComponent")]
        public static ResultBuffer PreReplaceComponent(ResultBuffer args)
        {
            ResultBuffer resb = null;
            // Reset first so data from an earlier replace that never reached PostReplaceComponent
            // cannot be used for this one.
            sCompOldData = null; 

            if (null == sCachedLinkInfo)
            {
                sCachedLinkInfo = new CacheComponentInfo();
            }
            if (null == _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign)
            {
                return resb;
            }
        
            Document  doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; 

            if(null == doc)
                return resb;

            String handle = null;

            TypedValue[] ary = args.AsArray();
            if (ary.Count() == 1)
            {
                handle = LispUtil.GetValueHandle(ref ary[0]);
            }
            if((string.IsNullOrWhiteSpace(handle)))
            {
                return resb;
            }
            
            Collection<FinderDataItem> compData;
            LinkHelper.FindComponent(doc.Name, handle, out compData);
            if (null == compData || 0 == compData.Count || null == compData[0].Data)
            {
                return resb;
            }

            sCompOldData = compData[0];
            sCachedLinkInfo.AddCompDataToCache(handle, compData[0]);

            resb = new ResultBuffer();
            resb.Add(new TypedValue(LispUtil.RTT)); // true

            return resb;
        }
        /// <summary>
        /// Lisp call made after a replace, with the new handle and optionally the old one. The old
        /// data comes from the cache by old handle, falling back to sCompOldData. The new component
        /// is found and ReplaceComponent is called in the active application. T is returned on
        /// success.
        /// </summary>
        [LispFunction("AEMtPostReplaceComponent")]
        public static ResultBuffer PostReplaceComponent(ResultBuffer args)
        {
            ResultBuffer resb = null;
            string newHandle = null;
            string oldHandle = null;
            TypedValue[] ary = args.AsArray();

            int argCount = ary.Count();

            if (argCount > 0)
            {
                newHandle = LispUtil.GetValueHandle(ref ary[0]);
                if (argCount > 1)
                {
                    oldHandle = LispUtil.GetValueHandle(ref ary[1]);
                }
            }

            // With a single argument there is no old handle, so the data kept by
            // PreReplaceComponent is required. A blank new handle gives nil.
            if ((1 == argCount && ( null == sCompOldData || null == sCompOldData.Data)) || (string.IsNullOrWhiteSpace(newHandle)))
            {
                return resb;
            }
            FinderDataItem compData = sCachedLinkInfo.RetrieveCompDataFromCache(oldHandle);
            if(compData == null)
            {
                compData = sCompOldData;   
            
            }

            sCompOldData = null;

        if (null == compData ||
                null == _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign)
            {
                return resb;
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            if (null == doc)
                return resb;
            
            Collection<FinderDataItem> newCompData ;
            LinkHelper.FindComponent(doc.Name, newHandle, out newCompData);

            
            // A null result may mean the new entity is not in the project database yet, so the
            // database is flushed and the lookup is repeated once.
            if (null == newCompData)
            {
                FlushProjectDb();
                LinkHelper.FindComponent(doc.Name, newHandle, out newCompData);
            }            
            if (null == newCompData || 0 == newCompData.Count || null == newCompData[0].Data)
            {
                return resb;
            }

            if (!_globalData.MtApplicationMgr.ActiveApplication.ReplaceComponent(compData.DocName, compData.Data, newCompData[0].Data))
            {
                return resb;
            }

            resb = new ResultBuffer();
            resb.Add(new TypedValue(LispUtil.RTT)); 
            return resb;
        }
        /// <summary>
        /// Lisp call that writes the entity chosen while accepting component differences back into
        /// the logical model. The pending-accept data must be initialised, and it is reset after
        /// being read, so each accept is processed once. The only argument accepted is a single
        /// nil.
        /// </summary>
        [LispFunction("AEMtUpdateComponent")]
        public static ResultBuffer UpdateComponentForAccept(ResultBuffer args)
        {
            UnregisterEMXCompUpdate();
            ResultBuffer resb = null;

            if (false == AcceptCompDiffsHandler.GlobalAccCompData.IsInitialized)
                return resb;

            // No lisp args accepted
            if (null != args)
            {
                TypedValue[] ary = args.AsArray();
                if (null != ary && 1 == ary.Length)
                {
                    if (ary[0].TypeCode != LispUtil.RTNIL)
                        return resb;
                }
            }

            string dwgName = AcceptCompDiffsHandler.GlobalAccCompData.UpdateDocName;
            string entHandle = AcceptCompDiffsHandler.GlobalAccCompData.UpdateEntHandle;

            FlushProjectDb();
            // To sync device level Id into Mechatronics
            Component peerComp = ClientApp.GetComponent(AcceptCompDiffsHandler.GlobalAccCompData.LocalId,
                                AcceptCompDiffsHandler.GlobalAccCompData.PeerId);
            // The pending-accept data is consumed here, before the finder runs, so a failed lookup
            // also discards it.
            AcceptCompDiffsHandler.GlobalAccCompData.Reset();
            if (null == peerComp)
                return resb;

            ComponentData compData = null;
            Collection<FinderData> results = null;

            ComponentFinder finder = ComponentFinderFactory.CreateFinder(peerComp);

            if (!finder.Find(dwgName, entHandle))
            {
                return resb;
            }

            results = finder.CompDataResults;

            if (null == results || results.Count == 0 || results[0] == null)
            {
                return resb;
            }

            // Two results that both carry displace ids are updated together, but only when one of
            // their raw ids matches the peer component's local id; otherwise the first result is
            // updated, preferring its component data over its panel data.
            if (results.Count == 2)
            {
                ComponentData tmpCompData0 = null;
                ComponentData tmpCompData1 = null;
                if (results[0] != null && results[0].CompData != null && results[1] != null && results[1].CompData != null)
                {
                    tmpCompData0 = results[0].CompData.Data;
                    tmpCompData1 = results[1].CompData.Data;
                }
                if (tmpCompData0 != null && tmpCompData1 != null)
                {
                    bool isDisplaceId0 = (Boolean)tmpCompData0.GetAttributeValue(ComponentData.ISDISPLACEID);
                    bool isDisplaceId1 = (Boolean)tmpCompData1.GetAttributeValue(ComponentData.ISDISPLACEID);
                    if (isDisplaceId0 && isDisplaceId1)
                    {
                        if (peerComp.Id.LocalId == tmpCompData0.GetRawId() || peerComp.Id.LocalId == tmpCompData1.GetRawId())
                        {
                            if (!_globalData.MtApplicationMgr.ActiveApplication.UpdateLogicalComponent(tmpCompData0)
                                || !_globalData.MtApplicationMgr.ActiveApplication.UpdateLogicalComponent(tmpCompData1))
                            {
                                return resb;
                            }
                        }
                    }
                }
            }
            else
            {
                if (results[0].CompData != null)
                {
                    compData = results[0].CompData.Data;
                }
                else
                {
                    compData = results[0].PanelData.Data;
                }
                if (null == compData)
                {
                    return resb;
                }
                if (!_globalData.MtApplicationMgr.ActiveApplication.UpdateLogicalComponent(compData))
                {
                    return resb;
                }
            }
            resb = new ResultBuffer();
            resb.Add(new TypedValue(LispUtil.RTT)); // true

            return resb;
        }

        /// <summary>
        /// Lisp call that reports link state. It expects two lists: the first of (id "document")
        /// pairs, the second of groups of ("key=handle" "id") entries. It returns the groups as
        /// lists of (handle id status). The status is the linked text when the handle's component
        /// is linked, ELECTRICAL when it is found unlinked or not found, INVENTOR when both strings
        /// are blank, and empty otherwise. Nil is returned when the outer list markers are missing
        /// or the first list is malformed.
        /// </summary>
        [LispFunction("AEMtGetLinkStatus")]
        public static ResultBuffer GetLinkStatus(ResultBuffer args)
        {
            ResultBuffer retBuf = null;
            if (null != args)
            {
                TypedValue[] argAry = args.AsArray();
                if (null != argAry && 1 <= argAry.Length)
                {
                    int count = argAry.Length;
                    if (argAry[0].TypeCode == LispUtil.RTLB && argAry[count - 1].TypeCode == LispUtil.RTLE)
                    {
                        int i = 0;
                        bool succeed = true;
                        Dictionary<int, string> typeLkup = new Dictionary<int, string>();

                        string invCompType = "INVENTOR";
                        string panelCompType = "ELECTRICAL";
                        string linkedText = StringResource.Linked;

                        i++;
                        // Each lookup entry takes four items: list start, integer id, document
                        // string, list end. The loop stops at the end marker of the first list.
                        while (i + 3 < count)
                        {
                            if (argAry[i].TypeCode == LispUtil.RTLE)
                                break;
                            if (argAry[i].TypeCode != LispUtil.RTLB)
                            {
                                succeed = false;
                                break;
                            }
                            // Dictionary.Add throws on a repeated id, so each id may appear only
                            // once in the lookup list.
                            typeLkup.Add(Convert.ToInt32(argAry[i + 1].Value), argAry[i + 2].Value as string);
                            if (argAry[i+3].TypeCode != LispUtil.RTLE)
                            {
                                succeed = false;
                                break;
                            }
                            i += 4;
                        }
                        // Steps past the end marker of the first list; the increment inside the
                        // success branch then steps past the start marker of the second list.
                        i ++ ;                        
                        if (succeed)
                        {
                            retBuf = new ResultBuffer();
                            retBuf.Add(new TypedValue(LispUtil.RTLB));
                            i++;
                            while (succeed && i + 3 < count)
                            {
                                if (argAry[i].TypeCode == LispUtil.RTLE)
                                    break;
                                if (argAry[i].TypeCode != LispUtil.RTLB)
                                {
                                    succeed = false;
                                    break;
                                }
                                retBuf.Add(new TypedValue(LispUtil.RTLB));
                                i++;
                                while (succeed && i + 3 < count)
                                {
                                    if (argAry[i].TypeCode == LispUtil.RTLE)
                                        break;
                                    if (argAry[i].TypeCode != LispUtil.RTLB)
                                    {
                                        succeed = false;
                                        break;
                                    }
                                    string handle = argAry[i + 1].Value as string;
                                    string strIdPair = argAry[i + 2].Value as string;
                                    string linkedType = "";
                                    if (!string.IsNullOrWhiteSpace(handle))
                                    {
                                        // Only the text after the first '=' is used as the handle.
                                        // For example, "ENT=1A2B" searches for "1A2B"; a handle
                                        // without '=' keeps an empty status.
                                        string[] splittedHandle = handle.Split('=');
                                        if (splittedHandle.Length > 1)
                                        {
                                            string searchHandle = splittedHandle[1];
                                            if (!string.IsNullOrEmpty(searchHandle))
                                            {
                                               
                                                bool bFound = false;
                                                int idPairVal = Convert.ToInt32(strIdPair);
                                                string compType = typeLkup[idPairVal];
                                                Collection<FinderDataItem> compData;
                                                {

                                                    // The looked-up document string has '/' replaced
                                                    // with '\' before the search. For example, lookup (3
                                                    // "C:/P/a.dwg") with entry ("ENT=1A2B" "3") searches
                                                    // "C:\P\a.dwg" for "1A2B".
                                                    LinkHelper.FindComponent(compType.Replace("/","\\"), searchHandle, out compData);
                                                    if (null != compData && compData.Count > 0)
                                                    {
                                                        // We require only the first item to be checked.
                                                        Component comp = ClientApp.GetComponent(compData[0].Data);
                                                        if (null != comp)
                                                        {
                                                            bFound = comp.IsLinked;
                                                        }
                                                    }
                                                }
                                                linkedType = bFound ? linkedText : panelCompType;
                                            }

                                        }
                                    }
                                    else if (string.IsNullOrWhiteSpace(handle) && string.IsNullOrWhiteSpace(strIdPair))
                                    {
                                        linkedType = invCompType;
                                    }

                                    retBuf.Add(new TypedValue(LispUtil.RTLB));
                                    retBuf.Add(new TypedValue(LispUtil.RTSTR, handle));
                                    retBuf.Add(new TypedValue(LispUtil.RTSTR, strIdPair));
                                    retBuf.Add(new TypedValue(LispUtil.RTSTR, linkedType));
                                    retBuf.Add(new TypedValue(LispUtil.RTLE));

                                    if (argAry[i+3].TypeCode != LispUtil.RTLE)
                                    {
                                        succeed = false;
                                        break;
                                    }
                                    i += 4;
                                }
                                if (argAry[i].TypeCode != LispUtil.RTLE)
                                {
                                    succeed = false;
                                    break;
                                }
                                i ++;
                                retBuf.Add(new TypedValue(LispUtil.RTLE));
                            }
                            retBuf.Add(new TypedValue(LispUtil.RTLE));
                        }
                    }
                }
            }
            return retBuf;
        }

        /// <summary>
        /// Lisp call listing peer components that are not linked yet. Distinct installation codes
        /// and distinct location codes are combined as a full cross product. For example, locations
        /// (I1, L1) and (I2, L2) query I1·L1, I1·L2, I2·L1 and I2·L2, which includes pairs that are
        /// not real locations. Nil is returned without a design or when the query returns null.
        /// </summary>
        [LispFunction("AEMtGetUnlinkedInvComponents")]
        public static ResultBuffer GetUnlinkedInvComponents(ResultBuffer args)
        {
            ResultBuffer retBuf = null;
            Autodesk.Mechatronics.Core.Application mechApp = _globalData.MtApplicationMgr.ActiveApplication;
            if (null == mechApp || null == mechApp.CurrentDesign)
                return retBuf;

            Collection<InstallationLocation> locations = mechApp.CurrentDesign.Locations;
            List<string> installations = new List<string>();
            List<string> locationsList = new List<string>();

            foreach(InstallationLocation loc in locations)
            {
                installations.Add(loc.InstallationCode.ToString());
                locationsList.Add(loc.LocationCode.ToString());
            }

            List<string> installLocPair = new List<string>();
			string invCompType = "INVENTOR";
            installations = installations.Distinct().ToList();
            locationsList = locationsList.Distinct().ToList();

            foreach (string inst in installations)
            {
                foreach (string loc in locationsList)
                {
                    installLocPair.Add(inst + InstallationLocation.InstLocSeparator + loc);
                }
            }

            Component[] components = mechApp.CurrentDesign.get_ComponentsAtInstLoc(installLocPair);
            if (null == components)
                return retBuf;
            retBuf = new ResultBuffer();
            retBuf.Add(new TypedValue(LispUtil.RTLB));
            foreach (Component comp in components)
            {
                if (null != comp)
                {
                    CompositeElementId id = comp.Id;

                    // Only components that have a peer id and are not linked are reported; each
                    // becomes a list of the category followed by four fixed sublists.
                    if (id.IsPeer && !id.IsLinked)
                    {
                        retBuf.Add(new TypedValue(LispUtil.RTLB));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Category));

                        retBuf.Add(new TypedValue(LispUtil.RTLB));

                        // The overridden name is used when one is set, otherwise the plain name.
                        string dispName = !string.IsNullOrEmpty(comp.OverriddenName) ? comp.OverriddenName : comp.Name;

                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Manufacturer));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.CatalogNumber));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.AssemblyCode));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.ItemNumber));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, dispName));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Location.InstallationCode));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Location.LocationCode));
                        retBuf.Add(new TypedValue(LispUtil.RTLE));

                        retBuf.Add(new TypedValue(LispUtil.RTLB));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTLE));

                        retBuf.Add(new TypedValue(LispUtil.RTLB));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Description1));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Description2));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Description3));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Location.InstallationCode));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, comp.Location.LocationCode));
                        retBuf.Add(new TypedValue(LispUtil.RTLE));
                        retBuf.Add(new TypedValue(LispUtil.RTLB));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, ""));
                        retBuf.Add(new TypedValue(LispUtil.RTSTR, invCompType));
                        // GetType is compared exactly, so only components whose type is Terminal
                        // itself get the extra number from level 0; subclasses do not.
                        if (comp.GetType() == typeof(Terminal))
                        {
                            Terminal terminal = comp as Terminal;
                            retBuf.Add(new TypedValue(LispUtil.RTSTR, terminal.get_LevelAt(0).Number));
                        }


                        retBuf.Add(new TypedValue(LispUtil.RTLE));

                        retBuf.Add(new TypedValue(LispUtil.RTLE));
                    }
                }
            }

            retBuf.Add(new TypedValue(LispUtil.RTLE));
            return retBuf;
        }

        /// <summary>
        /// Returns a flat sequence of alternating installation and location strings. For example,
        /// two locations give I1, L1, I2, L2. Nil is returned when there is no design, no
        /// collection, or an empty collection.
        /// </summary>
        [LispFunction("AEMtGetProjectLocations")]
        public static ResultBuffer GetProjectLocations(ResultBuffer args)
        {
            ResultBuffer retBuf = null;
            
            if (null == _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign)
            {
                return retBuf;
            }

            Collection<InstallationLocation> locations = _globalData.MtApplicationMgr.ActiveApplication.CurrentDesign.Locations;

            if(null == locations)
            {
                return retBuf;
            }

            if (locations.Count > 0)
            {
                retBuf = new ResultBuffer();
                foreach (InstallationLocation location in locations)
                {
                    string installation = location.InstallationCode;
                    string locCode = location.LocationCode;
                    retBuf.Add(new TypedValue(LispUtil.RTSTR,installation));
                    retBuf.Add(new TypedValue(LispUtil.RTSTR, locCode ));
                }
            }

            return retBuf;
        }
        #endregion


        #endregion

        private void OnSystemVariableChanged(object sender,
                        Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // The name comparison is exact and case-sensitive. A change to the location view
            // variable re-enters the environment so the palette follows it.
            if (e.Name == "*AELOCATIONVIEW")
            {             
                EnterAceProjectEnvironment(EMXDataUpdateCommandType.LOCALREFRESH);
            }
        }

        /// <summary>
        /// Enters the project environment and shows the location palette when appropriate.
        /// </summary>
        public static void EnterAceProjectEnvironment(EMXDataUpdateCommandType cmdType = EMXDataUpdateCommandType.LOCALREFRESH)
        {
            // If the Mechatronics environment could not be entered, fall back to the local ACE environment.
            if (!EnterMtEnvironment()
                && ClientApp.EnterLocalAceEnvironment() != ClientApp.ErrorCode.OK)
            {
                // When neither the linked EMX project nor the local fallback can be activated, the
                // palette is left as it is.
                return;
            }

            // Reached after either environment has been entered; the command type only affects
            // which animation starts.
            ShowLocationPalette(cmdType);
        }


        /// <summary>
        /// The palette is shown when there is a valid link or the location view is enabled, and
        /// hidden otherwise. A refresh or sync animation starts only when it is shown in async
        /// mode.
        /// </summary>
        static void ShowLocationPalette(EMXDataUpdateCommandType cmdType = EMXDataUpdateCommandType.LOCALREFRESH)
        {
            bool isShowLocationTab = IsShownLocationPalette();
            NavManager.GetInstance().ShowLocationPalette(isShowLocationTab);

            if (isShowLocationTab && EMXDataCmdManager.IsAsyc())
            {
                CallEMXUpdateCommandWithUI(cmdType);
            }
        }

        /// <summary>
        /// SHARESYNC starts the sync animation and LOCALREFRESH the refresh animation; other
        /// command types start nothing.
        /// </summary>
        public static void CallEMXUpdateCommandWithUI(EMXDataUpdateCommandType cmdType)
        {
            if (cmdType == EMXDataUpdateCommandType.SHARESYNC)
            {
                StartSyncWithUI();
            }
            else if (cmdType == EMXDataUpdateCommandType.LOCALREFRESH)
            {
                StartRefreshWithUI();
            }
        }


        /// <summary>
        /// The non-short-circuit | runs both checks every time, so the link validation, which opens
        /// a temporary project, runs even when the location view is enabled.
        /// </summary>
        public static bool IsShownLocationPalette()
        {
            Tuple<string, string> activeMtLinkDetails = null;

            bool isValidActMtLink = ClientApp.ValidateActiveMtLink(ref activeMtLinkDetails);
            bool isAceLocationViewOn = UIUtils.IsAeLocationViewEnabled();

            return isValidActMtLink | isAceLocationViewOn;
        }

        /// <summary>
        /// Reuses the stored local project GUID. When none is valid for the current folder, a new
        /// GUID is generated and saved to the project settings. The result is then given to the
        /// active application, so a moved project receives a new local id.
        /// </summary>
        static void UpdateLocalProjectId()
        {
            Guid localProjectGUID = ClientApp.GetAceLocalProjectGuid();
            if (Guid.Empty == localProjectGUID)
            {
                localProjectGUID = Guid.NewGuid();

                // Save the newly generated local Id to project settings
                ClientApp.UpdateProjectSettings(localProjectGUID);
            }

            // Provide local project id to Mt 
            _globalData.MtApplicationMgr.ActiveApplication.LocalProjectId = localProjectGUID.ToString();
        }

        /// <summary>
        /// Writes the current project folder and the local GUID into the local-data record (flag
        /// true), the record that IsReusedProject and GetAceLocalProjectGuid read. False is
        /// returned without an active project or folder.
        /// </summary>
        static bool UpdateProjectSettings(Guid localProjectId)
        {
            Project currentProject = _globalData.GetClientActiveProject();
            if (null == currentProject)
            {
                return false;
            }

            string aceProjectPath = ClientApp.GetActiveProjectPath();
            if (string.IsNullOrEmpty(aceProjectPath))
            {
                return false;
            }

            return currentProject.UpdateProjectData(aceProjectPath, localProjectId.ToString(), true);
        }

        /// <summary>
        /// Returns the stored local GUID only when the folder stored with it equals the current
        /// folder exactly. The == test is case-sensitive, unlike IsReusedProject, so "C:\A" stored
        /// against "C:\a" current gives Guid.Empty and UpdateLocalProjectId then generates a new
        /// id.
        /// </summary>
        public static Guid GetAceLocalProjectGuid()
        {
            Guid aceLocalProjGuid_ = Guid.Empty;

            Project currentProject = _globalData.GetClientActiveProject();
            string aceProjectPath = ClientApp.GetActiveProjectPath();

            string origFullPath = string.Empty;
            string origAceProjectLocalGuid = string.Empty;

            if (currentProject.GetProjectData(ref origFullPath, ref origAceProjectLocalGuid,true)
                && !string.IsNullOrEmpty(origAceProjectLocalGuid)
                && !string.IsNullOrEmpty(origFullPath)
                && (aceProjectPath == origFullPath))
            {
                aceLocalProjGuid_ = new Guid(origAceProjectLocalGuid);
            }
            return aceLocalProjGuid_;
        }

        /// <summary>
        /// Reads the active project through ProjectManager directly, not through _globalData, and
        /// treats the project ID as the project file's full path. Empty means no active project.
        /// </summary>
        static string GetActiveProjectFullPath()
        {
            string aceProjectFullPath = string.Empty;
            Project curProject = ProjectManager.GetInstance().GetActiveProject();
            if (null != curProject)
            {
                aceProjectFullPath = curProject.GetProjectID();
            }

            return aceProjectFullPath;
        }

        /// <summary>
        /// The folder of the project file, or empty when there is no active project.
        /// </summary>
        static string GetActiveProjectPath()
        {
            string aceProjectPath = string.Empty;
            string aceProjectFullPath = GetActiveProjectFullPath();
            if (!string.IsNullOrEmpty(aceProjectFullPath))
            {
                aceProjectPath = Path.GetDirectoryName(aceProjectFullPath);
            }

            return aceProjectPath;
        }

        /// <summary>
        /// Fallback used when no EMX link can be entered: the ACE project file itself is activated
        /// as a native project in local mode. No active project gives InvalidFolderName, and a
        /// failed activation gives FailToCreateLocalProject.
        /// </summary>
        static ErrorCode EnterLocalAceEnvironment()
        {
            string projFileName = string.Empty;
            string projPath = string.Empty;

            string aceProjectFullPath = GetActiveProjectFullPath();
            if (string.IsNullOrEmpty(aceProjectFullPath))
            {
                return ErrorCode.InvalidFolderName;
            }

            projFileName = Path.GetFileName(aceProjectFullPath);
            projPath = Path.GetDirectoryName(aceProjectFullPath);

            if (!ClientApp.ActivateNativeProject(projFileName, projPath, true, true))
            {
                return ErrorCode.FailToCreateLocalProject;
            }

            return ErrorCode.OK;
        }

        /// <summary>
        /// Shared activation step for linked and local mode. The local project id and store path
        /// are set on the active application before ActivateProject so the project opens against
        /// the right local store. False is returned when there is no active application.
        /// </summary>
        static bool ActivateNativeProject(string mtProjectName, string mtProjectPath, bool doActivate, bool activateLocalMode)
        {
            Autodesk.Mechatronics.Core.Application currentMtApp = _globalData.MtApplicationMgr.ActiveApplication;

            if (null == currentMtApp)
            {
                return false;
            }

            // Activate the project
            // Always try to update local project id for linked Mt proj
            UpdateLocalProjectId();

            currentMtApp.SetLocalStorePath(ClientApp.getMtLocalStorePath());
            currentMtApp.SetProjectActivateMode(activateLocalMode);

            return currentMtApp.ActivateProject(mtProjectName, mtProjectPath, doActivate);
        }


        #region foreground and background
        /// <summary>
        /// Method is added temporarily
        /// Output log message.
        /// </summary>
        /// <param name="msg">message outputted.</param>
        static void OutputLogMessage(string msg)
        {
            // Writes the message and a newline to the command line of the active document; with no
            // document or editor it is dropped.
            if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
            {
                Autodesk.AutoCAD.EditorInput.Editor aceEd =
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                if (null != aceEd)
                {
                    aceEd.WriteMessage(msg + "\n");
                }
            }
        }

        /// <summary>
        /// Method is added temporarily
        /// Handle FromTo update force.
        /// </summary>
        static void ForeceFromToUpdate()
        {
            // Queues the from-to report run as a Lisp command on the active document; nothing
            // happens without a document.
            if (null != Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument)
            {
                Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                if (null != curDoc)
                {
                    curDoc.SendStringToExecute("\x03\x03(c:wd_frm2_process_WFRM2ALL_rpt 2 nil -1 nil nil nil nil)\n", true, false, false);
                }
            }
        }

        /// <summary>
        /// Queues a forced synchronous local refresh; PostForegroundRefresh saves a copy of the
        /// resulting store as the foreground sample.
        /// </summary>
        private static void executeForegroundUpdate()
        {
            ClientApp.OutputLogMessage("Step: Force Update in Foreground Mode no matter what setting is");
            ClientApp.OutputLogMessage("Foreground Update is in Progress...");

            EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.LOCALREFRESH, EMXCommandRunningMode.ForceSynchronous, PostForegroundRefresh, false);

        }

        /// <summary>
        /// Turns off the from-to requirement and resets the from-to records before queuing a forced
        /// asynchronous refresh. PostBackgroundRefresh turns the requirement back on when the
        /// command finishes.
        /// </summary>
        private static void executeBackroundUpdate()
        {
            ClientApp.OutputLogMessage("Step: Force Update in Background Mode no matter what setting is");
            ClientApp.OutputLogMessage("Background Update is in progress...");

            // Reset IsFromToRequiredFromPDS to false, so no foreground VAEmTest active 
            // when background refresh emx data from vault store.
            EMXDataUpdateCommand.IsFromToRequiredFromPDS = false;
            ClientApp.ResetFromToRecords();

            // Just set a command into command queue, wait for this ghange to be applied to Autocad idle.
            EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.LOCALREFRESH, EMXCommandRunningMode.ForceAsynchronous, PostBackgroundRefresh, false);
        }

        /// <summary>
        /// Method is added temporarily
        /// Toggle refresh method and make comparison between foreground and background data result.
        /// </summary>
        public static bool CompareForeBackgroundData()
        {
            // check the active application and dwg name
            ClientGlobalData.GetInstance().GetClientFullDbPath();
            // execute foreground update firstly
            ClientApp.executeForegroundUpdate();
            // and then execute the background update
            ClientApp.executeBackroundUpdate();

            // The foreground refresh is queued before the background one, and the background
            // callback compares both copies, so the comparison relies on the foreground copy
            // having been made. True is returned at once; results appear later on the command
            // line.
            return true;
        }

        /// <summary>
        /// Only a successful refresh produces a foreground copy; a failure is logged and leaves the
        /// stored path as it was.
        /// </summary>
        static void PostForegroundRefresh(EMXCommandReturnStatus status)
        {
            if (status != EMXCommandReturnStatus.Successful)
            {
                ClientApp.OutputLogMessage("Foreground Refresh Fail.");
                return;
            }

            ClientApp.OutputLogMessage("Foreground Update is DONE.");

            ClientApp.CopyStoreFile(true);

        }

        /// <summary>
        /// The from-to flag is restored before the status check, so it is reset after a failed
        /// refresh too. On success the store is copied, compared, and a from-to update is queued.
        /// </summary>
        static void PostBackgroundRefresh(EMXCommandReturnStatus status)
        {
            // Reset to original value
            EMXDataUpdateCommand.IsFromToRequiredFromPDS = true;
            if (status != EMXCommandReturnStatus.Successful)
            {
                ClientApp.OutputLogMessage("Background Refresh Fail.");
                return;
            }

            ClientApp.OutputLogMessage("Background Update is Done.");

            ClientApp.CopyStoreFile(false);
            ClientApp.CompareData();
            ClientApp.ForeceFromToUpdate();
        }

        /// <summary>
        /// Copies the local logical store into the temp folder with a Foreground_ or Background_
        /// prefix, overwriting any earlier copy. For example, store "C:\S\p.db" becomes "&lt;temp
        /// folder&gt;\Background_p.db". The path is recorded only after a successful copy.
        /// </summary>
        static void CopyStoreFile(bool bForeground)
        {
            Autodesk.Mechatronics.Core.Application mtApp = ClientGlobalData.GetInstance().MtApplicationMgr.ActiveApplication;
            string srcFilePath = "";
            Autodesk.Mechatronics.Core.Automation.MechatronicsAutomationApp.GetLocalLogicalStorePath(mtApp, ref srcFilePath);
            if (string.IsNullOrEmpty(srcFilePath))
            {
                return;
            }

            string newFilePath = string.Empty;
            string strPrefix = bForeground ? "Foreground_" : "Background_";

            try
            {
                newFilePath = Path.Combine(Path.GetTempPath(), strPrefix + Path.GetFileName(srcFilePath));
                File.Copy(srcFilePath,
                    newFilePath,
                    true);

                ClientApp.OutputLogMessage("Copy local store file to " + newFilePath);
            }
            catch
            {
                ClientApp.OutputLogMessage("Copy local store file failed.");
                return;
            }

            if (bForeground)
            {
                _gCompareData.StorePathForeground = newFilePath;
            }
            else
            {
                _gCompareData.StorePathBackground = newFilePath;
            }
        }

        /// <summary>
        /// Compares the background copy against the foreground copy. A pass logs the device and
        /// wire counts. A failure with both difference lists empty is reported as a device count
        /// difference; otherwise each differing device and wire entry is logged.
        /// </summary>
        private static bool CompareData()
        {
            ClientApp.OutputLogMessage("Step: Compare Data and output Result");

            Collection<String> deviceOccurences = new Collection<String>();
            Collection<String> wireFromTo = new Collection<String>();
            int deviceCountTransient = 0;
            int wireCountTransient = 0;

            bool bPass = Autodesk.Mechatronics.Core.Automation.MechatronicsAutomationApp.CompareApp(
                                                      _gCompareData.StorePathBackground,
                                                      _gCompareData.StorePathForeground,
                                                      ref deviceOccurences,
                                                      ref wireFromTo,
                                                      ref deviceCountTransient,
                                                      ref wireCountTransient);

            ClientApp.OutputLogMessage("Compare Result: ");
            if (bPass)
            {
                ClientApp.OutputLogMessage("Pass: No Difference.");
                ClientApp.OutputLogMessage("Device Count: " + deviceCountTransient.ToString());
                ClientApp.OutputLogMessage("Wire Count: " + wireCountTransient.ToString());
                return true;
            }

            // Check for whether device count changed or not
            if (deviceOccurences.Count == 0 && wireFromTo.Count == 0 ) 
            {
                ClientApp.OutputLogMessage("Fail: Device Count is different.");
                return false;
            }

            ClientApp.OutputLogMessage("Fail: Have Difference:");
            foreach (string str in deviceOccurences)
            {
                ClientApp.OutputLogMessage("Device Occur has differnce: " + str);
            }

            ClientApp.OutputLogMessage("////////////////////////");

            foreach (string str in wireFromTo)
            {
                ClientApp.OutputLogMessage("Wire From/To has differnce: " + str);
            }

            return false;
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Inserts a component from the catalog browser and links it to a peer component.
        /// </summary>
        internal class InsertFromCBRunner
        {
            /// <summary>
            /// Peer component to link to; null when the id was not found, which makes Execute do
            /// nothing.
            /// </summary>
            Component m_peerComp;
            /// <summary>
            /// Catalog-browser dialog; kept so its completion handler can be removed when it fires.
            /// </summary>
            ElectroMechanicalDlg m_emxDlg;
            /// <summary>
            /// First valid inserted symbol, found by OnInsertCompComplete and used by
            /// ContinueExecute.
            /// </summary>
            ObjectId m_insertedSymboldId = ObjectId.Null;

            /// <summary>
            /// Looks the peer component up by peer id alone, leaving the local id at its default.
            /// </summary>
            public InsertFromCBRunner(nuint peerId)
            {
                CompositeElementId peerCompId = new CompositeElementId();
                peerCompId.PeerId = peerId;
                m_peerComp = ClientApp.GetComponent(peerCompId);
            }

            /// <summary>
            /// Opens the catalog browser pre-filled from the peer component. The completion handler
            /// is attached before ShowDialog so it is in place when the insertion completes.
            /// </summary>
            public void Execute()
            {
                if (null == m_peerComp)
                    return;

                m_emxDlg = new ElectroMechanicalDlg(populateCatLkupData(m_peerComp));
                m_emxDlg.OnInsertionComplete += new ElectroMechanicalDlg.ElectroMechanicalEventhandler(OnInsertCompComplete);
                m_emxDlg.ShowDialog();
            }

            /// <summary>
            /// Takes the first inserted block reference that is a schematic parent, panel
            /// component, schematic terminal or panel terminal, then queues the command that
            /// continues the insertion. Other block references only mark the insertion invalid, and
            /// non-block ids are ignored. When nothing valid or invalid is found, no message is
            /// shown.
            /// </summary>
            void OnInsertCompComplete(Collection<ObjectId> insertedSymbolIds)
            {
                m_emxDlg.OnInsertionComplete -= new ElectroMechanicalDlg.ElectroMechanicalEventhandler(OnInsertCompComplete);
                m_insertedSymboldId = ObjectId.Null;

                bool hasInvalidSymbol = false;
                foreach (ObjectId symbolId in insertedSymbolIds)
                {
                    if (symbolId.ObjectClass == RXObject.GetClass(typeof(BlockReference)))
                    {
                        AceMgdUtils.EntityType entityType = AceMgdUtils.DwgUtil.GetAceObjectType(symbolId);
                        if (entityType == AceMgdUtils.EntityType.SchematicParent || entityType == AceMgdUtils.EntityType.PanelComponent
                            || entityType == AceMgdUtils.EntityType.SchematicTerminal || entityType == AceMgdUtils.EntityType.PanelTerminal)
                        {
                            m_insertedSymboldId = symbolId;
                        }
                        else
                        {
                            hasInvalidSymbol = true;
                        }

                        // The scan stops at the first valid symbol, so later ids are not examined.
                        if (m_insertedSymboldId.IsValid)
                            break;
                    }
                }

                if (m_insertedSymboldId.IsValid)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("_.AEMTCONTINUECBINSERT\n", true, false, false);
                    return;
                }

                if (hasInvalidSymbol)
                {
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompInvalidToLink);
                }
            }

            /// <summary>
            /// Second half of the insertion: finds the inserted symbol, lets the user choose among
            /// the results, checks linking rules and category, moves a panel-level component out of
            /// the way, adds the design-level component if needed, and links it to the peer. A save
            /// is offered only after a successful link.
            /// </summary>
            public void ContinueExecute()
            {
                Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (null == curDoc)
                    return;

                ComponentFinder finder = ComponentFinderFactory.CreateFinder(m_peerComp);
                if (null == finder)
                    return;

                finder.Find(curDoc.Name, m_insertedSymboldId.Handle.ToString());
                if (!finder.HasValidResult())
                {
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompInvalidToLink);
                    return;
                }

                bool userCancel;
                int index = ClientApp.SelectComponent(finder.CompDataResults, out userCancel);
                if (userCancel)
                    return;

                FinderData finderData = finder.CompDataResults[index];
                FinderDataItem compItem = finderData.CompData;
                FinderDataItem panelItem = finderData.PanelData;
                if (null == compItem || null == compItem.Data)
                {
                    TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompInvalidToLink);
                    return;
                }

                Component localComp = ClientApp.GetComponent(compItem.Data);

                // A component other than the inserted one must not be linked already
                if (compItem.DocName != curDoc.Name
                    || compItem.Data.DocHdl.Handle != OccID.ToHexEntityHandle(m_insertedSymboldId.Handle.ToString()))
                {
                    if (null != localComp && localComp.IsLinked)
                    {
                        TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentAlreadyLinked);
                        return;
                    }
                }

                // On a category mismatch, a local component of a different type from the peer is
                // rejected; otherwise the user must answer Yes to continue.
                if (!m_peerComp.Category.Equals(compItem.Data.GetAttributeValue(ComponentData.CATEGORY) as string, StringComparison.OrdinalIgnoreCase))
                {
                    if (null != localComp && localComp.GetType() != m_peerComp.GetType())
                    {
                        TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtCompLinkInvalidSelection);
                        return;
                    }

                    if ((int)TaskDialogResult.Yes != TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MechatronicsComponentCategoryMismatch))
                        return;
                }

                // Remove the panel level component when it lives in another document
                if (null != panelItem && !compItem.Data.DocHdl.Equals(panelItem.Data.DocHdl))
                {
                    Component panelComp = ClientApp.GetComponent(panelItem.Data);
                    if (null != panelComp && !ClientApp._globalData.MtApplicationMgr.ActiveApplication.RemoveComponent(panelItem.DocName, panelItem.Data))
                        return;
                }

                // The design-level component is added under its document index when it is not in
                // the design yet, then queried back so its local id can be linked.
                if (null == localComp)
                {
                    if (null == compItem.Data.DocHdl
                        || !ClientApp._globalData.MtApplicationMgr.ActiveApplication.AddComponent(compItem.Data.DocHdl.DocIndex.ToString(), compItem.Data))
                        return;

                    localComp = ClientApp.GetComponent(compItem.Data);
                    if (null == localComp)
                        return;
                }

                if (ClientApp._globalData.MtApplicationMgr.ActiveApplication.LinkComponents(localComp.Id.LocalId, m_peerComp.Id.PeerId)
                    && (int)TaskDialogResult.Yes == TaskDialogUtils.ShowTaskDialog(null, TaskDialogUtils.TaskDialogType.MtSaveBeforeLinkingComp))
                {
                    curDoc.SendStringToExecute("_.QSAVE\n", true, false, false);
                }
            }

            /// <summary>
            /// Copies catalog fields from the peer component into lookup data for the catalog
            /// browser. FamilyName and TableName both take the category. Terminals and terminal
            /// accessories set IsTRMS, and cables set IsCable. TextVal lists only the non-empty
            /// descriptions; for example, Description1 "Relay", an empty Description2 and
            /// Description3 "24V" give "DESC1=Relay;DESC3=24V;".
            /// </summary>
            static CatLkupData populateCatLkupData(Component comp)
            {
                CatLkupData lkupData = new CatLkupData();
                lkupData.AssemblyCode = comp.AssemblyCode;
                lkupData.CatalogNum = comp.CatalogNumber;
                lkupData.Mfg = comp.Manufacturer;
                lkupData.FamilyName = lkupData.TableName = comp.Category;

                InstallationLocation location = comp.Location;
                lkupData.Installation = location.InstallationCode;
                lkupData.Location = location.LocationCode;

                if (comp is Terminal || comp is TerminalAccessory)
                {
                    lkupData.IsTRMS = true;
                }
                else if (comp is Cable)
                {
                    lkupData.IsCable = true;
                }

                lkupData.Description1 = comp.Description1;
                lkupData.Description2 = comp.Description2;
                lkupData.Description3 = comp.Description3;

                string textVal = string.Empty;
                if (!string.IsNullOrEmpty(comp.Description1))
                {
                    textVal = string.Format("{0}DESC1={1};", textVal, comp.Description1);
                }
                if (!string.IsNullOrEmpty(comp.Description2))
                {
                    textVal = string.Format("{0}DESC2={1};", textVal, comp.Description2);
                }
                if (!string.IsNullOrEmpty(comp.Description3))
                {
                    textVal = string.Format("{0}DESC3={1};", textVal, comp.Description3);
                }
                lkupData.TextVal = textVal;

                return lkupData;
            }
        }

        /// <summary>
        /// Lisp result type codes and value helpers.
        /// </summary>
        internal class LispUtil
        {
            /// <summary>
            /// Type codes for TypedValue entries in ResultBuffers: RTLB and RTLE open and close a
            /// Lisp list, RTT is true and RTNIL is nil. Within ClientApp the unqualified name
            /// LispUtil binds to this nested class, so UpdateActiveApplication names the namespace
            /// in full to reach the other LispUtil.
            /// </summary>
            public const short RTREAL = 5001;
            public const short RTSHORT = 5003;
            public const short RTSTR = 5005;
            public const short RTENAME = 5006;
            public const short RT3DPOINT = 5009;
            public const short RTLONG = 5010;
            public const short RTLB = 5016;
            public const short RTLE = 5017;
            public const short RTNIL = 5019;
            public const short RTT = 5021;

            /// <summary>
            /// Returns the string only when the entry is typed RTSTR, and null otherwise.
            /// </summary>
            public static string GetValueStr(ref TypedValue val)
            {
                if (val.TypeCode != RTSTR)
                    return null;

                return (string)val.Value;
            }

            /// <summary>
            /// Handles arrive as RTSTR strings; any other type code gives null, which callers treat
            /// as a missing handle.
            /// </summary>
            public static string GetValueHandle(ref TypedValue val)
            {
                if (val.TypeCode != RTSTR)
                    return null;

                return (string)val.Value;
            }
        }

        /// <summary>
        /// Holds the two temp-copy paths; each stays null until CopyStoreFile succeeds for that
        /// mode.
        /// </summary>
        private class CompareStoreData
        {
            public string StorePathForeground;
            public string StorePathBackground;
        }
        #endregion
    }
}
