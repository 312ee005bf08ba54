using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Autodesk.Electrical.Project
{
    public partial class ProjectManager
    {
        /// <summary>The open streams by which project files are locked, by full path.</summary>
        private readonly Dictionary<string, FileStream> m_lockedFiles =
            new Dictionary<string, FileStream>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The active project (the one AceMgdUtils.ProjectUtil names); null when none is, or its file is missing.</summary>
        public Project GetActiveProject()
        {
            string projectFile = AceMgdUtils.ProjectUtil.GetActiveProjectFileName();
            if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
                return null;
            return new Project(projectFile);
        }

        /// <summary>
        /// Locks the active project's file against writes by others, and adds it to the files
        /// to process; false when there is no active project or its file cannot be written.
        /// </summary>
        public bool LockProjectFiles(ref Collection<string> filesToProcess)
        {
            Project project = GetActiveProject();
            if (project == null)
                return false;

            if (filesToProcess == null)
                filesToProcess = new Collection<string>();

            string projectFile = project.GetProjectID();
            if (!m_lockedFiles.ContainsKey(projectFile))
            {
                try
                {
                    if ((File.GetAttributes(projectFile) & FileAttributes.ReadOnly) != 0)
                        return false;
                    m_lockedFiles.Add(projectFile, new FileStream(projectFile, FileMode.Open, FileAccess.Read, FileShare.Read));
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }

            if (!filesToProcess.Contains(projectFile))
                filesToProcess.Add(projectFile);
            return true;
        }

        /// <summary>Releases the locks of the given files.</summary>
        public void UnlockProjectFiles(Collection<string> filesToCheckin)
        {
            if (filesToCheckin == null)
                return;

            foreach (string file in filesToCheckin)
            {
                FileStream stream;
                if (file != null && m_lockedFiles.TryGetValue(file, out stream))
                {
                    stream.Dispose();
                    m_lockedFiles.Remove(file);
                }
            }
        }

        /// <summary>Hooks the add-in's handler into the native project manager, when there is one.</summary>
        public void HookEMXAddinHandler()
        {
            unsafe
            {
                AcePrmProjectManager* p = Module1.GetProjectManager();
                if (p != null)
                    Module1.hookEMXAddinHandler(p, true);
            }
            GC.KeepAlive(this);
        }

        public void UnhookEMXAddinHandler()
        {
            unsafe
            {
                AcePrmProjectManager* p = Module1.GetProjectManager();
                if (p != null)
                    Module1.hookEMXAddinHandler(p, false);
            }
            GC.KeepAlive(this);
        }
    }
}
