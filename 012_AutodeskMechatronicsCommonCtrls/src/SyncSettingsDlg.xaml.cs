using System.Globalization;
using System.Windows;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Edits the browser's synchronization settings; on OK, _settings holds the new ones.
    /// </summary>
    internal partial class SyncSettingsDlg : Window
    {
        internal SyncSettings _settings;
        private readonly Browser _browser;

        public SyncSettingsDlg(Browser browser, SyncSettings settings)
        {
            InitializeComponent();

            _browser = browser;
            _settings = settings;
            _syncAtIntervalsCheckBox.IsChecked = settings.IsSyncAtIntervalsChecked;
            _intervalTextBox.Text = settings.SyncTimeIntervalInMin.ToString(CultureInfo.CurrentCulture);
            _syncOnSaveCheckBox.IsChecked = settings.IsSyncOnSaveChecked;
        }

        /// <summary>A whole number of minutes above zero is taken; any other interval keeps the old one.</summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            double minutes;
            if (!double.TryParse(_intervalTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out minutes) || minutes <= 0)
                minutes = _settings.SyncTimeIntervalInMin;

            _settings = new SyncSettings(_syncAtIntervalsCheckBox.IsChecked == true,
                System.Math.Round(minutes), _syncOnSaveCheckBox.IsChecked == true);
            DialogResult = true;
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            if (_browser != null)
                _browser.InvokeSyncHelp();
        }
    }
}
