/*
 * Scales a numeric binding by a factor given as the converter parameter. Convert multiplies by the
 * factor and ConvertBack divides by it, e.g. "2.5" with parameter "4" gives 10, and 10 back gives
 * 2.5. Both the value and the factor are parsed with the binding culture.
 */
using System;
using System.Windows.Data;

namespace Thorlabs.WPF.SharedLibrary.Converter
{
    public class ScalarValueConverter : IValueConverter
    {
        #region IValueConverter members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = double.Parse(value.ToString(), culture);
            // Without a parameter, the value is only parsed and returned as a double.
            if (parameter != null)
            {
                val *= double.Parse(parameter.ToString(), culture);
            }

            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = double.Parse(value.ToString(), culture);
            if (parameter != null)
            {
                val /= double.Parse(parameter.ToString(), culture);
            }

            return val;
        }

        #endregion
    }
}
