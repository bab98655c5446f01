/*
 * Holds the application's single localization state. It reads the supported languages and the
 * entry-file folder from the "localization" config section, restores the saved language from the
 * personalization settings, and serves translated strings and WPF bindings. SetLanguage sets
 * CurrentLanguage, which loads that language's entry file and notifies bindings and
 * LanguageChanged, and then writes the name back to the personalization config. Bindings from
 * GetBindingExpress and GetMultiBindingExpress watch CurrentLanguage, so UI text is converted
 * again whenever it changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Windows.Data;
using Thorlabs.WPF.SharedLibrary.Logger;
using GalaSoft.MvvmLight;
using Thorlabs.WPF.SharedLibrary.Converter;

namespace Thorlabs.WPF.SharedLibrary.Localization
{
    public class LocalizationService : ViewModelBase, ILocalizationService
    {
        private const string curLanKey = "currentLanguage";
        /// <summary>
        /// Folder of the entry files: the install directory joined with the section's location. It
        /// stays null when the section is missing.
        /// </summary>
        private string LocFileDir;
        #region public method
        private SupportLanguage _currentLanguage;
        private static readonly ILocalizationService instance;

        public ConfigurationElementCollection<SupportLanguage> SupportLanguages { get; set; }

        /// <summary>
        ///     返回当前支持的语言
        /// </summary>
        public SupportLanguage CurrentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            set
            {
                if (Object.Equals(_currentLanguage, value))
                {
                    return;
                }

                _currentLanguage = value;
                // The entry file is loaded before notifying, so bindings that re-read
                // CurrentLanguage find its strings. If loading throws, the field already holds the
                // new language and no notification is sent.
                _currentLanguage.InitLocalizer(Path.Combine(LocFileDir, _currentLanguage.MetadataFileName));
                RaisePropertyChanged(() => this.CurrentLanguage);
                if (LanguageChanged != null)
                    LanguageChanged(this, new EventArgs());
            }
        }

        private void InitFromConfigFile()
        {
            LocalizationConfig section = ThorlabsProduct.AppConfig.GetSection("localization") as LocalizationConfig;
            // Without the section, SupportLanguages stays null, so SetLanguage by name finds no
            // match and the setter that uses LocFileDir is never reached.
            if (section == null) return;
            SupportLanguages = section.SupportLanguages;
            LocFileDir = Path.Combine(ThorlabsProduct.InstallDirectory, section.LocationDir);
        }

        public static ILocalizationService GetInstance()
        {
            return instance;
        }

        static LocalizationService()
        {
            instance = new LocalizationService();
        }
        private LocalizationService()
        {
            InitFromConfigFile();

            //如果没有设置，取默认值
            if (!ThorlabsProduct.PersonalizationConfig.AppSettings.Settings.AllKeys.Contains(curLanKey))
            {
                SetLanguage("en-US");
                return;
            }

            KeyValueConfigurationElement curLanElem = ThorlabsProduct.PersonalizationConfig.AppSettings.Settings[curLanKey];
            // An empty saved value also falls back to en-US. A saved name that matches no
            // configured language leaves CurrentLanguage null.
            if (curLanElem.Value!=String.Empty)
            {
                SetLanguage(curLanElem.Value);
                return;
            }
            SetLanguage("en-US");
        }

        /// <summary>
        /// 通过全名的设置当前语言，若不存在则不做更改
        /// </summary>
        public void SetLanguage(string languageName)
        {
            // Matches LanguageName exactly and takes the first match. No match, or no language
            // list, gives null, which the overload below ignores.
            SupportLanguage s = SupportLanguages?.Cast<SupportLanguage>().FirstOrDefault(w => w.LanguageName == languageName);
            SetLanguage(s);
        }

        public void SetLanguage(SupportLanguage language)
        {
            if (language == null)
            {
                return;
            }

            CurrentLanguage = language;

            //set config
            Configuration c = ThorlabsProduct.PersonalizationConfig;
            // The name is written and saved even when it equals the current language, because the
            // setter's early return does not cover this part. A failed save is only logged.
            if (!c.AppSettings.Settings.AllKeys.Contains(curLanKey))
            {
                c.AppSettings.Settings.Add(curLanKey, language.LanguageName);
            }
            else
            {
                c.AppSettings.Settings[curLanKey].Value = language.LanguageName;
            }
            try
            {
                c.Save(ConfigurationSaveMode.Modified);
            }
            catch (Exception e)
            {
                LogHelper.Error("Configuration Save Failed!", e);
            }
        }

        /// <summary>
        ///     查询/获取本地化的字符串
        ///     如果没有本地化值，返回传入字符串
        /// </summary>
        /// <param name="item">查询的Key</param>
        /// <returns>@item的本地化的字符串</returns>
        public string GetString(string item)
        {
            try
            {
                // Lookup returns the key itself when it has no entry. The catch handles a throw,
                // for example when no language is set or its file never loaded, and also returns
                // the key.
                return CurrentLanguage.Lookup(item);
            }
            catch
            {
                LogHelper.Warn(string.Format("Localization missing.  Item: {0}", item));
                return item;
            }
        }

        /// <summary>
        ///     获取item的本地化的Binding
        /// </summary>
        /// <param name="item">查询的Key</param>
        /// <returns>@item的本地化的Binding</returns>
        public Binding GetBindingExpress(string item)
        {
            // The source value is CurrentLanguage and the item travels inside the converter, so
            // each language change re-runs the conversion for this item.
            Binding locBinding = new Binding("CurrentLanguage")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                Converter = new LocConverter(item),
            };
            return locBinding;
        }
        #endregion

        #region event
        public event LanguageChangedHandler LanguageChanged;
        #endregion

        /// <summary>
        ///     获取Multibinding的格式化本地化Binding
        /// </summary>
        /// <param name="binding">需要格式化的</param>
        public MultiBinding GetMultiBindingExpress(BindingBase binding)
        {
            Binding b1 = new Binding("CurrentLanguage")
            {
                Source = this,
                Mode = BindingMode.TwoWay
            };

            MultiBinding mb = new MultiBinding
            {
                Mode = BindingMode.TwoWay
            };
            // The language is added first and the caller's binding second, which is the order the
            // converter receives their values. A change in either re-runs it.
            mb.Bindings.Add(b1);
            mb.Bindings.Add(binding);

            mb.Converter = new LocConverter();

            return mb;
        }
    }
}
