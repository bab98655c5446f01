/*
 * Stores the values of one sequence step and tells listeners when any of them changes. Each setter
 * ignores a value equal to the stored one, stores the new value, and then calls
 * RaisePropertyChanged with the property's name. Wavelength is also clamped to the device range
 * before it is stored.
 */
using System.Linq;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.Model
{
    public class SequenceModel : System.ComponentModel.INotifyPropertyChanged
    {
        private int _id;

        public int ID
        {
            get { return _id; }
            set
            {
                // Returning early on an equal value means assigning the current value raises no
                // event.
                if (value == _id) return;
                _id = value;
                // The name passed here must match the property name exactly, or bound screens will
                // not refresh.
                RaisePropertyChanged("ID");
            }
        }

        private int _wl;
        public int Wavelength
        {
            get { return _wl; }
            set
            {
                // This check compares the raw input with the stored value, which may have been
                // clamped. Setting the same out-of-range value twice therefore stores the limit
                // again and raises the event both times.
                if (value == _wl) return;
                // Both limits are inclusive: any value at or beyond a limit is stored as that
                // limit.
                if (value <= WavelengthHelper.DeviceWavelengthRange.Min)
                {
                    _wl = WavelengthHelper.DeviceWavelengthRange.Min;
                }
                else if (value >= WavelengthHelper.DeviceWavelengthRange.Max)
                {
                    _wl = WavelengthHelper.DeviceWavelengthRange.Max;
                }
                else
                {
                    _wl = value;
                }
                RaisePropertyChanged("Wavelength");
            }
        }

        private int _interval;
        public int Interval
        {
            get { return _interval; }
            set
            {
                if (value == _interval) return;
                _interval = value;
                RaisePropertyChanged("Interval");
            }
        }

        private BandWidthModes _bandWidthModes;
        public BandWidthModes BandWidthModes
        {
            get { return _bandWidthModes; }
            set
            {
                if (value == _bandWidthModes)
                    return;
                _bandWidthModes = value;
                RaisePropertyChanged("BandWidthModes");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            // take a copy to prevent thread issues
            var handler = PropertyChanged;
            // With no subscribers the handler is null, and nothing is raised.
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
