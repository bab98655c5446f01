/*
 * Lets the user pick a filter to connect. The data service lists port and description pairs; the
 * pairs whose description holds the product's short display name, ignoring case, are offered. OK
 * closes with DialogResult true and the pick in SelectDevice, Cancel with false.
 */
using System.Collections.Generic;
using System.Windows;
using Microsoft.Practices.Unity;
using Thorlabs.WPF.SharedLibrary;
using Thorlabs.WPF.SharedLibrary.DataServices;

namespace Thorlabs.WPF.LCTF.View
{
    /// <summary>
    /// A filter that the device list offers: the port it is reached on and its description.
    /// </summary>
    public class ConnectDevice
    {
        public string PortNumber { get; set; }

        public string Id { get; set; }
    }

    /// <summary>
    /// Interaction logic for ConnectWindow.xaml
    /// </summary>
    public partial class ConnectWindow : Window
    {
        #region Constructor

        public ConnectWindow(UnityServiceLocator localServiceLocator)
        {
            InitializeComponent();
            var devices = new List<ConnectDevice>();
            List<string> ports = localServiceLocator.GetInstance<DataService>().GetPorts();
            if (ports != null)
            {
                string productName = ThorlabsProduct.ProductShortDisplayName.ToLower();
                for (int i = 0; i + 1 < ports.Count; i += 2)
                {
                    if (ports[i + 1].ToLower().Contains(productName))
                    {
                        devices.Add(new ConnectDevice { PortNumber = ports[i], Id = ports[i + 1] });
                    }
                }
            }
            DeviceList.ItemsSource = devices;
            if (devices.Count > 0)
            {
                DeviceList.SelectedIndex = 0;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the filter that the user picked, or null.
        /// </summary>
        public ConnectDevice SelectDevice { get; private set; }

        #endregion

        #region Methods

        private void OnOK(object sender, RoutedEventArgs e)
        {
            SelectDevice = DeviceList.SelectedItem as ConnectDevice;
            if (SelectDevice != null)
            {
                DialogResult = true;
            }
        }

        #endregion
    }
}
