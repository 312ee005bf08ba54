/*
 * Implements the AECOPYPROJECT command. It shows the copy-project dialog, saves any modified open
 * drawings that belong to the source project, and then queues a LISP call that performs the copy.
 * CopyProject reads the source path, target path and template choice from the dialog and records a
 * usage waypoint. It builds the LISP call only when SaveDocsInProject reports that the source
 * project file exists. SaveDocsInProject asks LISP for the project's drawing list, makes each
 * matching writable drawing active to read its DBMOD and save it, and then restores the drawing
 * that was active at the start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ACE.LispUtil;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

#pragma warning disable CS1591

namespace Autodesk.Electrical.Project
{
    public class Commands
    {
        /// <summary>
        /// The Session flag runs the command in application context, which is what lets
        /// SaveDocsInProject switch the active document while the command runs.
        /// </summary>
        [CommandMethod("AceProjectCommands", "AECOPYPROJECT", "AECOPYPROJECT", CommandFlags.Session)]
        public void CopyProject()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (null != doc)
            {
                CopyProjectDialog copyProjectDlg = new CopyProjectDialog();
                copyProjectDlg.SetParentWindow(Application.MainWindow.Handle);
                copyProjectDlg.ShowDialog();

                // DialogResult is a nullable bool, and GetValueOrDefault treats a null result from
                // a dialog closed without OK as false.
                if (copyProjectDlg.DialogResult.GetValueOrDefault())
                {
                    string existingProjectPath = copyProjectDlg.ExistingProjectPath;
                    string newProjectPath = copyProjectDlg.NewProjectPath;
                    bool useExistingProjectAsTemplate = copyProjectDlg.UseSelectedProjectAsTemplate;

                    // NewProjectPath is recomputed from the view model on each read, and it is
                    // null when the combined target path fails validation.
                    if (null != copyProjectDlg.NewProjectPath)
                    {
                        Util.sendCopyProjectDialogWaypoint(useExistingProjectAsTemplate);

                        // Modified project drawings are saved before the copy. A false result
                        // means the source project file is missing, and then nothing is queued.
                        if (SaveDocsInProject(existingProjectPath) && null != doc.Editor)
                        {
                            // The paths go inside LISP string literals, where a backslash escapes,
                            // so each one is doubled: C:\P\A.wdp becomes C:\\P\\A.wdp.
                            existingProjectPath = existingProjectPath.Replace("\\", "\\\\");
                            newProjectPath = newProjectPath.Replace("\\", "\\\\");

                            //strParam is the function parameters. \"{0}\" is replacement for existingProjectPath, \"{1}\" is replacement for newProjectPath. \"{2}\" is replacement for useExistingProjectAsTemplate. \"{3}\" is replacement for "set" variable - useSelectedProjectAsTemplate.
                            string strParam = "(wd_cpyprj_execute (list \"{0}\" \"{1}\" nil nil nil nil nil nil nil) {2} {3})\n";

                            string useExistingProjectAsTemplateEnum;
                            string setUseSelectedProjectAsTemplate;
                            // The last two arguments are opposites. With the template option on,
                            // {2} is nil and {3} is 1, ending the call with nil 1. With it off
                            // they swap to 1 nil.
                            if (useExistingProjectAsTemplate)
                            {
                                useExistingProjectAsTemplateEnum = "nil" ;
                                setUseSelectedProjectAsTemplate = "1" ;
                            }
                            else
                            {
                                useExistingProjectAsTemplateEnum = "1" ;
                                setUseSelectedProjectAsTemplate = "nil" ;
                            }

                            strParam = String.Format(strParam, existingProjectPath, newProjectPath, useExistingProjectAsTemplateEnum, setUseSelectedProjectAsTemplate);
                            // The expression is queued to the document's command line rather than
                            // run at once. The trailing newline submits it, and echo is off.
                            doc.SendStringToExecute(strParam, true, false, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the read-only attribute of the file on disk named by the document. Drawings that
        /// report read-only are skipped when saving.
        /// </summary>
        private bool IsReadOnly(Document doc)
        {
            FileInfo info = new FileInfo(doc.Name);
            return info.IsReadOnly;
        }

        /// <summary>
        /// Returns true whenever the project file exists, whether or not any drawing needed saving.
        /// Returns false for a null, empty or missing path.
        /// </summary>
        private bool SaveDocsInProject(string projfilepath)
        {
            // Some validations before invoking C# code
            if (!string.IsNullOrEmpty(projfilepath) && File.Exists(projfilepath))
            {
                // Result Buffer approach to invoke lisp function
                // This is faster than invoking the lisp function as a string
                ResultBuffer rb = new ResultBuffer();
                rb.Add(new TypedValue((int)LispDataType.Text, "wd_wdp_get_proj_file_lsts"));
                rb.Add(new TypedValue((int)LispDataType.Text, projfilepath));

                // Invoke calls the LISP function named by the first value, passing the remaining
                // values as its arguments.
                ResultBuffer out_rb = Application.Invoke(rb);
               
                // The string list at position 4 of the result is used as the set of project
                // drawing file names matched against open documents.
                List<string> ProjFiles = ResultBufferHelper.GetStringListAtIndex(out_rb, 4);

                if (Application.DocumentManager.GetEnumerator() is System.Collections.IEnumerator dwgs)
                {
                    Document CurDwg = Application.DocumentManager.MdiActiveDocument;
                    while (dwgs.MoveNext())
                    {
                        if (dwgs.Current is Document dwg && null != dwg && !IsReadOnly(dwg))
                        {
                            // Contains is case-sensitive, so the upper-cased name matches only
                            // list entries that are also upper case.
                            string dwgname = dwg.Database.Filename.ToUpper();
                            if (ProjFiles.Contains(dwgname))
                            {
                                // DBMOD is read through the application, which reports the active
                                // document's value, so the drawing must be made active first.
                                if (Application.DocumentManager.MdiActiveDocument != dwg)
                                {
                                    Application.DocumentManager.MdiActiveDocument = dwg;
                                }

                                using (dwg.LockDocument())
                                {
                                    // A nonzero DBMOD means unsaved changes, so unmodified
                                    // drawings are not rewritten. The save keeps the same file
                                    // name, asks for a backup of the previous file and writes the
                                    // current DWG format.
                                    short db_mod = (short)Application.GetSystemVariable("DBMOD");
                                    if (db_mod != 0)
                                        dwg.Database.SaveAs(dwg.Database.Filename, true, DwgVersion.Current, dwg.Database.SecurityParameters);
                                }
                            }
                        }
                    }
                    if (Application.DocumentManager.MdiActiveDocument != CurDwg)
                        Application.DocumentManager.MdiActiveDocument = CurDwg;
                }

                return true;
            }
            return false;
        }
    }
}
