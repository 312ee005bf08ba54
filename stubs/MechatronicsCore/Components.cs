// Stand-in for the electromechanical core library: components, terminals, pins and wires of a
// design, as plain objects in memory.
using System;
using System.Collections.Generic;

namespace Autodesk.Mechatronics.Core
{
    public partial class ComponentPin
    {
        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>One-based position of the pin on its component; 0 when unknown.</summary>
        public int Position { get; set; }
    }

    public partial class Component
    {
        private readonly List<ComponentPin> _pins = new List<ComponentPin>();

        public CompositeElementId Id { get; set; }
        public string Name { get; set; }
        public string OverriddenName { get; set; }
        public string Category { get; set; }
        public string Manufacturer { get; set; }
        public string CatalogNumber { get; set; }
        public string AssemblyCode { get; set; }
        public string ItemNumber { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Rating1 { get; set; }
        public string Rating2 { get; set; }
        public InstallationLocation Location { get; set; }

        public IList<ComponentPin> Pins
        {
            get { return _pins; }
        }

        public uint PinCount
        {
            get { return (uint)_pins.Count; }
        }

        public ComponentPin get_PinAt(uint index)
        {
            return _pins[(int)index];
        }

        /// <summary>Index of the pin on this component; throws when the pin is not one of its pins.</summary>
        public uint get_PinIndex(ComponentPin pin)
        {
            int index = _pins.IndexOf(pin);
            if (index < 0)
                throw new ArgumentException("The pin is not a pin of this component.", "pin");
            return (uint)index;
        }
    }

    /// <summary>One level of a terminal: its number and label, with its outer and inner pin.</summary>
    public partial class TerminalLevel
    {
        public string Number { get; set; }
        public string Label { get; set; }
        public ComponentPin ExternalPin { get; set; }
        public ComponentPin InternalPin { get; set; }
    }

    public partial class Terminal : Component
    {
        private readonly List<TerminalLevel> _levels = new List<TerminalLevel>();

        public string TagStrip { get; set; }

        public IList<TerminalLevel> Levels
        {
            get { return _levels; }
        }

        public int LevelCount
        {
            get { return _levels.Count; }
        }

        public TerminalLevel get_LevelAt(uint index)
        {
            return _levels[(int)index];
        }

        /// <summary>Adds a level with its two pins, which are added to the terminal's pins.</summary>
        public TerminalLevel AddLevel(string number, string label)
        {
            var level = new TerminalLevel
            {
                Number = number,
                Label = label,
                ExternalPin = new ComponentPin { Name = number, Position = Pins.Count + 1 },
                InternalPin = new ComponentPin { Name = number, Position = Pins.Count + 2 },
            };
            Pins.Add(level.ExternalPin);
            Pins.Add(level.InternalPin);
            _levels.Add(level);
            return level;
        }
    }

    public partial class TerminalAccessory : Component
    {
        public string TagStrip { get; set; }
    }

    public partial class Cable : Component
    {
    }

    /// <summary>A wire from a pin of one component to a pin of another, on one side of the design.</summary>
    public partial class Connector
    {
        public CompositeElementId Id { get; set; }
        public string WireNumber { get; set; }
        public string WireType { get; set; }
        public string Color { get; set; }
        public string Gauge { get; set; }
        public string Length { get; set; }
        public Cable Cable { get; set; }
        public Component FromComponent { get; set; }
        public uint FromPinIndex { get; set; }
        public Component ToComponent { get; set; }
        public uint ToPinIndex { get; set; }

        /// <summary>
        /// True when the peer wire joins the same pair of linked components with its ends swapped:
        /// its from end on this wire's to component and its to end on this wire's from component.
        /// </summary>
        public bool IsPeerFromToCompSwapping(Connector peerWire)
        {
            return SameLink(FromComponent, peerWire.ToComponent) && SameLink(ToComponent, peerWire.FromComponent)
                && !(SameLink(FromComponent, peerWire.FromComponent) && SameLink(ToComponent, peerWire.ToComponent));
        }

        /// <summary>
        /// True when the components at the peer wire's ends stand in the same installation/location
        /// as those of this wire, end for end or swapped.
        /// </summary>
        public bool IsPeerFromToCompInsLocMatching(Connector peerWire)
        {
            bool straight = SameInsLoc(FromComponent, peerWire.FromComponent) && SameInsLoc(ToComponent, peerWire.ToComponent);
            bool swapped = SameInsLoc(FromComponent, peerWire.ToComponent) && SameInsLoc(ToComponent, peerWire.FromComponent);
            return straight || swapped;
        }

        private static bool SameLink(Component a, Component b)
        {
            return a != null && b != null && a.Id.IsLinked && a.Id.Equals(b.Id);
        }

        private static bool SameInsLoc(Component a, Component b)
        {
            if (a == null || b == null)
                return false;
            InstallationLocation la = a.Location ?? new InstallationLocation();
            InstallationLocation lb = b.Location ?? new InstallationLocation();
            return la.Key == lb.Key;
        }
    }
}
