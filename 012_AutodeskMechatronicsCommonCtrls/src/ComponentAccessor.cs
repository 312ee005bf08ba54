using Autodesk.Mechatronics.Core;
using System.ComponentModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Holds the neutral, local and peer versions of one component; any of the three may be null.
    /// </summary>
    internal class ComponentAccessor<T> where T : Component
    {
        [DefaultValue(null)]
        public T NeutralComponent;
        [DefaultValue(null)]
        public T LocalComponent;
        [DefaultValue(null)]
        public T PeerComponent;
    }
}
