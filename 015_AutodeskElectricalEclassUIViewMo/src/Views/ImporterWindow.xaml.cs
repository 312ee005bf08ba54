using System;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.UI.ViewModels;

namespace Autodesk.Electrical.Eclass.UI.Views
{
    /// <summary>
    /// The importer's window: the package folder to import, and the validation stage with its
    /// progress.
    /// </summary>
    public partial class ImporterWindow : Window
    {
        private readonly ImportValidationProgressViewModel _validation = new ImportValidationProgressViewModel(new ImportSettings());

        public ImporterWindow()
        {
            InitializeComponent();
            DataContext = _validation;
        }

        /// <summary>Makes the window a child of the host's window.</summary>
        public void SetParentWindow(IntPtr owner)
        {
            new WindowInteropHelper(this).Owner = owner;
        }

        private void OnValidate(object sender, RoutedEventArgs e)
        {
            _validation.OnStageStarted();
        }
    }
}
