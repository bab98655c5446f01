/*
 * A device profile written to an XML file and read back through XmlSerializer, as the profile
 * buttons save and load it through RepositoryManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.Model;
using Thorlabs.WPF.SharedLibrary.Common;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class DeviceProfileModelTests
    {
        #region Tests

        /// <summary>
        /// Manual is stored alone; Trigger keeps its trigger mode and the sequence steps keep their
        /// order, interval and bandwidth mode.
        /// </summary>
        [Fact]
        public void Profile_ReadsBackWhatWasWritten()
        {
            DeviceProfileModel manual = RoundTrip(new DeviceProfileModel
            {
                Wavelength = 600,
                BandWidthMode = BandWidthModes.wide,
                ControlMode = ControlModes.Manual,
                Sequences = new List<SequenceModel>()
            });

            Assert.Equal(600, manual.Wavelength);
            Assert.Equal(BandWidthModes.wide, manual.BandWidthMode);
            Assert.Equal(ControlModes.Manual, manual.ControlMode);
            Assert.Equal(TriggerModes.None, manual.TriggerMode);
            Assert.Empty(manual.Sequences);

            DeviceProfileModel trigger = RoundTrip(new DeviceProfileModel
            {
                Wavelength = 500,
                BandWidthMode = BandWidthModes.narrow,
                ControlMode = ControlModes.Trigger,
                TriggerMode = TriggerModes.External,
                Sequences = new List<SequenceModel>
                {
                    new SequenceModel { Wavelength = 450, Interval = 100, BandWidthModes = BandWidthModes.wide },
                    new SequenceModel { Wavelength = 550, Interval = 200, BandWidthModes = BandWidthModes.medium },
                    new SequenceModel { Wavelength = 650, Interval = 300, BandWidthModes = BandWidthModes.black }
                }
            });

            Assert.Equal(500, trigger.Wavelength);
            Assert.Equal(BandWidthModes.narrow, trigger.BandWidthMode);
            Assert.Equal(ControlModes.Trigger, trigger.ControlMode);
            Assert.Equal(TriggerModes.External, trigger.TriggerMode);
            Assert.Equal(
                new[] { (1, 450, 100, BandWidthModes.wide), (2, 550, 200, BandWidthModes.medium), (3, 650, 300, BandWidthModes.black) },
                trigger.Sequences.Select(s => (s.ID, s.Wavelength, s.Interval, s.BandWidthModes)));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the profile to a temporary file and reads it back.
        /// </summary>
        private static DeviceProfileModel RoundTrip(DeviceProfileModel profile)
        {
            string path = Path.GetTempFileName();
            try
            {
                RepositoryManager.WriteProfile(path, profile);
                return RepositoryManager.ReadProfile<DeviceProfileModel>(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        #endregion
    }
}
