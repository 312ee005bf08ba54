/*
 * Builds one side's row for the component detail grid by reading a component's properties into
 * cells. It also turns the base class's flags for differing cells back into the component property
 * enum. Cells added with a nonzero flag (manufacturer, catalog number, descriptions 1 to 3,
 * assembly code and category) can be taken over from the other side once CompareWith has marked
 * them different. The remaining cells are only shown and compared. A null value becomes an empty
 * string, so two missing values compare as equal.
 */
using Autodesk.Mechatronics.Core;
using SR = Autodesk.Mechatronics.CommonCtrls.Resources.StringResource;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// A row of the component detail grid: the properties of a component on one side of the
    /// design, one cell a detail column.
    /// </summary>
    internal class ComponentDetail : ComparableObject<ComponentDetail>
    {
        /// <summary>elementId names the side: its local id for the local component, else its peer id.</summary>
        public ComponentDetail(Component component, CompositeElementId elementId)
            : base(elementId)
        {
            // A component without a location gets a new InstallationLocation, so the installation
            // and location cells below read its codes without a null reference.
            InstallationLocation location = component.Location ?? new InstallationLocation();
            // A non-empty overridden name wins over the component's name, the same choice
            // ComponentItem.DisplayName makes for the tree.
            string name = !string.IsNullOrEmpty(component.OverriddenName) ? component.OverriddenName : component.Name;
            // Only a terminal or terminal accessory has a strip; for any other component this is
            // null and its cell is empty.
            string strip = (component as Terminal)?.TagStrip ?? (component as TerminalAccessory)?.TagStrip;
            Terminal terminal = component as Terminal;
            // The terminal number comes from the first level only; a non-terminal, or a terminal
            // with zero levels, gets null.
            string terminalNo = (terminal != null && terminal.LevelCount > 0) ? terminal.get_LevelAt(0).Number : null;

            // Each call adds one column keyed by its header text, in this order; the third
            // argument, when given, is the property's bit in GetExchangablePropType's result.
            Tag = AddProperty(SR.TagColumn, name ?? string.Empty);
            Manufacturer = AddProperty(SR.ManufacturerColumn, component.Manufacturer ?? string.Empty, (int)CompPropToExchange.Manufacturer);
            CatalogNo = AddProperty(SR.CatalogNoColumn, component.CatalogNumber ?? string.Empty, (int)CompPropToExchange.CatalogNumber);
            Description1 = AddProperty(SR.Description1Column, component.Description1 ?? string.Empty, (int)CompPropToExchange.Descr1);
            TerminalStrip = AddProperty(SR.TerminalStripColumn, strip ?? string.Empty);
            ItemNo = AddProperty(SR.ItemNoColumn, component.ItemNumber ?? string.Empty);
            AssemblyCode = AddProperty(SR.AssemblyCodeColumn, component.AssemblyCode ?? string.Empty, (int)CompPropToExchange.AssemblyCode);
            Category = AddProperty(SR.CategoryColumn, component.Category ?? string.Empty, (int)CompPropToExchange.Category);
            Rating1 = AddProperty(SR.Rating1Column, component.Rating1 ?? string.Empty);
            Rating2 = AddProperty(SR.Rating2Column, component.Rating2 ?? string.Empty);
            TerminalNo = AddProperty(SR.TerminalNoColumn, terminalNo ?? string.Empty);
            Description2 = AddProperty(SR.Description2Column, component.Description2 ?? string.Empty, (int)CompPropToExchange.Descr2);
            Description3 = AddProperty(SR.Description3Column, component.Description3 ?? string.Empty, (int)CompPropToExchange.Descr3);
            Installation = AddProperty(SR.InstallationColumn, location.InstallationCode ?? string.Empty);
            Location = AddProperty(SR.LocationColumn, location.LocationCode ?? string.Empty);
        }

        /// <summary>
        /// These hold the very cell objects stored in the base class, so IsDifferent set by
        /// CompareWith shows through them to the grid bindings.
        /// </summary>
        public ComparableObjectPropertyValue Tag { get; private set; }
        public ComparableObjectPropertyValue Manufacturer { get; private set; }
        public ComparableObjectPropertyValue CatalogNo { get; private set; }
        public ComparableObjectPropertyValue Description1 { get; private set; }
        public ComparableObjectPropertyValue TerminalStrip { get; private set; }
        public ComparableObjectPropertyValue ItemNo { get; private set; }
        public ComparableObjectPropertyValue AssemblyCode { get; private set; }
        public ComparableObjectPropertyValue Category { get; private set; }
        public ComparableObjectPropertyValue Rating1 { get; private set; }
        public ComparableObjectPropertyValue Rating2 { get; private set; }
        public ComparableObjectPropertyValue TerminalNo { get; private set; }
        public ComparableObjectPropertyValue Description2 { get; private set; }
        public ComparableObjectPropertyValue Description3 { get; private set; }
        public ComparableObjectPropertyValue Installation { get; private set; }
        public ComparableObjectPropertyValue Location { get; private set; }

        /// <summary>The differing properties to take over: of the named column, or of the row when null.</summary>
        public CompPropToExchange GetExchangablePropType(string columnName)
        {
            // The differing flags are OR'ed together; for example, with a null column name and
            // only manufacturer and category different, the result is Manufacturer | Category,
            // while a column without a flag gives no bits.
            return (CompPropToExchange)GetExchangeFlags(columnName);
        }
    }
}
