using Autodesk.Mechatronics.Core;
using System.ComponentModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Holds the neutral, local and peer versions of one component; any of the three may be null.
    /// </summary>
    internal class ComponentAccessor<T> where T : Autodesk.Mechatronics.Core.Component
    {
        [DefaultValue(null)]
        public T NeutralComponent;
        [DefaultValue(null)]
        public T LocalComponent;
        [DefaultValue(null)]
        public T PeerComponent;

        /// <summary>
        /// Looks the element up in the active application's design: its local and peer component
        /// by their ids, the neutral one being the local component when there is one, else the
        /// peer one. Throws when the element has no component of type T.
        /// </summary>
        public void Open(CompositeElementId elementId)
        {
            Design design = ApplicationMgr.Instance.ActiveApplication.CurrentDesign;
            LocalComponent = design.GetLocalComponent(elementId.LocalId) as T;
            PeerComponent = design.GetPeerComponent(elementId.PeerId) as T;
            NeutralComponent = LocalComponent ?? PeerComponent;
            if (NeutralComponent == null)
                throw new System.InvalidOperationException("The element has no component of the type asked for.");
        }
    }
}
