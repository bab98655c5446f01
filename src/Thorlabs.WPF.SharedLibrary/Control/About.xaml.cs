/*
 * The "About" option page: the product's long display name, the program version from the
 * application settings and the company web site.
 */
using System.Configuration;
using System.Windows.Controls;

namespace Thorlabs.WPF.SharedLibrary.Control
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
            VersionText.Text = ConfigurationManager.AppSettings["Version"];
        }
    }
}
