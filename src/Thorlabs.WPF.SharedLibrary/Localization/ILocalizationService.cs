/*
 * Declares localization access: supported and current languages, switching by language object or
 * by name, string lookup by item key, WPF binding builders and a LanguageChanged notification.
 */
using System;
using System.Windows.Data;

namespace Thorlabs.WPF.SharedLibrary.Localization
{
    /// <summary>
    /// Has the same parameters as EventHandler and is the type of LanguageChanged below.
    /// </summary>
    public delegate void LanguageChangedHandler(object sender, EventArgs e);
    public interface ILocalizationService
    {
        ConfigurationElementCollection<SupportLanguage> SupportLanguages { get; set; }

        string GetString(string item);

        SupportLanguage CurrentLanguage { get; set; }
        void SetLanguage(SupportLanguage language);
        void SetLanguage(string languageName);
        Binding GetBindingExpress(string item);
        MultiBinding GetMultiBindingExpress(BindingBase bindings);

        event LanguageChangedHandler LanguageChanged;

    }
}
