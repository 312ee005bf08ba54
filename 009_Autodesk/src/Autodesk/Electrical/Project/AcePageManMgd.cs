/*
 * Holds one shared manager object that stores lists of subscribed handlers for project, drawing
 * and add-in notifications, and defines the argument classes those notifications carry. Each
 * event's add and remove accessors merge or strip handlers in a private delegate field. The
 * internal Fire methods invoke that field with the manager as sender, and do nothing while it is
 * null. NotifyAddinPostSync goes the other way: it passes a sync result to the native project
 * manager obtained through Module1. The manager is created on the first GetInstance call, and the
 * same object is returned after that.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Project;

#pragma warning disable 436

namespace Autodesk.Electrical.Project
{
    public partial class ProjectManager
    {
        // Delegates definition
        public delegate void ProjectSetActiveEventHandler(object sender, EventArgs e);
        public delegate void ProjectDeactivatedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// The flag is passed by reference, so every handler in the invocation list sees the value
        /// left by earlier handlers, and the caller reads whatever the last one leaves. A handler
        /// that sets it to true can be reset by a later handler.
        /// </summary>
        public delegate void ProjectEventVetoCheckHandler(ref bool bVeto);
        public delegate void ProjectRemoveDrawingsEventHandler(object sender, RemoveDrawingsEventArgs e);
        public delegate void ProjectDrawingDetailsModifyEventHandler(object sender, DrawingDetailsModifyEventArgs e);
        public delegate void ProjectReplaceDrawingEventHandler(object sender, ReplaceDrawingEventArgs e);
        public delegate void ProjectDrawingActivateEventHandler(object sender, DrawingActivateEventArgs e);
        /// <summary>
        /// Passed by reference so handlers can add file paths to the collection or replace it
        /// outright. A replacement made by one handler is what the next handler and the caller
        /// receive.
        /// </summary>
        public delegate void ProjectAddinQueryEMXFilesEventHandler(ref System.Collections.ObjectModel.Collection<string> emxFiles);
        /// <summary>
        /// Like the veto flag, the result is shared by reference across all subscribed handlers,
        /// and the final value is the one the last handler wrote.
        /// </summary>
        public delegate void ProjectAddinSynchronizeHandler(ref bool syncSucceeded);
        /// <summary>
        /// Handlers get the path and the project directly, with no sender argument.
        /// </summary>
        public delegate void ProjectAddinRelinkProjectHandler(string emxProjectPath, Project aceProject);
        /// <summary>
        /// Same by-reference collection behaviour as the active-project query, but also gives
        /// handlers the project whose files are being collected.
        /// </summary>
        public delegate void ProjectAddinQueryNonActiveProjEMXFilesEventHandler(Project aceProject, ref System.Collections.ObjectModel.Collection<string> emxFiles);

        // Events
        public event ProjectSetActiveEventHandler OnProjectActivated
        {
            add
            {
                // Combining with a null field yields just the new handler. Subscribing the same
                // handler twice puts it in the list twice, so it is then called twice per firing.
                m_pProjectActivatedEvent = (ProjectSetActiveEventHandler)System.Delegate.Combine(m_pProjectActivatedEvent, value);
                // Keeps this instance reachable until the field update has finished; every
                // accessor and several methods below end the same way.
                GC.KeepAlive(this);
            }
            remove
            {
                // Removes the most recent matching entry. When the last handler is removed the
                // field returns to null, which is what the Fire methods test before invoking.
                m_pProjectActivatedEvent = (ProjectSetActiveEventHandler)System.Delegate.Remove(m_pProjectActivatedEvent, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectDeactivatedEventHandler OnProjectDeactivated
        {
            add
            {
                m_pProjectDeactivatedEvent = (ProjectDeactivatedEventHandler)System.Delegate.Combine(m_pProjectDeactivatedEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectDeactivatedEvent = (ProjectDeactivatedEventHandler)System.Delegate.Remove(m_pProjectDeactivatedEvent, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Handlers receive only the veto flag, so none of them can tell which object raised the
        /// check.
        /// </summary>
        public event ProjectEventVetoCheckHandler OnProjectEventVetoCheck
        {
            add
            {
                m_pProjectEventVetoCheck = (ProjectEventVetoCheckHandler)System.Delegate.Combine(m_pProjectEventVetoCheck, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectEventVetoCheck = (ProjectEventVetoCheckHandler)System.Delegate.Remove(m_pProjectEventVetoCheck, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectRemoveDrawingsEventHandler OnProjectRemoveDrawings
        {
            add
            {
                m_pProjectRemoveDrawingsEvent = (ProjectRemoveDrawingsEventHandler)System.Delegate.Combine(m_pProjectRemoveDrawingsEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectRemoveDrawingsEvent = (ProjectRemoveDrawingsEventHandler)System.Delegate.Remove(m_pProjectRemoveDrawingsEvent, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectDrawingDetailsModifyEventHandler OnProjectDrawingDetailsModify
        {
            add
            {
                m_pProjectDrawingDetailsModifyEvent = (ProjectDrawingDetailsModifyEventHandler)System.Delegate.Combine(m_pProjectDrawingDetailsModifyEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectDrawingDetailsModifyEvent = (ProjectDrawingDetailsModifyEventHandler)System.Delegate.Remove(m_pProjectDrawingDetailsModifyEvent, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectReplaceDrawingEventHandler OnProjectReplaceDrawing
        {
            add
            {
                m_pProjectReplaceDrawingEvent = (ProjectReplaceDrawingEventHandler)System.Delegate.Combine(m_pProjectReplaceDrawingEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectReplaceDrawingEvent = (ProjectReplaceDrawingEventHandler)System.Delegate.Remove(m_pProjectReplaceDrawingEvent, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectDrawingActivateEventHandler OnProjectDrawingActivate
        {
            add
            {
                m_pProjectDrawingActivateEvent = (ProjectDrawingActivateEventHandler)System.Delegate.Combine(m_pProjectDrawingActivateEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pProjectDrawingActivateEvent = (ProjectDrawingActivateEventHandler)System.Delegate.Remove(m_pProjectDrawingActivateEvent, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Lets subscribers add the file paths they own when the active project's files are
        /// gathered; see FireOnAddinQueryEMXFiles.
        /// </summary>
        public event ProjectAddinQueryEMXFilesEventHandler OnAddinQueryEMXFiles
        {
            add
            {
                m_pAddinQueryEMXFilesEvent = (ProjectAddinQueryEMXFilesEventHandler)System.Delegate.Combine(m_pAddinQueryEMXFilesEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pAddinQueryEMXFilesEvent = (ProjectAddinQueryEMXFilesEventHandler)System.Delegate.Remove(m_pAddinQueryEMXFilesEvent, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Subscribers report success through the shared by-reference flag rather than a return
        /// value.
        /// </summary>
        public event ProjectAddinSynchronizeHandler OnAddinSynchronize
        {
            add
            {
                m_pAddinSynchronizeEvent = (ProjectAddinSynchronizeHandler)System.Delegate.Combine(m_pAddinSynchronizeEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pAddinSynchronizeEvent = (ProjectAddinSynchronizeHandler)System.Delegate.Remove(m_pAddinSynchronizeEvent, value);
                GC.KeepAlive(this);
            }
        }
        public event ProjectAddinRelinkProjectHandler OnAddinRelinkProject
        {
            add
            {
                m_pAddinRelinkProjectEvent = (ProjectAddinRelinkProjectHandler)System.Delegate.Combine(m_pAddinRelinkProjectEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pAddinRelinkProjectEvent = (ProjectAddinRelinkProjectHandler)System.Delegate.Remove(m_pAddinRelinkProjectEvent, value);
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Counterpart of OnAddinQueryEMXFiles that also names the project being queried.
        /// </summary>
        public event ProjectAddinQueryNonActiveProjEMXFilesEventHandler OnAddinQueryNonActiveProjEMXFiles
        {
            add
            {
                m_pAddinQueryNonActiveProjEMXFilesEvent = (ProjectAddinQueryNonActiveProjEMXFilesEventHandler)System.Delegate.Combine(m_pAddinQueryNonActiveProjEMXFilesEvent, value);
                GC.KeepAlive(this);
            }
            remove
            {
                m_pAddinQueryNonActiveProjEMXFilesEvent = (ProjectAddinQueryNonActiveProjEMXFilesEventHandler)System.Delegate.Remove(m_pAddinQueryNonActiveProjEMXFilesEvent, value);
                GC.KeepAlive(this);
            }
        }

        // The singleton accessor method
        public static ProjectManager GetInstance()
        {
            // The manager is built on the first call only. Later calls, from any caller, return
            // that same object, so all subscriptions land in one set of fields.
            if (null == m_pInstance)
            {
                m_pInstance = new ProjectManager();
            }
            return m_pInstance;
        }

        /// <summary>
        /// Notifies ACE Core that a post EMX sync operation has completed.
        /// </summary>
        /// <param name="bSyncSuccess">Indicates whether the EMX sync operation was successful or not.</param>
        public void NotifyAddinPostSync(bool bSyncSuccess)
        {
            unsafe
            {
                // When Module1 returns no native manager, the notification is silently dropped and
                // the method returns normally.
                AcePrmProjectManager* p = Module1.GetProjectManager();
                if (p != null)
                    Module1.NotifyAddinPostSync(p, bSyncSuccess);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Invokes the whole handler list in subscription order. If a handler throws, the exception
        /// reaches the caller and later handlers are not run.
        /// </summary>
        internal void FireOnProjectActivated(EventArgs e)
        {
            if (null != m_pProjectActivatedEvent)
            {
                m_pProjectActivatedEvent(this, e);
            }
        }
        internal void FireOnProjectDeactivated(EventArgs e)
        {
            if (null != m_pProjectDeactivatedEvent)
            {
                m_pProjectDeactivatedEvent(this, e);
            }
        }
        internal void FireOnProjectRemoveDrawings(RemoveDrawingsEventArgs e)
        {
            if (null != m_pProjectRemoveDrawingsEvent)
            {
                m_pProjectRemoveDrawingsEvent(this, e);
            }
        }
        internal void FireOnProjectDrawingDetailsModify(DrawingDetailsModifyEventArgs e)
        {
            if (null != m_pProjectDrawingDetailsModifyEvent)
            {
                m_pProjectDrawingDetailsModifyEvent(this, e);
            }
        }
        internal void FireOnProjectReplaceDrawing(ReplaceDrawingEventArgs e)
        {
            if (null != m_pProjectReplaceDrawingEvent)
            {
                m_pProjectReplaceDrawingEvent(this, e);
            }
        }
        internal void FireOnProjectDrawingActivate(DrawingActivateEventArgs e)
        {
            if (null != m_pProjectDrawingActivateEvent)
            {
                m_pProjectDrawingActivateEvent(this, e);
            }
        }
        /// <summary>
        /// The collection is passed on by reference, so the caller's variable afterwards refers to
        /// whatever collection the last handler left, possibly a new one. With no subscribers it is
        /// returned unchanged.
        /// </summary>
        internal void FireOnAddinQueryEMXFiles(ref System.Collections.ObjectModel.Collection<string> emxFiles)
        {
            if (null != m_pAddinQueryEMXFilesEvent)
            {
                m_pAddinQueryEMXFilesEvent(ref emxFiles);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Forwards both arguments unchanged to every subscriber. The call has no effect when
        /// nobody has subscribed.
        /// </summary>
        internal void FireOnAddinRelinkProject(string emxProjectPath, Project aceProject)
        {
            if (null != m_pAddinRelinkProjectEvent)
            {
                m_pAddinRelinkProjectEvent(emxProjectPath, aceProject);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Same pattern as FireOnAddinQueryEMXFiles: each handler receives the project and may grow
        /// or replace the caller's collection.
        /// </summary>
        internal void FireOnAddinQueryNonActiveProjEMXFiles(Project aceProject, ref System.Collections.ObjectModel.Collection<string> emxFiles)
        {
            if (null != m_pAddinQueryNonActiveProjEMXFilesEvent)
            {
                m_pAddinQueryNonActiveProjEMXFilesEvent(aceProject, ref emxFiles);
            }
            GC.KeepAlive(this);
        }

        // Disallow the default constructor
        private ProjectManager() { }

        // Declare private members
        private ProjectSetActiveEventHandler                m_pProjectActivatedEvent;
        private ProjectDeactivatedEventHandler              m_pProjectDeactivatedEvent;
        private ProjectEventVetoCheckHandler                m_pProjectEventVetoCheck;
        private ProjectRemoveDrawingsEventHandler           m_pProjectRemoveDrawingsEvent;
        private ProjectDrawingDetailsModifyEventHandler     m_pProjectDrawingDetailsModifyEvent;
        private ProjectReplaceDrawingEventHandler           m_pProjectReplaceDrawingEvent;
        private ProjectDrawingActivateEventHandler          m_pProjectDrawingActivateEvent;
        private ProjectAddinQueryEMXFilesEventHandler       m_pAddinQueryEMXFilesEvent;
        private ProjectAddinSynchronizeHandler              m_pAddinSynchronizeEvent;
        private ProjectAddinRelinkProjectHandler            m_pAddinRelinkProjectEvent;
        private ProjectAddinQueryNonActiveProjEMXFilesEventHandler m_pAddinQueryNonActiveProjEMXFilesEvent;
        /// <summary>
        /// Static, so one manager and one set of handler lists exist per loaded copy of this class.
        /// It stays set for the life of the process once GetInstance has run.
        /// </summary>
        private static ProjectManager m_pInstance;
    }

    /// <summary>
    /// Carries the project name and the drawing paths involved. Both start null until the code that
    /// raises the event assigns them.
    /// </summary>
    public class RemoveDrawingsEventArgs
    {
        private string _project;
        private System.Collections.ObjectModel.Collection<string> _drawings;

        public string Project { get => _project; set => _project = value; }
        public System.Collections.ObjectModel.Collection<string> Drawings { get => _drawings; set => _drawings = value; }
    }

    public class DrawingDetailsModifyEventArgs
    {
        /// <summary>
        /// Sets ReferenceOnly to false explicitly, so a notification counts as a real change unless
        /// the raiser marks it as reference-only.
        /// </summary>
        public DrawingDetailsModifyEventArgs() { _refOnly = false; }

        private string _project;
        private string _drawing;
        private bool _refOnly;

        public string Project { get => _project; set => _project = value; }
        public string Drawing { get => _drawing; set => _drawing = value; }
        public bool ReferenceOnly { get => _refOnly; set => _refOnly = value; }
    }

    /// <summary>
    /// Pairs the drawing being replaced with its replacement inside one project. ReferenceOnly
    /// starts false, as in DrawingDetailsModifyEventArgs.
    /// </summary>
    public class ReplaceDrawingEventArgs
    {
        public ReplaceDrawingEventArgs() { _refOnly = false; }

        private string _project;
        private string _oldDrawing;
        private string _newDrawing;
        private bool _refOnly;
        public string Project { get => _project; set => _project = value; }
        public string OldDrawing { get => _oldDrawing; set => _oldDrawing = value; }
        public string NewDrawing { get => _newDrawing; set => _newDrawing = value; }
        public bool ReferenceOnly { get => _refOnly; set => _refOnly = value; }
    }

    /// <summary>
    /// Names the project and the drawing being activated. Neither property is validated, so
    /// handlers may receive null values.
    /// </summary>
    public class DrawingActivateEventArgs
    {
        private string _project;
        private string _drawing;

        public string Project { get => _project; set => _project = value; }
        public string Drawing { get => _drawing; set => _drawing = value; }
    }
}

#pragma warning restore 436
