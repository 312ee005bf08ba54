// Stand-in for the electromechanical core library: the application that holds the current
// design, and the manager that names the active application. Kept in memory.
using System;

namespace Autodesk.Mechatronics.Core
{
    public partial class Application
    {
        private Design _currentDesign = new Design();

        /// <summary>The design of the open project; every application starts with an empty one.</summary>
        public Design CurrentDesign
        {
            get { return _currentDesign; }
            protected set { _currentDesign = value; }
        }

        /// <summary>The id of the electrical project whose design this is.</summary>
        public string LocalProjectId { get; set; }

        public bool LinkComponents(UIntPtr localId, UIntPtr peerId)
        {
            return _currentDesign != null && _currentDesign.Link(localId, peerId);
        }

        public bool UnlinkComponent(UIntPtr localId)
        {
            return _currentDesign != null && _currentDesign.Unlink(localId);
        }
    }

    /// <summary>The application of the electrical side.</summary>
    public partial class ACEApplication : Application
    {
        private bool _offline = true;

        /// <summary>
        /// True while the application works from its local store alone, without the mechanical
        /// peer's project; set by opening that project.
        /// </summary>
        public bool IsOffline()
        {
            return _offline;
        }

        protected void SetOffline(bool offline)
        {
            _offline = offline;
        }
    }

    public partial class ApplicationMgr
    {
        private static readonly ApplicationMgr _instance = new ApplicationMgr();

        public static ApplicationMgr Instance
        {
            get { return _instance; }
        }

        public Application ActiveApplication { get; private set; }

        public void activateApplication(Application application)
        {
            ActiveApplication = application;
        }
    }
}
