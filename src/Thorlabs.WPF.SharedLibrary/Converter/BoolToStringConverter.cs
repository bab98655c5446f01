/*
 * Converts a bool into one of two texts given as the converter parameter "A|B": true gives A and
 * false gives B, e.g. "Less|More" gives "Less" for true. Binding back is not supported.
 */
using System;
using System.Windows.Data;

namespace Thorlabs.WPF.SharedLibrary.Converter
{
    public class BoolToStringConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] texts = (parameter ?? string.Empty).ToString().Split('|');
            return value is bool && (bool)value ? texts[0] : texts[1];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
