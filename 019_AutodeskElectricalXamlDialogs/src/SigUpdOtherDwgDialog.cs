using System.Windows;

namespace Autodesk.Electrical.XamlDialogs
{
    public class SigUpdOtherDwgViewModel
    {
        private int _srcCount = 0;
        private int _destCount = 0;
        private int _dwgCount = 0;
        private int _userChoice = 0;
        public int SourceSignalCount { 
            get => _srcCount; 
            set => _srcCount = value;
        }
        public int DestinationSignalCount {
            get => _destCount;
            set => _destCount = value;
        }
        public int TotalSignalCount => _srcCount + _destCount;
        public int DrawingProcessCount {
            get => _dwgCount;
            set => _dwgCount = value;
        }
        public int UserChoice {
            get => _userChoice;
            set => _userChoice = value;
        }
    }
    /// <summary>
    /// Interaction logic for SigUpdSameDwgDialog.xaml
    /// </summary>
    public partial class SigUpdSameDwgDialog : Window
    {
        private SigUpdSameDwgViewModel _viewModel;
        public SigUpdSameDwgDialog(int srcSigs, int destSigs)
        {
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.SourceSignalCount = srcSigs;
            ViewModel.DestinationSignalCount = destSigs;
        }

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
            set => _viewModel = value; }
    }
}
