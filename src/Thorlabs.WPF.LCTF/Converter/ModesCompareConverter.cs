/*
 * Binding converter that compares a bound enum value with the converter parameter by parsing the
 * value's text as BandWidthModes, then ControlModes, then TriggerModes. The first enum that
 * accepts the text decides which type the parameter must be. Because Enum.TryParse accepts any
 * integer string, a numeric value always parses as BandWidthModes. The value must be non-null,
 * unmatched text gives false, and binding back is not supported.
 */
using System;
using System.Windows.Data;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Converter
{
    public class ModesCompareConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BandWidthModes bandWidthModes;
            if (Enum.TryParse(value.ToString(), out bandWidthModes))
            {
                return bandWidthModes == (BandWidthModes)parameter;
            }
            ControlModes controlModes;
            if (Enum.TryParse(value.ToString(), out controlModes))
            {
                return controlModes == (ControlModes)parameter;
            }
            TriggerModes triggerModes;
            if (Enum.TryParse(value.ToString(), out triggerModes))
            {
                return triggerModes == (TriggerModes)parameter;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
