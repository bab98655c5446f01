/*
 * The front panel: wavelength, bandwidth, control and trigger modes, temperature, the sequence
 * table and the switching-time map, through its FrontPanelViewModel, and a status line that shows
 * the localized text of the last StatusMessageArgs sent on the plug-in's messenger.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using Thorlabs.WPF.LCTF.Model;
using Thorlabs.WPF.LCTF.ViewModel;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.MessengerArgs;

namespace Thorlabs.WPF.LCTF.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        #region Fields

        private readonly FrontPanelViewModel _viewModel;

        #endregion

        #region Constructor

        public MainView(UnityServiceLocator localServiceLocator)
        {
            InitializeComponent();
            _viewModel = new FrontPanelViewModel(localServiceLocator);
            DataContext = _viewModel;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            localServiceLocator.GetInstance<IMessenger>().Register<StatusMessageArgs>(this, ShowStatus);
        }

        #endregion

        #region Methods

        private void ShowStatus(StatusMessageArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                StatusText.SetBinding(TextBlock.TextProperty, LocalizationService.GetInstance().GetBindingExpress(e.Message));
            }));
        }

        private void OnWavelengthDragStarted(object sender, DragStartedEventArgs e)
        {
            _viewModel.PauseUpdateControlPanel();
        }

        private void OnSetWavelength(object sender, RoutedEventArgs e)
        {
            int wavelength;
            if (int.TryParse(WavelengthText.Text, out wavelength))
            {
                _viewModel.SetWavelengthCommand.Execute(Math.Max(_viewModel.WavelengthRange.Min, Math.Min(_viewModel.WavelengthRange.Max, wavelength)));
            }
        }

        private void OnAddSequence(object sender, RoutedEventArgs e)
        {
            _viewModel.InsertSeqModel(new SequenceModel());
        }

        private void OnRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            var model = e.Row.Item as SequenceModel;
            if (e.EditAction == DataGridEditAction.Commit && model != null)
            {
                // The edit is committed after this handler returns; the view model reloads the table.
                Dispatcher.BeginInvoke(new Action(() => _viewModel.SetSequence(model)));
            }
        }

        private void OnSwitchingTimeExpanded(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsConnected)
            {
                Task.Run(() => _viewModel.GetFSTime());
            }
        }

        /// <summary>
        /// Fetches the map again while it is open, when the bandwidth mode changes or a connection sets the wavelength range.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FrontPanelViewModel.CurBandWidthMode) || e.PropertyName == nameof(FrontPanelViewModel.WavelengthRange))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (SwitchingTimeExpander.IsExpanded)
                    {
                        OnSwitchingTimeExpanded(SwitchingTimeExpander, null);
                    }
                }));
            }
        }

        #endregion
    }
}
