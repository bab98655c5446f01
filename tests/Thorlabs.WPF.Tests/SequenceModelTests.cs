/*
 * A sequence step's wavelength is held to the filter's wavelength range.
 */
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.Model;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class SequenceModelTests
    {
        #region Tests

        /// <summary>
        /// A wavelength beyond either end of the range is stored as that end; one inside is kept.
        /// </summary>
        [Fact]
        public void Wavelength_IsHeldToDeviceRange()
        {
            Range<int> range = WavelengthHelper.DeviceWavelengthRange;
            var step = new SequenceModel();

            step.Wavelength = range.Min - 50;
            Assert.Equal(range.Min, step.Wavelength);

            step.Wavelength = range.Max + 50;
            Assert.Equal(range.Max, step.Wavelength);

            step.Wavelength = range.Min + 1;
            Assert.Equal(range.Min + 1, step.Wavelength);
        }

        #endregion
    }
}
