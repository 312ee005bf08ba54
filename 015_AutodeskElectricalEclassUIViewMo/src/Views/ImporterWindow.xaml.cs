using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Electrical.Eclass.Common;
using Autodesk.Electrical.Eclass.Importer;
using Autodesk.Electrical.Eclass.Importer.Utils;
using Autodesk.Electrical.Eclass.UI.ViewModels;
using static Autodesk.Electrical.Eclass.Importer.ImporterCommands;

namespace Autodesk.Electrical.Eclass.UI.Views
{
    /// <summary>
    /// The importer's window: the package folder to import and its preprocessing, the validation
    /// stage with its progress, and the import of what the stage validated once it has finished.
    /// </summary>
    public partial class ImporterWindow : Window
    {
        private readonly ImportValidationProgressViewModel _validation = new ImportValidationProgressViewModel(new ImportSettings());

        public ImporterWindow()
        {
            InitializeComponent();
            Preprocessing.ItemsSource = Enum.GetValues(typeof(PreprocessingOption));
            DataContext = _validation;
            _validation.StageFinished += OnImport;
            _validation.StageAborted += (s, e) => DialogProvider.ShowErrorMessage(_validation.Errors.ToString(), Title);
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

        /// <summary>
        /// Imports each file that the stage validated, with the stage's cancellation, into one
        /// report of the package folder; then shows the summary and the report's path.
        /// </summary>
        private async void OnImport(object sender, EventArgs e)
        {
            string reportPath = GetImportReportPath(_validation.Settings.EclassFilePath);
            int products = 0;
            List<ImportResult> results;
            try
            {
                using (var writer = new ReportWriter(reportPath))
                {
                    var imports = GetImportArgs(_validation.EclassFiles, _validation.CancellationToken,
                        () => Dispatcher.BeginInvoke(new Action(() => ImportStatus.Text = $"{++products} products imported")), writer);
                    results = await Task.Run(() => imports.Select(EclassImporter.StartImport).ToList());
                }
            }
            catch (EclassImportException ex)
            {
                // StartImport gives a failed transaction to its caller instead of its report.
                var userMessage = ex.GetUserMessage();
                DialogProvider.ShowErrorMessage(userMessage.Message, userMessage.Caption);
                return;
            }
            DialogProvider.ShowMessage(GetImportSummary(results, reportPath), Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
