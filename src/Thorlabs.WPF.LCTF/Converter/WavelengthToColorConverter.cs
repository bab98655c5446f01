/*
 * Turns a bound wavelength into a solid brush by parsing it as a number and passing it, rounded to
 * a whole number, to WavelengthHelper.Wavelength2Color; input that does not parse, including null,
 * gives an AliceBlue brush.
 */
using System;
using System.Windows.Data;
using Thorlabs.WPF.LCTF.Common;
using System.Windows.Media;

namespace Thorlabs.WPF.LCTF.Converter
{
    public class WavelengthToColorConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double res;
            if (double.TryParse(System.Convert.ToString(value), out res))
            {
                // double.TryParse here uses the current culture, and Math.Round rounds halves to
                // even, so 550.5 becomes 550 and 551.5 becomes 552.
                return new SolidColorBrush(WavelengthHelper.Wavelength2Color((int)Math.Round(res)));
            }
            else
            {
                return new SolidColorBrush(Colors.AliceBlue);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
