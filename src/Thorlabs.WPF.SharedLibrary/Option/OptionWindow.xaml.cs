/*
 * Fixed-size, 600 by 400, topmost options dialog centred on its owner, showing an OptionService
 * with its first entry selected.
 */
using System;
using System.Windows;
using System.ComponentModel;

namespace Thorlabs.WPF.SharedLibrary.Option
{
    /// <summary>
    /// Interaction logic for OptionWindow.xaml
    /// </summary>
    public partial class OptionWindow : Window
    {
        public OptionWindow(OptionService OptionService)
        {
            InitializeComponent();

            this.DataContext = OptionService;
            SelectorList.SelectedIndex = 0;

            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ProductIcoUri must be an absolute URI string, because this Uri constructor rejects
            // relative ones.
            this.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(ThorlabsProduct.ProductIcoUri));
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.Height = 400;
            this.Width = 600;
            this.Topmost = true;
            this.Closing += new CancelEventHandler(OptionWindow_Closing);
        }

        void OptionWindow_Closing(object sender, CancelEventArgs e)
        {
            // Clearing the data context on closing detaches the window's bindings from the passed
            // OptionService.
            this.DataContext = null;
        }
    }
}
