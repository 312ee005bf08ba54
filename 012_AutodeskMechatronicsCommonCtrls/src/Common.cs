/*
 * Defines an immutable pair of pointer-sized ids and a set of EventArgs classes for control
 * events. They carry item ids, installation and location strings, surf tag data, connector
 * insertion options, per-item differences and browser width changes. Some values are fixed by the
 * constructor and read-only, while settable properties let event handlers write results back into
 * the same args object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Autodesk.Mechatronics.CommonCtrls
{ 
    /// <summary>
    /// Structs to store item id pair
    /// </summary>
    public struct IdPair
    {
        /// <summary>
        /// Both ids are set only in the constructor and have no setters, so an IdPair never changes
        /// after creation; default(IdPair) has both ids zero.
        /// </summary>
        private System.UIntPtr _localId;
        private System.UIntPtr _peerId;

        /// <summary>
        /// As a struct with default value equality, two IdPairs are equal when both ids match,
        /// which is what makes it usable as a dictionary key.
        /// </summary>
        public IdPair(System.UIntPtr localId, System.UIntPtr peerId)
        {
            _localId = localId;
            _peerId = peerId;
        }

        public UIntPtr LocalId
        {
            get
            {
                return this._localId;
            }
        }

        public UIntPtr PeerId
        {
            get
            {
                return this._peerId;
            }
        }
    }

    /// <summary>
    /// EventsArgs carrying a local and a peer item id
    /// </summary>
    public class ComponentEventArgs : EventArgs
    {
        #region Data Members

        /// <summary>
        /// The ids are wrapped in an IdPair and the two properties below read through it, so the
        /// args object is read-only once built.
        /// </summary>
        private IdPair _idPair;

        #endregion //Data Members

        #region Public Methods

        public ComponentEventArgs(System.UIntPtr localId, System.UIntPtr peerId)
        {
            _idPair = new IdPair(localId , peerId);
        }

        #endregion //Public Methods

        #region Properties

        public System.UIntPtr LocalId
        {
            get
            {
                return this._idPair.LocalId;
            }
        }

        public System.UIntPtr PeerId
        {
            get
            {
                return this._idPair.PeerId;
            }
        }

        #endregion //Potperties 
    }

    public class SurfEventArgs : EventArgs
    {
        #region Public Methods

        /// <summary>
        /// The parameter order (tag number first) differs from the assignment order; callers must
        /// pass arguments in parameter order. SurfType is an int that is stored without being
        /// checked or interpreted.
        /// </summary>
        public SurfEventArgs(string tagNumber, string installation, string location, int surftype)
        {
            this.Installation = installation;
            this.Location = location;
            this.TagNumber = tagNumber;
            this.SurfType = surftype;
        }

        #endregion

        #region Properties

        public string TagNumber
        {
            get;
            private set;
        }

        public string Installation
        {
            get;
            private set;
        }

        public string Location
        {
            get;
            private set;
        }

        public int SurfType
        {
            get;
            private set;
        }
        #endregion //Potperties 
    }

    // Event arg carrying an installation and a location
    public class InstallationLocationEventArgs : EventArgs
    {
        #region Data Members

        private string _installation;
        private string _location;

        #endregion //Data Members

        #region Public Methods

        /// <summary>
        /// Installation and location are fixed here, while IsInstallationSelected stays writable
        /// and starts false until a handler or sender sets it.
        /// </summary>
        public InstallationLocationEventArgs(string installation, string location)
        {
            _installation = installation;
            _location = location;
        }

        #endregion //Public Methods

        #region Properties

        public string Installation
        {
            get
            {
                return this._installation;
            }
        }

        public string Location
        {
            get
            {
                return this._location;
            }
        }

        public bool IsInstallationSelected { get; set; }

        #endregion //Potperties 
    }

    public class InsertConnectorEventArgs : EventArgs
    {
        #region Public Methods

        public InsertConnectorEventArgs(bool instLocNodeSelection)
        {
            this.IsInstLocNodeSelection = instLocNodeSelection;
        }

        #endregion

        #region Properties

        /// <summary>
        /// DefaultValue attributes give no initial value, so Installation, Location and Tag all
        /// start null until someone assigns them, including Tag despite its "" attribute.
        /// </summary>
        [System.ComponentModel.DefaultValue(null)]
        public string Installation { get; set; }

        [System.ComponentModel.DefaultValue(null)]
        public string Location { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Tag { get; set; }

        /// <summary>
        /// The node-selection flag is set only through the constructor, unlike the three string
        /// properties above.
        /// </summary>
        public bool IsInstLocNodeSelection { get; private set; }

        #endregion //Potperties 
    }

    // Event arg for differences
    public class DiffElementsEventArgs<T> : EventArgs
    {
        #region Properties

        // A dictionary to keep differences diff info for each item
        public Dictionary<IdPair, T> ElementDiffInfos { get; set; }

        #endregion
    }

    /// <summary>
    /// EventsArgs for browser width changing event 
    /// </summary>
    public class BrowserWidthChangingEventArgs : EventArgs
    {
        #region Data Members

        /// <summary>
        /// WidthToChange is the requested width and is fixed at construction; WidthChanged and
        /// Ignored start at 0 and false and stay writable so handlers can report back.
        /// </summary>
        private int _widthToChange;
        private int _widthChanged;
        private bool _ignored;

        #endregion //Data Members

        #region Public Methods

        public BrowserWidthChangingEventArgs(int widthToChange)
        {
            this._widthToChange = widthToChange;
        }

        #endregion //Public Methods

        #region Properties

        public int WidthToChange
        {
            get
            {
                return this._widthToChange;
            }
        }

        public int WidthChanged
        {
            get
            {
                return this._widthChanged;
            }
            set
            {
                this._widthChanged = value;
            }
        }

        /// <summary>
        /// The attribute matches the field's default of false; it does not initialize anything
        /// itself.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool Ignored
        {
            get
            {
                return this._ignored;
            }
            set
            {
                this._ignored = value;
            }
        }

        #endregion //Potperties 
    }
}
