/*
 * Describes one language entry of the localization config section: its culture name, optional
 * display text and entry-file name. Once InitLocalizer has read that XML file, it answers string
 * lookups from an in-memory dictionary. LanguageDisplay and Culture derive the list text from the
 * name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Configuration;

namespace Thorlabs.WPF.SharedLibrary.Localization
{
    /// <summary>
    ///   支持的语言
    /// </summary>
    public class SupportLanguage :ConfigurationElement
    {
        private Dictionary<string, string> _localizer;
        [ConfigurationProperty("name", IsRequired = true)]
        public string LanguageName { get{ return (string)base["name"]; } }
        [ConfigurationProperty("display", IsRequired = false)]
        public string UserDefinedDisplayName { get { return (string)base["display"]; } }
        [ConfigurationProperty("file", IsRequired = true)]
        public string MetadataFileName { get { return (string)base["file"]; } }

        public string LanguageDisplay
        {
            get
            {
                // Falls back in order: first the configured display text if it is not blank, then
                // the culture's native name and three-letter Windows name joined by two spaces
                // (en-US gives "English (United States)  ENU"), then the raw LanguageName.
                if (UserDefinedDisplayName == null ||
                    string.IsNullOrEmpty(UserDefinedDisplayName.Trim()))
                {
                    if (Culture != null)
                        return Culture.NativeName +"  " +Culture.ThreeLetterWindowsLanguageName;
                    return LanguageName;
                }

                return UserDefinedDisplayName;
            }
        }

        /// <summary>
        /// 返回当前语言的Culture
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                try
                {
                    //LanguageName is a cultureName like zh-CN or en-US
                    return CultureInfo.GetCultureInfo(LanguageName);
                }
                catch (CultureNotFoundException)
                {
                    try
                    {
                        return CultureInfo.CreateSpecificCulture(LanguageName);
                    }
                    catch (CultureNotFoundException)
                    {
                        // Not a culture name either: LanguageDisplay then shows the name itself.
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// 从指定文件初始化本地化，若文件不存在，抛异常
        /// </summary>
        public void InitLocalizer(string Path)
        {
            // Each language loads its file once. If XElement.Load throws, _localizer stays null
            // and the next call tries again.
            if(_localizer != null){
                return;
            }

            XElement root = XElement.Load(Path);
            // Only direct children named Entry are read. The item attribute is the key and the
            // element text is the value; a repeated key keeps its first value.
            var query = from ele in root.Elements("Entry")
                        select ele;
            _localizer = new Dictionary<string, string>();
            foreach (var item in query)
            {
                if (!_localizer.ContainsKey(item.Attribute("item").Value))
                    _localizer.Add(item.Attribute("item").Value, item.Value);
            }
        }

        /// <summary>
        /// 查询当前项的本地化字符串
        /// </summary>
        /// <param name="item">查询值</param>
        /// <returns>返回本地化string或者字符</returns>
        public string Lookup(string item)
        {
            // Null in gives null. A key absent from the file comes back unchanged, so "Save" with
            // no entry returns "Save". Before InitLocalizer succeeds, _localizer is null and this
            // throws.
            if (item == null) return null;
            if (_localizer.ContainsKey(item))
                return _localizer[item];
            return item;
        }
    }
}
