/*
 * Code-behind for the footprint annotation dialog. It seeds a lazily created view model with the
 * incoming left and right formats, binds it as DataContext, and preselects the matching preset in
 * TerminalWireFormatList. Picking a preset copies its two formats into the view model. OK closes
 * the dialog with DialogResult true, after which the caller reads the formats back through
 * GetWireNumberLeft and GetWireNumberRight.
 */
using System.Linq;
using System.Windows;

namespace Autodesk.Electrical.XamlDialogs
{
    /// <summary>
    /// Interaction logic for FootprintAnnoSetupDialog.xaml
    /// </summary>
    public partial class FootprintAnnoSetupDialog : Window
    {        
        public FootprintAnnoSetupDialog(string wirenoL, string wirenoR)
        {
            // Init and the DataContext assignment come before InitializeComponent, so the bindings
            // find populated values when the XAML loads.
            ViewModel.Init(wirenoL, wirenoR);
            DataContext = ViewModel;
            Initialize();
        }

        public void Initialize()
        {
            InitializeComponent();

            // The first preset whose pair matches exactly is chosen; with two empty strings that
            // is None, which comes before Customized. With no match, the last entry, Customized,
            // is selected and the caller's formats are kept.
            bool found = false;
            foreach (TerminalWireFormatItem item in ViewModel.TerminalWireFormats)
            {
                if (item.LeftWireFormat == ViewModel.WireNumberLeft && item.RightWireFormat == ViewModel.WireNumberRight)
                {
                    TerminalWireFormatList.SelectedItem = item;
                    found = true;
                    break;
                }
            }
            if (!found)
                TerminalWireFormatList.SelectedItem = ViewModel.TerminalWireFormats.Last();
        }

        public void SetParentWindow(System.IntPtr parent)
        {
            new System.Windows.Interop.WindowInteropHelper(this).Owner = parent;
        }
        
        public string GetWireNumberLeft()
        {
            return ViewModel.WireNumberLeft;
        }
        public string GetWireNumberRight()
        {
            return ViewModel.WireNumberRight;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.IsValidData)
                DialogResult = true;
        }

        private void TerminalWireFormatList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (TerminalWireFormatList.SelectedItem != null)
            { 
                TerminalWireFormatItem? item = TerminalWireFormatList.SelectedItem as TerminalWireFormatItem;
                if (item != null && item.DisplayValue != Autodesk.Electrical.XamlDialogs.Resources.StringResource.Customized)
                {   //user selection other then customized will trigger viewmodel change
                    ViewModel.WireNumberLeft = item.LeftWireFormat;
                    ViewModel.WireNumberRight = item.RightWireFormat;
                }
            }
        }

        private FootprintAnnoSetupViewModel? _viewModel;
        public FootprintAnnoSetupViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    _viewModel = new FootprintAnnoSetupViewModel();
                }
                return _viewModel;
            }
            set
            {
                _viewModel = value;
            }
        }
    }
}
