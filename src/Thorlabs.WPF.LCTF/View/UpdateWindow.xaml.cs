/*
 * The update dialog: the installed and the latest version, the check's result, and buttons that
 * check again and download the update, through its UpdateViewModel.
 */
using System.Windows;
using Thorlabs.WPF.LCTF.ViewModel;

namespace Thorlabs.WPF.LCTF.View
{
    /// <summary>
    /// Interaction logic for UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
            DataContext = new UpdateViewModel();
        }
    }
}
