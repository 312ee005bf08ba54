/*
 * Backs a dialog for editing a list of data-grid column settings held by a SettingsDlgViewModel in
 * the DataContext. When the data context is set, it subscribes to each setting's PropertyChanged
 * so that a Visibility change re-evaluates the OK button's IsEnabled binding. OnClosing removes
 * those subscriptions again. OK sets DialogResult to true before closing, and the window is placed
 * on screen once its content has been rendered.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal partial class DataGridColumnSettingsDlg : Window
    {
        public DataGridColumnSettingsDlg()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A missing view model and a null collection are both tolerated, matching the checks
            // made when the handlers were attached.
            SettingsDlgViewModel viewModel = DataContext as SettingsDlgViewModel;

            if (null != viewModel && null != viewModel.ColumnSettings)
            {
                foreach (DataGridColumnSetting s in viewModel.ColumnSettings)
                {
                    s.PropertyChanged -= ColumnSetting_PropertyChanged;
                }
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Reponse to the OK button
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before Close so that a ShowDialog caller reads true; any close
            // that does not pass through this handler leaves it unset.
            this.DialogResult = true;
            Close();
        }
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingsDlgViewModel viewModel = DataContext as SettingsDlgViewModel;
            
            if (null == viewModel || null == viewModel.ColumnSettings)
            {
                return;
            }

            foreach (DataGridColumnSetting s in viewModel.ColumnSettings)
            {
                s.PropertyChanged += ColumnSetting_PropertyChanged;
            }
        }

        private void ColumnSetting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataGridColumnSetting setting = sender as DataGridColumnSetting;
            if (null == setting)
            {
                return;
            }

            // Only Visibility changes matter here. UpdateTarget makes the OK button's IsEnabled
            // binding re-read its source after a column is shown or hidden.
            if ("Visibility" == e.PropertyName)
            {
                System.Windows.Data.BindingExpression binding = btn_OK.GetBindingExpression(Button.IsEnabledProperty);
                if (null != binding)
                {
                    binding.UpdateTarget();
                }
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Runs after layout, when the window's real size is known, so the placement can use
            // that size.
            Util.CalculateWindowInScreenPosition(this);
        }
    }
}
