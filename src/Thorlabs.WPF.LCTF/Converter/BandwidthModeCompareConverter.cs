/*
 * Binding converter that reports whether the mode given as the converter parameter appears in a
 * bound list of bandwidth modes. A null list gives false. Value and parameter are cast directly,
 * so they must be a List<BandWidthModes> and a boxed BandWidthModes. Binding back is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Converter
{
    public class BandwidthModeCompareConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<BandWidthModes> list = (List<BandWidthModes>)value;
            BandWidthModes mode = (BandWidthModes)parameter;

            if (list != null)
            {
                foreach (BandWidthModes m in list)
                {
                    if (mode == m)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
