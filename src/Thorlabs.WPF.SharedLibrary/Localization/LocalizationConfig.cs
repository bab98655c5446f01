/*
 * Maps a configuration section with a required locationDir string and a required supportlanguages
 * collection of SupportLanguage elements.
 */
using System.Configuration;

namespace Thorlabs.WPF.SharedLibrary.Localization
{
    public class LocalizationConfig: ConfigurationSection
    {
        [ConfigurationProperty("locationDir", IsRequired = true)]
        public string LocationDir
        {
            // The indexer key must match the ConfigurationProperty name exactly, or the value is
            // not found.
            get { return (string)this["locationDir"]; }
            set { this["locationDir"] = value; }
        }

        [ConfigurationProperty("supportlanguages", IsRequired = true)]
        public ConfigurationElementCollection<SupportLanguage> SupportLanguages
        {
            get { return ((ConfigurationElementCollection<SupportLanguage>)(this["supportlanguages"])); }
        }
    }
}
