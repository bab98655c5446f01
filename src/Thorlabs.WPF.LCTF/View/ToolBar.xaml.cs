/*
 * The toolbar: connect or disconnect, save and load a profile, help, update check, support and
 * options, each through a command of its ToolBarViewModel.
 */
using System.Windows.Controls;
using Microsoft.Practices.Unity;
using Thorlabs.WPF.LCTF.ViewModel;

namespace Thorlabs.WPF.LCTF.View
{
    /// <summary>
    /// Interaction logic for ToolBar.xaml
    /// </summary>
    public partial class ToolBar : UserControl
    {
        public ToolBar(bool isStandAlone, UnityServiceLocator localServiceLocator)
        {
            InitializeComponent();
            DataContext = new ToolBarViewModel(localServiceLocator) { IsStandAlone = isStandAlone };
        }
    }
}
