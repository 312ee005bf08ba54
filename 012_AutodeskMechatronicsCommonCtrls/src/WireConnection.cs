/*
 * Turns one wire of one side of the design into a comparable grid row. The constructor reads the
 * wire, its two end components, their pins and its cable. It registers one property per column
 * under the localized column title and passes the wire's id to the base class. Every missing end,
 * cable, location or name becomes an empty string, so no cell holds null. Six wire attributes
 * carry a WirePropToExchange value, which GetExchangablePropType later hands back for a column or
 * for the whole row.
 */
using Autodesk.Mechatronics.Core;
using SR = Autodesk.Mechatronics.CommonCtrls.Resources.StringResource;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// A row of the wire grid: a wire of one side of the design with the components and pins at
    /// its two ends, one cell a wire column.
    /// </summary>
    internal class WireConnection : ComparableObject<WireConnection>
    {
        public WireConnection(Connector wire)
            : base(wire.Id)
        {
            // A wire without a cable, or a cable without a location, gets an empty location, so
            // the two cable columns read as empty strings.
            InstallationLocation cableLocation = (wire.Cable != null ? wire.Cable.Location : null) ?? new InstallationLocation();

            WireNo = AddProperty(SR.WireNoColumn, wire.WireNumber ?? string.Empty, (int)WirePropToExchange.WireNumber);
            // The id column shows the peer id as a number. It stays empty when the peer id is
            // zero, so a wire without a peer shows a blank cell.
            WireId = AddProperty(SR.WireIdColumn, wire.Id.PeerId != System.UIntPtr.Zero ? wire.Id.PeerId.ToString() : string.Empty);
            // LocationOf never returns null, so only the codes themselves need the empty-string
            // fallback.
            FromInstallation = AddProperty(SR.FromInstallationColumn, LocationOf(wire.FromComponent).InstallationCode ?? string.Empty);
            FromLocation = AddProperty(SR.FromLocationColumn, LocationOf(wire.FromComponent).LocationCode ?? string.Empty);
            FromComponent = AddProperty(SR.FromComponentColumn, NameOf(wire.FromComponent));
            FromPin = AddProperty(SR.FromPinColumn, PinOf(wire.FromComponent, wire.FromPinIndex));
            ToInstallation = AddProperty(SR.ToInstallationColumn, LocationOf(wire.ToComponent).InstallationCode ?? string.Empty);
            ToLocation = AddProperty(SR.ToLocationColumn, LocationOf(wire.ToComponent).LocationCode ?? string.Empty);
            ToComponent = AddProperty(SR.ToComponentColumn, NameOf(wire.ToComponent));
            ToPin = AddProperty(SR.ToPinColumn, PinOf(wire.ToComponent, wire.ToPinIndex));
            CableInstallation = AddProperty(SR.CableInstallationColumn, cableLocation.InstallationCode ?? string.Empty);
            CableLocation = AddProperty(SR.CableLocationColumn, cableLocation.LocationCode ?? string.Empty);
            Type = AddProperty(SR.TypeColumn, wire.WireType ?? string.Empty, (int)WirePropToExchange.Type);
            Color = AddProperty(SR.ColorColumn, wire.Color ?? string.Empty, (int)WirePropToExchange.Color);
            Gauge = AddProperty(SR.GaugeColumn, wire.Gauge ?? string.Empty, (int)WirePropToExchange.Gauge);
            Cable = AddProperty(SR.CableColumn, NameOf(wire.Cable), (int)WirePropToExchange.Cable);
            Length = AddProperty(SR.LengthColumn, wire.Length ?? string.Empty, (int)WirePropToExchange.Length);
        }

        public ComparableObjectPropertyValue WireNo { get; private set; }
        public ComparableObjectPropertyValue WireId { get; private set; }
        public ComparableObjectPropertyValue FromInstallation { get; private set; }
        public ComparableObjectPropertyValue FromLocation { get; private set; }
        public ComparableObjectPropertyValue FromComponent { get; private set; }
        public ComparableObjectPropertyValue FromPin { get; private set; }
        public ComparableObjectPropertyValue ToInstallation { get; private set; }
        public ComparableObjectPropertyValue ToLocation { get; private set; }
        public ComparableObjectPropertyValue ToComponent { get; private set; }
        public ComparableObjectPropertyValue ToPin { get; private set; }
        public ComparableObjectPropertyValue CableInstallation { get; private set; }
        public ComparableObjectPropertyValue CableLocation { get; private set; }
        public ComparableObjectPropertyValue Type { get; private set; }
        public ComparableObjectPropertyValue Color { get; private set; }
        public ComparableObjectPropertyValue Gauge { get; private set; }
        public ComparableObjectPropertyValue Cable { get; private set; }
        public ComparableObjectPropertyValue Length { get; private set; }

        /// <summary>The differing properties to take over: of the named column, or of the row when null.</summary>
        public WirePropToExchange GetExchangablePropType(string columnName)
        {
            // The int comes from the flags given to AddProperty, which are WirePropToExchange
            // values, so the cast maps it back.
            return (WirePropToExchange)GetExchangeFlags(columnName);
        }

        private static InstallationLocation LocationOf(Component component)
        {
            return (component != null ? component.Location : null) ?? new InstallationLocation();
        }

        private static string NameOf(Component component)
        {
            if (component == null)
                return string.Empty;
            // A non-empty override wins; an empty one falls back to Name. For example,
            // OverriddenName "" and Name "K1" give "K1".
            return (!string.IsNullOrEmpty(component.OverriddenName) ? component.OverriddenName : component.Name) ?? string.Empty;
        }

        private static string PinOf(Component component, uint pinIndex)
        {
            // The range check keeps get_PinAt from being called with a bad index: with PinCount 4,
            // index 4 yields an empty pin cell.
            if (component == null || pinIndex >= component.PinCount)
                return string.Empty;
            return component.get_PinAt(pinIndex).Name ?? string.Empty;
        }
    }
}
