/*
 * Converts a text key into its localized text through a SupportLanguage object. As a single-value
 * converter, the key is fixed by the constructor and the bound value must be the SupportLanguage.
 * If it is not, the key itself is returned. As a multi-value converter, values[0] is the
 * SupportLanguage and values[1] is the key.
 */
using System;
using System.Windows.Data;
using Thorlabs.WPF.SharedLibrary.Localization;

namespace Thorlabs.WPF.SharedLibrary.Converter
{
    public class LocConverter : IValueConverter, IMultiValueConverter
    {
        private string _item;

        public LocConverter(){}

        public LocConverter(string item)
        {
            _item = item;
        }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var langProvider = value as SupportLanguage;
            if (langProvider == null)
            {
                // Returns the raw key, or null for an instance made with the parameterless
                // constructor.
                return _item;
            }

            return langProvider.Lookup(_item);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion

        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var langProvider = values[0] as SupportLanguage;
            if (langProvider == null)
            {
                // Returns null instead of the key while either binding has no usable value.
                return null;
            }

            if (values[1] == null)
            {
                return null;
            }
            // Overwrites the stored key, so a later single-value Convert on the same instance
            // looks up this key instead of the one from the constructor.
            _item = values[1].ToString();
            return langProvider.Lookup(_item);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
