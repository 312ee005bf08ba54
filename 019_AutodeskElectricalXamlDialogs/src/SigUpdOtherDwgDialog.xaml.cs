/*
 * Code-behind for the signal update dialog for other drawings. The constructor passes the source,
 * destination and drawing counts to a lazily created view model bound as DataContext. The OK and
 * Task buttons store a DialogResponseCode as an int on the view model and close with DialogResult
 * true. UserChoice casts that int back to the enum for the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Electrical.XamlDialogs
{
    public partial class SigUpdOtherDwgDialog : Window
    {
        private SigUpdOtherDwgViewModel? _viewModel;
        public SigUpdOtherDwgDialog(int srcSigs, int destSigs, int dwgCount)
        {
            InitializeComponent();
            DataContext = ViewModel;
            ViewModel.SourceSignalCount = srcSigs;
            ViewModel.DestinationSignalCount = destSigs;
            ViewModel.DrawingProcessCount = dwgCount;
        }
       
        public SigUpdOtherDwgViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                    _viewModel = new SigUpdOtherDwgViewModel();
                return _viewModel;
            }
            set { _viewModel = value; }
        }

        public DialogResponseCode UserChoice
        {
            get { return (DialogResponseCode)ViewModel.UserChoice; }
        }
        public void SetParentWindow(System.IntPtr parent)
        {
            new System.Windows.Interop.WindowInteropHelper(this).Owner = parent;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UserChoice = (int)DialogResponseCode.kUpdate;
            DialogResult = true;
        }

        private void TaskButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.UserChoice = (int)DialogResponseCode.kTask;
            DialogResult = true;
        }


        /// <summary>
        /// kUpdate and kTask take the values 1 and 2 by implicit numbering, matching the integers
        /// the Lisp entry point returns for them.
        /// </summary>
        public enum DialogResponseCode
        {
            kSkipOrClose = 0,
            kUpdate,
            kTask,
        };
    }
}
