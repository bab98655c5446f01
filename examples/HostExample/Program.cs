/*
 * An example host: it does the host program's part for the filter plug-in and no more. It lists
 * the devices through LCTFPluginEntry, creates the plug-in, shows its top view above its main view
 * in a window, connects the first device through the plug-in's controller, and reads the
 * wavelength through the SDK's GetWaveLength action into the window's title. It runs on Windows
 * only, with the filter's native libraries beside it and the LCTF program's settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Thorlabs.PluginInterfaces;
using Thorlabs.WPF.LCTF.Plugin;

namespace HostExample
{
    public static class Program
    {
        #region Methods

        /// <summary>
        /// Runs the host window until it is closed, then disposes the plug-in.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The plug-in's views need a running WPF application.
            var application = new Application();
            var entry = new LCTFPluginEntry();
            entry.GetAvailableDevices(out string devices);
            DevicePlugin plugin = entry.CreatePlugin();

            IPluginUI pluginUI = plugin.GetPluginUI();
            var panel = new DockPanel();
            FrameworkElement topView = pluginUI.GetTopView();
            DockPanel.SetDock(topView, Dock.Top);
            panel.Children.Add(topView);
            panel.Children.Add(pluginUI.GetMainView());
            var window = new Window { Title = "Host example", Content = panel, Width = 900, Height = 650 };

            window.Loaded += (sender, e) =>
            {
                string device = devices.Split(',')[0];
                if (device.Length == 0)
                {
                    window.Title = "No device found";
                    return;
                }
                plugin.GetControler().Connect(device);
                plugin.GetDeviceSDK().InvokeQueryAction("GetWaveLength", out double wavelength);
                window.Title = device + ": " + wavelength + " nm";
            };
            application.Run(window);
            plugin.Dispose();
        }

        #endregion
    }
}
