/*
 * Registers AutoCAD commands in the AceMechatronicsCommands group that link the active Electrical
 * project to a Mechatronics project and start data refresh, sync or compare work. AEINVLINKSETUP
 * is the main flow. It runs a veto check and locks the project files. If the project has no link
 * yet, it shows the setup dialog and, once a link exists, the properties dialog and a
 * notification. If a link exists, it opens the properties window filled with either the live
 * Mechatronics project or the stored paths. A successful link or relink forces a share sync, and
 * the files locked at the start are unlocked at the end. The other commands pass requests straight
 * to EMXDataCmdManager or ClientApp.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;

using Autodesk.Mechatronics.Core;


namespace Autodesk.Electrical.Mechatronics
{
    public class Commands
    {
        /// <summary>
        /// Message name sent through NativeMethods.sendAceDAPDataWithoutAttribute after a new
        /// link's properties dialog closes, whatever the user did in it.
        /// </summary>
        private const string EMXLINKWAYPOINT = "EMXLinkCreated";

        /// <summary>
        /// Transparent lets the command run while another command is active.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEINVLINKSETUP", "AEINVLINKSETUP",
                                           Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void InventorLinkSetup()
        {
            bool vetoed = false;
            // A handler can set vetoed to true, which ends the command before any files are locked
            // or dialogs are shown.
            ClientApp.OnBackgroundVetoCheck(ref vetoed);
            if (vetoed)
            {
                return;
            }
            Autodesk.Electrical.Project.ProjectManager pMgr = ClientGlobalData.GetInstance().ClientProjectMgr;
            if (pMgr != null)
            {
                Autodesk.Electrical.Project.Project activePj = pMgr.GetActiveProject();
                if (activePj != null)
                {
                    //Lock again before relink, because user may unlock the project at the dialog.
                    Collection<String> lockedProjectFiles = new Collection<String>();
                    // The call fills this collection, and the same collection goes to
                    // UnlockProjectFiles at the end, so only the files locked here are released.
                    ClientApp.LockProjectFiles(ref lockedProjectFiles);

                    String mtLinkFile = String.Empty;
                    String mtProjectGuid = String.Empty;
                    // A failed read or an empty link file both count as "not linked yet" and
                    // lead to the setup dialog.
                    if (!activePj.GetProjectData(ref mtLinkFile, ref mtProjectGuid, false) ||
                        String.IsNullOrEmpty(mtLinkFile))
                    {
                        //for the project is not linked yet,  try relink
                        var result = Autodesk.Electrical.Mechatronics.UIUtils.ShowModalDialog(new ProjectSetupWindow() { ACEProject = activePj });
                        // Only a true result goes on to the link properties and the forced sync;
                        // any other result skips straight to unlocking.
                        if (result == true)
                        {
                            //prompt to link project props
                            mtLinkFile = String.Empty;
                            // Both values are cleared and read again because the setup dialog may
                            // have written the link. If the link is still empty, the properties
                            // dialog and the notification are skipped but the sync still runs.
                            mtProjectGuid = String.Empty;
                            if (activePj.GetProjectData(ref mtLinkFile, ref mtProjectGuid, false) &&
                                !String.IsNullOrEmpty(mtLinkFile))
                            {
                                // get MT link details
                                using (ACEApplication mtApp = ClientApp.GetMtProject(mtLinkFile))
                                {
                                    // The window gets the Mechatronics application opened from the
                                    // new link file, and the using block disposes it after the
                                    // dialog and notification.
                                    ProjectPropertiesWindow window = new ProjectPropertiesWindow();
                                    window.ACEProject = activePj;
                                    window.MtApp = mtApp;

                                    // send message to record link has been created in regardless of what user does is in the link window 
                                    // so startuptask of inventor can re-record jobnumber.
                                    Autodesk.Electrical.Mechatronics.UIUtils.ShowModalDialog(window);

                                    NativeMethods.sendAceDAPDataWithoutAttribute(EMXLINKWAYPOINT);
                                }
                            }
                            // force sync
                            ClientApp.EnterAceProjectEnvironment(EMXDataUpdateCommandType.SHARESYNC);
                        }
                    }
                    else
                    {
                        //Project props
                        ProjectPropertiesWindow window = new ProjectPropertiesWindow();
                        window.ACEProject = activePj;

                        // The link file opened here is checked against the stored project GUID;
                        // the details are shown only when they match and the client is not
                        // offline.
                        using (ACEApplication mtApp = ClientApp.GetMtProject(mtLinkFile))
                        {
                            // user creates a new project mapping -> prompt project props
                            if (ClientApp.IsMatchingMtApp(mtApp, mtProjectGuid) &&
                                !ClientApp.IsOffline())
                            {
                                // Copies the current Electrical project details into the matched
                                // Mechatronics project before the window is shown.
                                ClientApp.UpdateMtProjectDetails(mtApp, activePj);

                                // -1 means no setting was read; the ACE value stays -1 when
                                // ApplicationMgr has no active application.
                                int ace_syncSetting = -1;
                                int mt_syncSetting = -1;

                                if (Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication != null)
                                {
                                    ace_syncSetting = Autodesk.Mechatronics.Core.ApplicationMgr.Instance.ActiveApplication.GetSyncSetting();
                                }
                                mt_syncSetting = mtApp.GetSyncSetting();

                                // Example: ACE setting 1 and Mechatronics setting 2 mark the
                                // window as out of sync; with the ACE value still -1, no
                                // comparison is made and the window keeps its own default.
                                if (ace_syncSetting != -1 && mt_syncSetting != ace_syncSetting)
                                {
                                    window.IsSyncSettingInSync = false;
                                }

                                window.MtApp = mtApp;
                            }
                            else
                            {
                                // user deletes the project in MT or deletes project folder -> set the original/new project path in message windows.
                                window.MtProjectPath = Path.GetDirectoryName(mtLinkFile);
                                // For a link file such as "C:\P\a.ipj" the window shows the path
                                // "C:\P" and the name "a.ipj".
                                window.MtProjectName = Path.GetFileName(mtLinkFile);
                                
                                // The project ID is treated here as a file path; an empty ID
                                // leaves the ACE path fields unset.
                                String aceProjFile = activePj.GetProjectID();
                                if (!String.IsNullOrEmpty(aceProjFile))
                                {
                                    window.AceProjectPath = Path.GetDirectoryName(aceProjFile);
                                    window.AceProjectName = Path.GetFileName(aceProjFile);
                                }
                            }

                        }
                        // Shown in both the matching and the non-matching case, once the using
                        // block has ended.
                        Autodesk.Electrical.Mechatronics.UIUtils.ShowModalDialog(window);

                        // The window reports whether the relink worked; only then is a share sync
                        // forced.
                        if (window.IsSucceedRelink)
                        {
                            // force sync
                            ClientApp.EnterAceProjectEnvironment(EMXDataUpdateCommandType.SHARESYNC);
                        }
                    }

                    // Releases exactly the files recorded by LockProjectFiles at the start of this
                    // branch.
                    ClientApp.UnlockProjectFiles(lockedProjectFiles);
                }                   
            }
        }

        /// <summary>
        /// Queues a local refresh whose running mode comes from the current setting, with no
        /// callback.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEMTRELOAD", "AEMTRELOAD",
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void ReloadMT()
        {
            // call MT reload to update latest data in Ace to the Mechatronics cache            
            EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.LOCALREFRESH, EMXCommandRunningMode.BySetting, null, true);
        }


        /// <summary>
        /// Does nothing unless EMXDataCmdManager reports asynchronous mode; in that mode the local
        /// refresh runs through the client call that shows progress UI.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEMTRELOADA", "AEMTRELOADA",
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void ReloadMTWithAnimation()
        {
            if (EMXDataCmdManager.IsAsyc())
            {
                ClientApp.CallEMXUpdateCommandWithUI(EMXDataUpdateCommandType.LOCALREFRESH);
            }
        }

        /// <summary>
        /// Same request path as AEMTRELOAD but for a share sync, with the running mode again taken
        /// from the setting.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod( "AceMechatronicsCommands", "AEMTSYNC", "AEMTSYNC",
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void SyncMT()
        {
            EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.SHARESYNC, EMXCommandRunningMode.BySetting, null, true);
        }

        /// <summary>
        /// Unlike AEMTSYNC, this forces synchronous running and passes ClientApp.SyncStatusForAddin
        /// as the callback.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEMTSYNCFG", "AEMTSYNCFG",
                                               Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                               Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void SyncMTFG()
        {
            //this method is called in full ace environment sometime after the
            //main ace document has been saved. It either executes sync or refresh service in
            //the foreground
            EMXDataCmdManager.SendCommandToExecute(EMXDataUpdateCommandType.SHARESYNC, EMXCommandRunningMode.ForceSynchronous, 
                ClientApp.SyncStatusForAddin, true);
        }

        //To be called to continue insert from component browser. 
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEMTCONTINUECBINSERT", "AEMTCONTINUECBINSERT",
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void ContinueCBInsert()
        {
            // Hands control back to ClientApp so an insert started from the component browser can
            // go on.
            ClientApp.ContinueInsertFromCB();

        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("AceMechatronicsCommands", "AEEMXDATAUPDATECOMPARE", "AEEMXDATAUPDATECOMPARE",
                                                Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory |
                                                Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void CompareForegroundBackgroudData()
        {
            // Only delegates; the comparison of foreground and background data is done inside
            // ClientApp.
            ClientApp.CompareForeBackgroundData();
        }
    }
}
