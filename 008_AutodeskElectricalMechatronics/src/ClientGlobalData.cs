/*
 * Lazily created singleton that gives access to the Mechatronics application manager, captured
 * once when the instance is built, and to the Electrical project and navigation managers, which
 * are fetched again on each property read. Two helpers return the active project or its database
 * path.
 */
using System;

namespace Autodesk.Electrical.Mechatronics
{
    public class ClientGlobalData
    {
        private Autodesk.Mechatronics.Core.ApplicationMgr _mtAppMgr;
        private static ClientGlobalData _data;

        private ClientGlobalData()
        {
            _mtAppMgr = Autodesk.Mechatronics.Core.ApplicationMgr.Instance;
        }

        /// <summary>
        /// Builds the instance on the first call; every later call returns that same object.
        /// </summary>
        public static ClientGlobalData GetInstance()
        {
            if (_data == null)
            {
                _data = new ClientGlobalData();
            }
            return _data;
        }

        public Autodesk.Mechatronics.Core.ApplicationMgr MtApplicationMgr
        {
            get { return _mtAppMgr; }
        }

        public Autodesk.Electrical.Project.ProjectManager ClientProjectMgr
        {
            get { return Autodesk.Electrical.Project.ProjectManager.GetInstance(); }
        }

        public Autodesk.Electrical.Project.NavManager ClientNavMgr
        {
            get { return Autodesk.Electrical.Project.NavManager.GetInstance(); }
        }

        public Autodesk.Electrical.Project.Project GetClientActiveProject()
        {
            // Returns null rather than throwing when no project manager is available.
            if (ClientProjectMgr != null)
            {
                return ClientProjectMgr.GetActiveProject();
            }
            return null;
        }

        public String GetClientFullDbPath()
        {
            // Callers get String.Empty, not null, when no project is active.
            Autodesk.Electrical.Project.Project activePj = ClientProjectMgr.GetActiveProject();
            if (activePj != null)
            {
                return activePj.GetDbFullPath();
            }
            return String.Empty;
        }
    }
}
