/*
 * Holds the wavelength range of the connected filter and turns a wavelength into the colour that
 * light of that wavelength looks like. The range starts as a typical visible filter's, so that the
 * 550 nm default step fits before any device has been connected.
 */
using System.Windows.Media;

namespace Thorlabs.WPF.LCTF.Common
{
    public static class WavelengthHelper
    {
        #region Properties

        /// <summary>
        /// Gets or sets the wavelength range of the connected filter, in nm.
        /// </summary>
        public static Range<int> DeviceWavelengthRange { get; set; } = new Range<int>(420, 730);

        #endregion

        #region Public Methods

        /// <summary>
        /// Gives the colour of light at the wavelength in nm, by linear steps between violet, blue,
        /// cyan, green, yellow and red; outside 380 to 780 nm the light is not seen and gives black.
        /// </summary>
        public static Color Wavelength2Color(int nm)
        {
            double red = 0, green = 0, blue = 0;
            if (nm >= 380 && nm < 440)
            {
                red = (440 - nm) / 60.0;
                blue = 1;
            }
            else if (nm >= 440 && nm < 490)
            {
                green = (nm - 440) / 50.0;
                blue = 1;
            }
            else if (nm >= 490 && nm < 510)
            {
                green = 1;
                blue = (510 - nm) / 20.0;
            }
            else if (nm >= 510 && nm < 580)
            {
                red = (nm - 510) / 70.0;
                green = 1;
            }
            else if (nm >= 580 && nm < 645)
            {
                red = 1;
                green = (645 - nm) / 65.0;
            }
            else if (nm >= 645 && nm <= 780)
            {
                red = 1;
            }
            return Color.FromRgb((byte)(red * 255), (byte)(green * 255), (byte)(blue * 255));
        }

        #endregion
    }
}
