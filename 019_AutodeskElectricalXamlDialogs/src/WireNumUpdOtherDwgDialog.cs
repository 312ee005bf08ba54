/*
 * Shows a wire number with its ten user attribute values and its wire and drawing counts, and
 * records which button closed the dialog. The view model extends the same-drawing one with a
 * drawing count and an integer choice. OK stores kUpdate and the task button stores kTask, and
 * both set a true result. Any other way of closing leaves the choice at 0, which UserChoice reads
 * back as kSkipOrClose.
 */
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.Electrical.XamlDialogs
{
    public class WireNumUpdOtherDwgViewModel : WireNumUpdSameDwgViewModel
    {
        private int _totalDrawingCount = 0;
        /// <summary>
        /// 0 is the integer value of kSkipOrClose.
        /// </summary>
        private int _userChoice = 0;
        public int TotalDrawingCount {
            get => _totalDrawingCount; 
            set => _totalDrawingCount = value;
        }
        public int UserChoice {
            get => _userChoice;
            set => _userChoice = value;
        }
    }
    /// <summary>
    /// Interaction logic for WireNumUpdOtherDwgDialog.xaml
    /// </summary>
    public partial class WireNumUpdOtherDwgDialog : Window
    {
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order. They are stored as int in the view model and
        /// cast back in UserChoice.
        /// </summary>
        public enum DialogResponseCode
        {
            kSkipOrClose,
            kUpdate,
            kTask
        }

        private WireNumUpdOtherDwgViewModel _viewModel;
        /// <summary>
        /// Reading ViewModel via DataContext creates the instance first. Each argument is then
        /// copied into it unchanged.
        /// </summary>
        public WireNumUpdOtherDwgDialog(int totalDrawingCount, int totalWireCount, string wireNum,
            string w01User, string w02User, string w03User, string w04User, string w05User,
            string w06User, string w07User, string w08User, string w09User, string w10User)
        {
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.TotalDrawingCount = totalDrawingCount;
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

        public void SetParentWindow(nint parent)
        {
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            helper.Owner = parent;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UserChoice = (int) DialogResponseCode.kUpdate;
            DialogResult = true;
        }

        private void TaskButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UserChoice = (int) DialogResponseCode.kTask;
            DialogResult = true;
        }

        public WireNumUpdOtherDwgViewModel ViewModel
        {
            get
            {
                if (_viewModel is null)
                    _viewModel = new WireNumUpdOtherDwgViewModel();
                return _viewModel;
            }
            set => _viewModel = value;
        }

        /// <summary>
        /// Casts the stored int back, so the default 0 yields kSkipOrClose.
        /// </summary>
        public DialogResponseCode UserChoice {
            get => (DialogResponseCode)ViewModel.UserChoice;
        }
    }
}
