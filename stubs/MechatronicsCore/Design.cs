// Stand-in for the electromechanical core library: the design, its installation/location codes,
// its components on the local (electrical) and peer (mechanical) side, and the wires between them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Autodesk.Mechatronics.Core
{
    /// <summary>
    /// Id of an element on the local side, the peer side, or both once the two are linked. A zero
    /// id means the element has no counterpart on that side.
    /// </summary>
    public partial struct CompositeElementId : IEquatable<CompositeElementId>
    {
        public UIntPtr LocalId { get; set; }
        public UIntPtr PeerId { get; set; }

        public bool IsLinked
        {
            get { return LocalId != UIntPtr.Zero && PeerId != UIntPtr.Zero; }
        }

        public bool IsLocal
        {
            get { return LocalId != UIntPtr.Zero && PeerId == UIntPtr.Zero; }
        }

        public bool IsPeer
        {
            get { return LocalId == UIntPtr.Zero && PeerId != UIntPtr.Zero; }
        }

        public bool Equals(CompositeElementId other)
        {
            return LocalId == other.LocalId && PeerId == other.PeerId;
        }

        public override bool Equals(object obj)
        {
            return obj is CompositeElementId && Equals((CompositeElementId)obj);
        }

        public override int GetHashCode()
        {
            return LocalId.GetHashCode() * 31 + PeerId.GetHashCode();
        }
    }

    public partial class InstallationLocation
    {
        /// <summary>Separates the two codes in a combined installation/location key.</summary>
        public const string InstLocSeparator = "\u0001";

        public string InstallationCode { get; set; }
        public string LocationCode { get; set; }

        public InstallationLocation()
        {
        }

        public InstallationLocation(string installationCode, string locationCode)
        {
            InstallationCode = installationCode;
            LocationCode = locationCode;
        }

        public string Key
        {
            get { return (InstallationCode ?? string.Empty) + InstLocSeparator + (LocationCode ?? string.Empty); }
        }
    }

    /// <summary>
    /// The components and wires of both sides. A local component has a LocalId, a peer component
    /// a PeerId; linking gives both of them the pair of ids.
    /// </summary>
    public partial class Design
    {
        private readonly List<Component> _localComponents = new List<Component>();
        private readonly List<Component> _peerComponents = new List<Component>();
        private readonly List<Connector> _connectors = new List<Connector>();
        private ulong _lastId;

        /// <summary>The distinct installation/location pairs of all components, in order of first use.</summary>
        public Collection<InstallationLocation> Locations
        {
            get
            {
                var locations = new Collection<InstallationLocation>();
                var keys = new HashSet<string>();
                foreach (Component comp in _localComponents.Concat(_peerComponents))
                {
                    InstallationLocation loc = comp.Location ?? new InstallationLocation(string.Empty, string.Empty);
                    if (keys.Add(loc.Key))
                        locations.Add(new InstallationLocation(loc.InstallationCode, loc.LocationCode));
                }
                return locations;
            }
        }

        public IEnumerable<Component> LocalComponents
        {
            get { return _localComponents; }
        }

        public IEnumerable<Component> PeerComponents
        {
            get { return _peerComponents; }
        }

        public IEnumerable<Connector> Connectors
        {
            get { return _connectors; }
        }

        /// <summary>Adds a component to one side and gives it a new id on that side.</summary>
        public CompositeElementId AddComponent(Component component, bool peerSide)
        {
            UIntPtr id = new UIntPtr(++_lastId);
            component.Id = peerSide ? new CompositeElementId { PeerId = id } : new CompositeElementId { LocalId = id };
            (peerSide ? _peerComponents : _localComponents).Add(component);
            return component.Id;
        }

        public bool RemoveComponent(CompositeElementId id)
        {
            Component comp = GetComponent(id);
            if (comp == null)
                return false;
            if (comp.Id.IsLinked)
                Unlink(comp.Id.LocalId);
            _connectors.RemoveAll(c => c.FromComponent == comp || c.ToComponent == comp);
            return _localComponents.Remove(comp) || _peerComponents.Remove(comp);
        }

        /// <summary>Adds a wire between two pins of components of one side.</summary>
        public Connector AddConnector(Connector connector, bool peerSide)
        {
            UIntPtr id = new UIntPtr(++_lastId);
            connector.Id = peerSide ? new CompositeElementId { PeerId = id } : new CompositeElementId { LocalId = id };
            _connectors.Add(connector);
            return connector;
        }

        /// <summary>
        /// The component of the given id: the local one when the id names a local id, else the
        /// peer one; null when there is none.
        /// </summary>
        public Component GetComponent(CompositeElementId id)
        {
            if (id.LocalId != UIntPtr.Zero)
                return _localComponents.FirstOrDefault(c => c.Id.LocalId == id.LocalId);
            if (id.PeerId != UIntPtr.Zero)
                return _peerComponents.FirstOrDefault(c => c.Id.PeerId == id.PeerId);
            return null;
        }

        public Component GetLocalComponent(UIntPtr localId)
        {
            return localId == UIntPtr.Zero ? null : _localComponents.FirstOrDefault(c => c.Id.LocalId == localId);
        }

        public Component GetPeerComponent(UIntPtr peerId)
        {
            return peerId == UIntPtr.Zero ? null : _peerComponents.FirstOrDefault(c => c.Id.PeerId == peerId);
        }

        /// <summary>
        /// The components whose installation/location key (codes joined by InstLocSeparator) is
        /// among the given ones; a linked pair is given once, by its local component.
        /// </summary>
        public Component[] get_ComponentsAtInstLoc(IEnumerable<string> instLocs)
        {
            var keys = new HashSet<string>(instLocs ?? Enumerable.Empty<string>());
            return _localComponents.Concat(_peerComponents.Where(p => !p.Id.IsLinked))
                .Where(c => keys.Contains((c.Location ?? new InstallationLocation()).Key))
                .ToArray();
        }

        /// <summary>The wires of one side that end on the given pin of the given component.</summary>
        public Connector[] GetConnectorsAtPin(Component component, uint pinIndex)
        {
            return _connectors.Where(c => (c.FromComponent == component && c.FromPinIndex == pinIndex)
                || (c.ToComponent == component && c.ToPinIndex == pinIndex)).ToArray();
        }

        public bool Link(UIntPtr localId, UIntPtr peerId)
        {
            Component local = GetLocalComponent(localId);
            Component peer = GetPeerComponent(peerId);
            if (local == null || peer == null || local.Id.IsLinked || peer.Id.IsLinked)
                return false;
            var id = new CompositeElementId { LocalId = localId, PeerId = peerId };
            local.Id = id;
            peer.Id = id;
            return true;
        }

        public bool Unlink(UIntPtr localId)
        {
            Component local = GetLocalComponent(localId);
            if (local == null || !local.Id.IsLinked)
                return false;
            Component peer = GetPeerComponent(local.Id.PeerId);
            if (peer != null)
                peer.Id = new CompositeElementId { PeerId = peer.Id.PeerId };
            local.Id = new CompositeElementId { LocalId = localId };
            return true;
        }
    }
}
