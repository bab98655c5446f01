/*
 * The standalone program: it creates the plug-in in standalone mode, shows its toolbar above its
 * front panel in the main window, and disposes the plug-in on exit, which ends the data service's
 * and the pooling service's threads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Thorlabs.PluginInterfaces;
using Thorlabs.WPF.LCTF.Plugin;
using Thorlabs.WPF.SharedLibrary;

namespace Thorlabs.WPF.LCTF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Fields

        private LCTFPlugin _plugin;

        #endregion

        #region Methods

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _plugin = new LCTFPlugin(true);
            IPluginUI pluginUI = _plugin.GetPluginUI();

            var panel = new DockPanel();
            FrameworkElement topView = pluginUI.GetTopView();
            DockPanel.SetDock(topView, Dock.Top);
            panel.Children.Add(topView);
            panel.Children.Add(pluginUI.GetMainView());

            MainWindow = new Window
            {
                Title = ThorlabsProduct.ProductShortDisplayName,
                Icon = new BitmapImage(new Uri(ThorlabsProduct.ProductIcoUri)),
                Content = panel,
                Width = 900,
                Height = 650
            };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (_plugin != null)
            {
                _plugin.Dispose();
            }
            base.OnExit(e);
        }

        #endregion
    }
}
