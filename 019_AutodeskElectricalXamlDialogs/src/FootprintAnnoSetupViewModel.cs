/*
 * Holds the state behind the footprint annotation dialog: the left and right wire format strings
 * and a fixed list of preset pairs shown in the dialog's list. Setting either format raises
 * PropertyChanged through ObservableObjectBase, but only when the value actually changes.
 * IDataErrorInfo is implemented so the binding engine can query validation. Every query reports no
 * error and also raises a change notice for IsValidData.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Electrical.XamlDialogs
{
    // data pair for combobox UI; display value for UI, left and right wire format value for getting databack
    public class TerminalWireFormatItem
    {
        /// <summary>
        /// Text shown in the list. The dialog also compares it against StringResource.Customized to
        /// decide whether a pick overwrites the formats.
        /// </summary>
        public string DisplayValue { get; set; }
        /// <summary>
        /// The left and right strings list the same tokens in mirrored order, for example "%G %W"
        /// on the left and "%W %G" on the right.
        /// </summary>
        public string LeftWireFormat { get; set; }
        public string RightWireFormat { get; set; }
    }

    public class FootprintAnnoSetupViewModel : ObservableObjectBase, IDataErrorInfo
    {
        /// <summary>
        /// Property name constants passed to Notify, so notification names match the bound property
        /// names.
        /// </summary>
        public class PropertyKey
        {
            public const string IsValidData = "IsValidData";
            public const string WireNumberLeft = "WireNumberLeft";
            public const string WireNumberRight = "WireNumberRight";
        }

        private string _wireNumberLeft = string.Empty;
        private string _wireNumberRight = string.Empty;
        /// <summary>
        /// Builds the preset list once per instance, and its order matters to the dialog. The
        /// exact-match search takes the first hit, so None wins over Customized when both formats
        /// are empty. Customized must stay last because the dialog selects the last entry as its
        /// fallback.
        /// </summary>
        public FootprintAnnoSetupViewModel()
        {
            TerminalWireFormats = new ObservableCollection<TerminalWireFormatItem>()
            {
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.None,
                    LeftWireFormat = "",
                    RightWireFormat = ""},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberOnly, 
                    LeftWireFormat = "%W",
                    RightWireFormat = "%W"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberWireLayer, 
                    LeftWireFormat = "%G %W",
                    RightWireFormat = "%W %G"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberTag, 
                    LeftWireFormat = "%1 %W",
                    RightWireFormat = "%W %1"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberTag_Terminal, 
                    LeftWireFormat = "%2 %W",
                    RightWireFormat = "%W %2"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberTag_TerminalWireLayer, 
                    LeftWireFormat = "%G %2 %W",
                    RightWireFormat = "%W %2 %G"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberCombineTag, 
                    LeftWireFormat = "%4 %W",
                    RightWireFormat = "%W %4"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberCombineTag_Terminal,
                    LeftWireFormat = "%5 %W",
                    RightWireFormat = "%W %5"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.WireNumberCombineTag_TerminalWireLayer, 
                    LeftWireFormat = "%G %5 %W",
                    RightWireFormat = "%W %5 %G"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireOnly, 
                    LeftWireFormat = "%V",
                    RightWireFormat = "%V"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireWireLayer, 
                    LeftWireFormat = "%H %V",
                    RightWireFormat = "%V %H"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireTag, 
                    LeftWireFormat = "%1 %V",
                    RightWireFormat = "%V %1"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireTag_Terminal,
                    LeftWireFormat = "%2 %V",
                    RightWireFormat = "%V %2"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireTag_TerminalWireLayer, 
                    LeftWireFormat = "%H %2 %V",
                    RightWireFormat = "%V %2 %H"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireCombineTag, 
                    LeftWireFormat = "%4 %V",
                    RightWireFormat = "%V %4"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireCombineTag_Terminal,
                    LeftWireFormat = "%5 %V",
                    RightWireFormat = "%V %5"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.CableWireCombineTag_TerminalWireLayer, 
                    LeftWireFormat = "%H %5 %V",
                    RightWireFormat = "%V %5 %H"},
                new TerminalWireFormatItem(){DisplayValue = Autodesk.Electrical.XamlDialogs.Resources.StringResource.Customized,
                    LeftWireFormat = "",
                    RightWireFormat = ""},
            };
        }

        /// <summary>
        /// Goes through the property setters, so any listener already attached is notified. Passing
        /// values equal to the current ones raises nothing.
        /// </summary>
        public void Init(string wirenoL, string wirenoR)
        {
            WireNumberLeft = wirenoL;
            WireNumberRight = wirenoR;
        }

        public string WireNumberLeft
        {
            get { return _wireNumberLeft; }
            set 
            {
                // The equality check avoids redundant notifications, for example when the same
                // preset is picked twice.
                if (_wireNumberLeft != value)
                {
                    _wireNumberLeft = value;
                    Notify(PropertyKey.WireNumberLeft);
                }
            }
        }
        public string WireNumberRight
        {
            get { return _wireNumberRight; }
            set 
            {
                if (_wireNumberRight != value)
                {
                    _wireNumberRight = value;
                    Notify(PropertyKey.WireNumberRight);
                }
            }
        }

        /// <summary>
        /// Filled in the constructor. The dialog calls Last() on it for its fallback selection, so
        /// it must not be empty.
        /// </summary>
        public ObservableCollection<TerminalWireFormatItem> TerminalWireFormats { get; set; }
        
        /// <summary>
        /// Always true, so the dialog's OK handler never blocks closing.
        /// </summary>
        public bool IsValidData
        {
            get { return true; } 
        }
        
        /// <summary>
        /// IDataErrorInfo indexer, where returning null means the named property has no error. Each
        /// call also notifies IsValidData, so anything bound to it re-reads after validation.
        /// </summary>
        public string this[string name]
        {
            get 
            { 
                Notify(PropertyKey.IsValidData);
                return null; 
            }
        }
        /// <summary>
        /// Null means there is no object-level error.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

    }
}
