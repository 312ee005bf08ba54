/*
 * Gives the column settings dialog the collection of column settings it was built with, plus a
 * live read of Util.IsAceRunningInLocalMode.
 */
using System.Collections.ObjectModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class SettingsDlgViewModel : BindableBase
    {
        private ObservableCollection<DataGridColumnSetting> _colSettings;

        public SettingsDlgViewModel(ObservableCollection<DataGridColumnSetting> colSettings)
        {
            _colSettings = colSettings;
        }

        /// <summary>
        /// Read on each get; nothing here raises a change notification for it.
        /// </summary>
        public bool IsAceRunningInLocalMode
        {
            get { return Util.IsAceRunningInLocalMode; }
        }

        public ObservableCollection<DataGridColumnSetting> ColumnSettings
        {
            get { return _colSettings; }
        }
    }
}
