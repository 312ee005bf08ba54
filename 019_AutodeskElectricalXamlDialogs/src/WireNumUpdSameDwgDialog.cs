/*
 * Shows a wire number, its total wire count and ten user attribute values in a dialog. The
 * constructor creates the view model through the lazy ViewModel getter, makes it the binding
 * context and then copies every argument into it. The view model has plain get/set properties
 * without change notifications, and WireNumUpdOtherDwgViewModel derives from it to reuse these
 * values. OK closes the dialog with a true result.
 */
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.Electrical.XamlDialogs
{
    /// <summary>
    /// Fields start at their initial values until the dialog constructor overwrites each one with
    /// its argument as passed.
    /// </summary>
    public class WireNumUpdSameDwgViewModel
    {
        private int _totalWireCount = 0;
        private string _wireNum = "";
        private string _w01User = "";
        private string _w02User = "";
        private string _w03User = "";
        private string _w04User = "";
        private string _w05User = "";
        private string _w06User = "";
        private string _w07User = "";
        private string _w08User = "";
        private string _w09User = "";
        private string _w10User = "";
        public int TotalWireCount
        {
            get => _totalWireCount; 
            set => _totalWireCount = value;
        }
        public string WireNumber
        {
            get => _wireNum;
            set => _wireNum = value;
        }
        public string W01User
        {
            get => _w01User;
            set => _w01User = value;
        }
        public string W02User
        {
            get => _w02User;
            set => _w02User = value;
        }
        public string W03User
        {
            get => _w03User;
            set => _w03User = value;
        }
        public string W04User
        {
            get => _w04User;
            set => _w04User = value;
        }
        public string W05User
        {
            get => _w05User;
            set => _w05User = value;
        }
        public string W06User
        {
            get => _w06User;
            set => _w06User = value;
        }
        public string W07User
        {
            get => _w07User;
            set => _w07User = value;
        }
        public string W08User
        {
            get => _w08User;
            set => _w08User = value;
        }
        public string W09User
        {
            get => _w09User;
            set => _w09User = value;
        }
        public string W10User
        {
            get => _w10User;
            set => _w10User = value;
        }
    }
    /// <summary>
    /// Interaction logic for WireNumUpdSameDwgDialog.xaml
    /// </summary>
    public partial class WireNumUpdSameDwgDialog : Window
    {
        private WireNumUpdSameDwgViewModel _viewModel;

        /// <summary>
        /// Arguments are stored as given, with no checks, so any null string is kept as null.
        /// </summary>
        public WireNumUpdSameDwgDialog(int totalWireCount, string wireNum,
            string w01User, string w02User, string w03User, string w04User, string w05User,
            string w06User, string w07User, string w08User, string w09User, string w10User)
        {
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.TotalWireCount = totalWireCount;
            ViewModel.WireNumber = wireNum;
            ViewModel.W01User = w01User;
            ViewModel.W02User = w02User;
            ViewModel.W03User = w03User;
            ViewModel.W04User = w04User;
            ViewModel.W05User = w05User;
            ViewModel.W06User = w06User;
            ViewModel.W07User = w07User;
            ViewModel.W08User = w08User;
            ViewModel.W09User = w09User;
            ViewModel.W10User = w10User;
        }

        /// <summary>
        /// Makes the given native window handle the owner of this dialog.
        /// </summary>
        public void SetParentWindow(nint parent)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = parent;
        }

        /// <summary>
        /// Setting DialogResult to true closes a dialog that was shown modally.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Assigning a new instance does not update DataContext, which keeps the object set in the
        /// constructor.
        /// </summary>
        public WireNumUpdSameDwgViewModel ViewModel
        {
            get
            {
                if (_viewModel is null)
                    _viewModel = new WireNumUpdSameDwgViewModel();
                return _viewModel;
            }
            set => _viewModel = value;
        }
    }
}
