/*
 * Shows a dialog with a source and a destination signal count. The constructor creates the view
 * model, makes it the binding context and stores both counts in it. OK closes the dialog with a
 * true result.
 */
using System.Windows;

namespace Autodesk.Electrical.XamlDialogs
{
    /// <summary>
    /// Interaction logic for SigUpdSameDwgDialog.xaml
    /// </summary>
    public partial class SigUpdSameDwgDialog : Window
    {
        private SigUpdSameDwgViewModel _viewModel;
        public SigUpdSameDwgDialog(int srcSigs, int destSigs)
        {
            InitializeComponent();
            // Reading ViewModel here creates the instance, so the next two lines fill the same
            // object the bindings use.
            DataContext = ViewModel;
            ViewModel.SourceSignalCount = srcSigs;
            ViewModel.DestinationSignalCount = destSigs;
        }

        /// <summary>
        /// Sets the native window handle that owns this dialog.
        /// </summary>
        public void SetParentWindow(nint parent)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = parent;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public SigUpdSameDwgViewModel ViewModel {
            get
            {
                if (_viewModel is null)
                    _viewModel = new SigUpdSameDwgViewModel();
                return _viewModel;
            }
            // A replaced instance is not pushed into DataContext, which still holds the object
            // assigned in the constructor.
            set => _viewModel = value; }
    }
}
