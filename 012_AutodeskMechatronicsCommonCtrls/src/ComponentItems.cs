using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// A tree item below a component: one of its pins or terminal levels, by its index on the
    /// component and on the linked peer component.
    /// </summary>
    internal abstract class ComponentSubItem : BrowserTreeItemData
    {
        protected CompositeElementId _elementId;
        private uint _index;

        protected ComponentSubItem(CompositeElementId elementId)
        {
            _elementId = elementId;
        }

        /// <summary>The index on the component; setting it updates the description.</summary>
        public uint Index
        {
            get { return _index; }
            set
            {
                _index = value;
                UpdateCachedDescription();
            }
        }

        /// <summary>The index of the same sub element on the linked peer component.</summary>
        public uint PeerIndex { get; set; }

        protected abstract bool IsLinkModified { get; }

        /// <summary>True when the sub element differs from its peer on a linked component.</summary>
        public bool IsModified
        {
            get { return IsLinkModified; }
        }

        public override ImageSource StateImageSource
        {
            get { return Util.GetStateImageSource(_elementId, IsLinkModified); }
        }

        protected override bool CanSortChildren
        {
            get { return false; }
        }

        /// <summary>
        /// The wires on a pin: those of the component (local, or peer when it has no local side)
        /// at pinIndex, and, for a linked component, those of the peer component at peerPinIndex.
        /// A local wire and a peer wire that join the same linked components are compared with
        /// each other. A wire already in localWireConnIds or peerWireConnIds is left out, and each
        /// wire given is added to its set. Null when the pin has no wires.
        /// </summary>
        protected ObservableCollectionEx<WireConnection> GetWireConnectionsFromPin(uint pinIndex, uint? peerPinIndex,
            HashSet<CompositeElementId> localWireConnIds, HashSet<CompositeElementId> peerWireConnIds)
        {
            ComponentAccessor<Component> compAccessor = new ComponentAccessor<Component>();
            compAccessor.Open(_elementId);
            Design design = ApplicationMgr.Instance.ActiveApplication.CurrentDesign;

            bool neutralIsLocal = compAccessor.LocalComponent != null;
            var neutralWires = new List<Connector>();
            foreach (Connector wire in design.GetConnectorsAtPin(compAccessor.NeutralComponent, pinIndex))
            {
                if ((neutralIsLocal ? localWireConnIds : peerWireConnIds).Add(wire.Id))
                    neutralWires.Add(wire);
            }

            var peerWires = new List<Connector>();
            if (neutralIsLocal && peerPinIndex.HasValue && compAccessor.PeerComponent != null)
            {
                foreach (Connector wire in design.GetConnectorsAtPin(compAccessor.PeerComponent, peerPinIndex.Value))
                {
                    if (peerWireConnIds.Add(wire.Id))
                        peerWires.Add(wire);
                }
            }

            var conns = new ObservableCollectionEx<WireConnection>();
            var peerRows = new List<KeyValuePair<Connector, WireConnection>>();
            foreach (Connector wire in peerWires)
                peerRows.Add(new KeyValuePair<Connector, WireConnection>(wire, new WireConnection(wire)));

            foreach (Connector wire in neutralWires)
            {
                WireConnection row = new WireConnection(wire);
                conns.Add(row);
                for (int i = 0; i < peerRows.Count; ++i)
                {
                    BaseWirePair pair = new BaseWirePair(wire, peerRows[i].Key, false, Util.IsSameLinkedEnds(wire, peerRows[i].Key));
                    if (pair.ConnectedCompsMatched || pair.ConnectedCompsSwapped)
                    {
                        row.CompareWith(peerRows[i].Value);
                        conns.Add(peerRows[i].Value);
                        peerRows.RemoveAt(i);
                        if (row.HasDiffPropsToExchange)
                            conns.HasDifferences = true;
                        break;
                    }
                }
            }
            foreach (KeyValuePair<Connector, WireConnection> peerRow in peerRows)
                conns.Add(peerRow.Value);

            return conns.Count > 0 ? conns : null;
        }
    }

    /// <summary>
    /// A component in the tree: local only, peer only, or a linked pair, with its pins (or, for a
    /// terminal, its levels) below it.
    /// </summary>
    internal class ComponentItem : BrowserTreeItemData
    {
        protected CompositeElementId _elementId;

        /// <summary>Makes the item of the component's kind, with its sub items.</summary>
        public static ComponentItem CreateInstance(Component component)
        {
            ComponentItem item;
            if (component is Terminal)
                item = new TerminalItem(component.Id);
            else if (component is TerminalAccessory)
                item = new TerminalAccessoryItem(component.Id);
            else if (component is Cable)
                item = new CableItem(component.Id);
            else
                item = new ComponentItem(component.Id);

            item.CreateSubItems(component);
            item.UpdateCachedDescription();
            return item;
        }

        protected ComponentItem(CompositeElementId elementId)
        {
            _elementId = elementId;
        }

        public CompositeElementId ElementId
        {
            get { return _elementId; }
        }

        /// <summary>The link state of the component, as the component filter names it.</summary>
        public CompState State
        {
            get
            {
                if (_elementId.IsLinked)
                    return IsLinkModified ? CompState.LinkedModified : CompState.Linked;
                return _elementId.IsPeer ? CompState.PeerOnly : CompState.LocalOnly;
            }
        }

        /// <summary>
        /// The display name, sorted first by the kind of item and then by the name; a component
        /// without a name shows the undefined marker.
        /// </summary>
        public override ItemDescription Description
        {
            get
            {
                try
                {
                    ComponentAccessor<Component> compAccessor = new ComponentAccessor<Component>();
                    compAccessor.Open(_elementId);
                    return new ItemDescription(DisplayName(compAccessor.NeutralComponent), SortOrders(compAccessor.NeutralComponent));
                }
                catch (System.Exception)
                {
                }
                return new ItemDescription(string.Empty, null);
            }
        }

        public override string ToolTipText
        {
            get { return CachedDescription == null ? null : CachedDescription.ToString(); }
        }

        public override string ContextMenuKey
        {
            get { return "ComponentContextMenu"; }
        }

        public override ImageSource StateImageSource
        {
            get { return Util.GetStateImageSource(_elementId, IsLinkModified); }
        }

        /// <summary>
        /// True for a linked pair whose sides differ in a property that can be taken over, or in
        /// one of their pins or levels.
        /// </summary>
        public bool IsLinkModified
        {
            get
            {
                if (!_elementId.IsLinked)
                    return false;
                ObservableCollectionEx<ComponentDetail> details = GetComponentDetails();
                if (details != null && details.HasDifferences)
                    return true;
                foreach (BrowserTreeItemData child in Children)
                {
                    ComponentSubItem subItem = child as ComponentSubItem;
                    if (subItem != null && subItem.IsModified)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The detail rows: the local component's, then the peer component's, the two compared
        /// when the component is linked.
        /// </summary>
        public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            try
            {
                ComponentAccessor<Component> compAccessor = new ComponentAccessor<Component>();
                compAccessor.Open(_elementId);
                var details = new ObservableCollectionEx<ComponentDetail>();
                ComponentDetail local = null;
                if (compAccessor.LocalComponent != null)
                {
                    local = new ComponentDetail(compAccessor.LocalComponent, new CompositeElementId { LocalId = _elementId.LocalId });
                    details.Add(local);
                }
                if (compAccessor.PeerComponent != null)
                {
                    ComponentDetail peer = new ComponentDetail(compAccessor.PeerComponent, new CompositeElementId { PeerId = _elementId.PeerId });
                    details.Add(peer);
                    if (local != null)
                    {
                        local.CompareWith(peer);
                        details.HasDifferences = local.HasDiffPropsToExchange;
                    }
                }
                return details;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        protected virtual string DisplayName(Component component)
        {
            string name = !string.IsNullOrEmpty(component.OverriddenName) ? component.OverriddenName : component.Name;
            return string.IsNullOrEmpty(name) ? Util.UndefinedMarker : AcTextBlock.ConvertToWellFormedAcText(name);
        }

        protected virtual List<object> SortOrders(Component component)
        {
            return new List<object>() { ItemSortOrder.Component };
        }

        /// <summary>One pin item for each pin of the component.</summary>
        protected virtual void CreateSubItems(Component component)
        {
            for (uint i = 0; i < component.PinCount; ++i)
            {
                PinItem pin = PinItem.CreateInstance(_elementId);
                pin.Parent = this;
                pin.Index = i;
                pin.PeerIndex = i;
                Children.Add(pin);
            }
        }
    }

    /// <summary>A terminal: named by its strip and first level number, with its levels below it.</summary>
    internal class TerminalItem : ComponentItem
    {
        public TerminalItem(CompositeElementId elementId)
            : base(elementId)
        {
        }

        /// <summary>"strip: number"; sorted as a terminal, then by strip, then naturally by number.</summary>
        protected override string DisplayName(Component component)
        {
            Terminal terminal = (Terminal)component;
            string strip = string.IsNullOrEmpty(terminal.TagStrip) ? Util.UndefinedMarker : AcTextBlock.ConvertToWellFormedAcText(terminal.TagStrip);
            string number = terminal.LevelCount > 0 ? terminal.get_LevelAt(0).Number : null;
            return string.Concat(strip, _colonMarker, string.IsNullOrEmpty(number) ? Util.UndefinedMarker : AcTextBlock.ConvertToWellFormedAcText(number));
        }

        protected override List<object> SortOrders(Component component)
        {
            return new List<object>() { ItemSortOrder.Terminal, ((Terminal)component).TagStrip ?? string.Empty };
        }

        /// <summary>One level item for each level of the terminal.</summary>
        protected override void CreateSubItems(Component component)
        {
            Terminal terminal = (Terminal)component;
            for (uint i = 0; i < terminal.LevelCount; ++i)
            {
                TerminalLevelItem level = TerminalLevelItem.CreateInstance(_elementId);
                level.Parent = this;
                level.Index = i;
                level.PeerIndex = i;
                Children.Add(level);
            }
        }
    }

    /// <summary>A terminal accessory, sorted after terminals and by its strip.</summary>
    internal class TerminalAccessoryItem : ComponentItem
    {
        public TerminalAccessoryItem(CompositeElementId elementId)
            : base(elementId)
        {
        }

        protected override List<object> SortOrders(Component component)
        {
            return new List<object>() { ItemSortOrder.TerminalAccessory, ((TerminalAccessory)component).TagStrip ?? string.Empty };
        }
    }

    /// <summary>A cable, sorted after the other components.</summary>
    internal class CableItem : ComponentItem
    {
        public CableItem(CompositeElementId elementId)
            : base(elementId)
        {
        }

        protected override List<object> SortOrders(Component component)
        {
            return new List<object>() { ItemSortOrder.Cable };
        }
    }
}
