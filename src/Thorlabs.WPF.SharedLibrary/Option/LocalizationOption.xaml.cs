/*
 * Settings page that lists the configured languages and switches the shared localization service
 * to the one the user picks.
 */
using System.Windows;
using System.Windows.Controls;
using Thorlabs.WPF.SharedLibrary.Localization;
using Microsoft.Practices.ServiceLocation;

namespace Thorlabs.WPF.SharedLibrary.Option
{
    /// <summary>
    /// LocalizationOption.xaml 的交互逻辑
    /// </summary>
    public partial class LocalizationOption : UserControl
    {
        ILocalizationService locService;
        public LocalizationOption()
        {
            InitializeComponent();
            // Setting ItemsSource throws while Items has entries, so any items declared in XAML
            // are removed first.
            LanguageItems.Items.Clear();

            locService = ServiceLocator.Current.GetInstance<ILocalizationService>();
            LanguageItems.ItemsSource = locService.SupportLanguages;
            LanguageItems.SelectedItem = locService.CurrentLanguage;
            // Subscribing after preselecting the current language keeps that initial selection
            // from calling SetLanguage.
            LanguageItems.SelectionChanged += new SelectionChangedEventHandler(LanguageItemsSelectionChanged);
        }

        /// <summary>
        /// 显式的设置当前的语言
        /// </summary>
        private void LanguageItemsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SupportLanguage currentLanguage= locService.CurrentLanguage;
            // Reference check: re-selecting the active language does nothing, because SetLanguage
            // would otherwise rewrite the saved setting.
            if (currentLanguage == LanguageItems.SelectedItem)
            {
                return;
            }

            SupportLanguage checkItem = LanguageItems.SelectedItem as SupportLanguage;
            if (checkItem != null)
            {
                locService.SetLanguage(checkItem);
            }
        }
    }
}
