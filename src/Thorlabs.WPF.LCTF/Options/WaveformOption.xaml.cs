/*
 * The "Settings" option page: the trigger-out signal mode, whether the trigger-out signal is kept
 * (time mode 2) or not (1), a forced trigger, and the dark mode (1 in, 2 out), which the filter can
 * be told to leave. The values are read from the filter each time the page is shown and set through
 * KURIOSDataService; the page is disabled while no filter is connected. A failed device command is
 * logged, not shown to the user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.SharedLibrary.Common;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.Logger;

namespace Thorlabs.WPF.LCTF.Options
{
    /// <summary>
    /// Interaction logic for WaveformOption.xaml
    /// </summary>
    public partial class WaveformOption : UserControl
    {
        #region Fields

        private const int DarkModeIn = 1;
        private const int NoTrigger = 1;
        private const int KeepTrigger = 2;

        private readonly KURIOSDataService _dataService;
        private bool _isReading;

        #endregion

        #region Constructor

        public WaveformOption(UnityServiceLocator localServiceLocator)
        {
            InitializeComponent();
            _dataService = localServiceLocator.GetInstance<DataService>() as KURIOSDataService;
        }

        #endregion

        #region Methods

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SettingsPanel.IsEnabled = _dataService.IsConnected;
            if (!_dataService.IsConnected)
            {
                return;
            }
            _isReading = true;
            Run(() =>
            {
                SignalModeBox.SelectedIndex = (int)_dataService.Get_TriggerOutSignalMode() - (int)WaveformMode.Start;
                KeepTriggerSwitch.IsChecked = _dataService.Get_TriggerOutTimeMode() == KeepTrigger;
                ShowDarkMode(_dataService.Get_DarkMode());
            });
            _isReading = false;
        }

        private void OnSignalModeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_isReading && SignalModeBox.SelectedIndex >= 0)
            {
                Run(() => _dataService.Set_TriggerOutSignalMode((WaveformMode)(SignalModeBox.SelectedIndex + (int)WaveformMode.Start), false));
            }
        }

        private void OnTimeModeChanged(object sender, RoutedEventArgs e)
        {
            if (!_isReading)
            {
                Run(() => _dataService.Set_TriggerOutTimeMode(KeepTriggerSwitch.IsChecked == true ? KeepTrigger : NoTrigger, false));
            }
        }

        private void OnForceTrigger(object sender, RoutedEventArgs e)
        {
            Run(() => _dataService.Set_ForceTrigger(false));
        }

        private void OnLeaveDarkMode(object sender, RoutedEventArgs e)
        {
            Run(() =>
            {
                _dataService.Set_DarkMode(0, false);
                ShowDarkMode(_dataService.Get_DarkMode());
            });
        }

        private void ShowDarkMode(int darkMode)
        {
            bool isDark = darkMode == DarkModeIn;
            DarkModeText.SetBinding(TextBlock.TextProperty, LocalizationService.GetInstance().GetBindingExpress(isDark ? "InDarkMode" : "OutOfDarkMode"));
            LeaveDarkModeButton.IsEnabled = isDark;
        }

        /// <summary>
        /// Runs device calls, logging a DeviceException instead of throwing it at the user.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (DeviceException ex)
            {
                LogHelper.Error(ex.Message);
            }
        }

        #endregion
    }
}
