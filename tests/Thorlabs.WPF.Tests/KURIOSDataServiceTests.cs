/*
 * KURIOSDataService with the simulated filter (stubs/FilterSimulator) behind it: connecting as
 * ToolBarViewModel.Connect does, the front panel's and the Settings page's calls waiting for their
 * result, the sequence, the fast switching table, and calls while not connected.
 */
using System;
using System.Linq;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.LCTF.Model;
using Thorlabs.WPF.SharedLibrary.Common;
using Thorlabs.WPF.SharedLibrary.DeviceDataService;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test starts
    /// with a closed service. The environment variables it clears are process-wide, so they must
    /// not leak into the next test.
    /// </summary>
    public class KURIOSDataServiceTests : IDisposable
    {
        #region Fields

        /// <summary>
        /// The generic command provider reaches the simulated filter here, so no hardware is
        /// needed.
        /// </summary>
        private readonly KURIOSDataService _dataService = new KURIOSDataService(GenericDeviceCommandProvider.Instance);

        #endregion

        #region Helpers

        public void Dispose()
        {
            _dataService.Dispose();
            // Resets the simulated model chosen by the fast switching theory, so later tests get
            // the default model.
            Environment.SetEnvironmentVariable("FILTERSIM_MODEL", null);
        }

        private void Open()
        {
            // SIM1 is the only port the simulator lists by default; the error text is only checked
            // in the failing case.
            Assert.True(_dataService.TryOpenDevice("SIM1", out string error));
        }

        private void Insert(int id, int wavelength, int interval, BandWidthModes mode)
        {
            // Inserting at an ID that is already taken pushes that step and the ones after it down
            // by one, as the sequence test shows.
            _dataService.Set_InsertSequence(new SequenceModel { ID = id, Wavelength = wavelength, Interval = interval, BandWidthModes = mode }, false);
        }

        /// <summary>
        /// The sequence read back, as "ID:wavelength/interval/mode" items.
        /// </summary>
        private string Steps()
        {
            // For example, two steps read back as "1:600/200/narrow 2:500/100/wide"; an empty
            // sequence gives "".
            return string.Join(" ", _dataService.Get_AllSequences().Select(s => s.ID + ":" + s.Wavelength + "/" + s.Interval + "/" + s.BandWidthModes));
        }

        #endregion

        #region Connecting

        [Fact]
        public void Connect_ListsOpensIdentifiesWaitsForCalibrationAndCloses()
        {
            // The list alternates id and description, so index 0 is the port to open and index 1
            // only describes it.
            var ports = _dataService.GetPorts();
            Assert.Equal(new[] { "SIM1", "LCTF simulated filter" }, ports);
            Assert.True(_dataService.TryOpenDevice(ports[0], out string error, 115200, 10));

            // Splitting on spaces and carriage returns puts the model in token 1. Token 2, with
            // its first two characters dropped, parses to 212300, and token 5 repeats token 2.
            string[] id = _dataService.Get_Id().Split(new char[] { ' ', '\r' });
            Assert.Equal("SIMFILTER", id[1]);
            Assert.Equal(212300, int.Parse(id[2].Remove(0, 2)));
            Assert.Equal(id[2], id[5]);
            // 420 to 730 is the wavelength range that the plug-in's SDK also reports for
            // SetWaveLength.
            var range = _dataService.Get_Specification();
            Assert.Equal(420, range.Min);
            Assert.Equal(730, range.Max);
            // The simulator reports Calibrating on the first two status queries and Ready on the
            // third, so a caller that polls must keep asking.
            Assert.Equal(TempStatus.Calibrating, _dataService.Get_Status());
            Assert.Equal(TempStatus.Calibrating, _dataService.Get_Status());
            Assert.Equal(TempStatus.Ready, _dataService.Get_Status());

            Assert.True(_dataService.TryCloseDevice());
            Assert.False(_dataService.IsConnected);
        }

        [Fact]
        public void TryOpenDevice_UnlistedPortFails()
        {
            // SIM9 is not among the listed ports, so opening fails with the generic message and
            // leaves the service disconnected.
            Assert.False(_dataService.TryOpenDevice("SIM9", out string error));
            Assert.Equal("Connect failed", error);
            Assert.False(_dataService.IsConnected);
        }

        [Fact]
        public void NotConnected_SyncCallThrowsAndAsyncCallIsDropped()
        {
            // With no device open, a getter throws DeviceException with the message
            // "DeviceDropped". Set_Wavelength called without its second argument throws nothing.
            Assert.Equal("DeviceDropped", Assert.Throws<DeviceException>(() => _dataService.Get_Wavelength()).Message);
            Assert.Null(Record.Exception(() => _dataService.Set_Wavelength(600)));
        }

        #endregion

        #region Front panel

        [Fact]
        public void FrontPanel_SetsWavelengthBandwidthAndManualMode()
        {
            Open();
            // Starts in Trigger/Internal so that the later switch back to Manual/None is a real
            // change that the read at the end can detect.
            _dataService.Set_OutputMode(ControlModes.Trigger, TriggerModes.Internal, false);

            _dataService.Set_Wavelength(600, false);
            _dataService.Set_BandwidthMode(BandWidthModes.narrow, false);
            _dataService.Set_OutputMode(ControlModes.Manual, TriggerModes.None, false);

            Assert.Equal(600, _dataService.Get_Wavelength());
            Assert.Equal(BandWidthModes.narrow, _dataService.Get_BandwidthMode());
            Assert.Equal(Tuple.Create(ControlModes.Manual, TriggerModes.None), _dataService.Get_OutputMode());
        }

        /// <summary>
        /// The third row shows that Trigger with TriggerModes.None reads back as External. Analog
        /// keeps whichever trigger mode was given.
        /// </summary>
        [Theory]
        [InlineData(ControlModes.Trigger, TriggerModes.Internal, TriggerModes.Internal)]
        [InlineData(ControlModes.Trigger, TriggerModes.External, TriggerModes.External)]
        [InlineData(ControlModes.Trigger, TriggerModes.None, TriggerModes.External)]
        [InlineData(ControlModes.Analog, TriggerModes.Internal, TriggerModes.Internal)]
        [InlineData(ControlModes.Analog, TriggerModes.External, TriggerModes.External)]
        public void OutputMode_ReadsBackControlAndTriggerMode(ControlModes mode, TriggerModes trigger, TriggerModes expected)
        {
            Open();

            _dataService.Set_OutputMode(mode, trigger, false);

            Assert.Equal(Tuple.Create(mode, expected), _dataService.Get_OutputMode());
        }

        #endregion

        #region Sequence

        [Fact]
        public void Sequence_InsertShiftsSetReplacesDeleteRemovesOne()
        {
            Open();

            // The second insert at ID 1 takes the first place and renumbers the earlier step to 2.
            Insert(1, 500, 100, BandWidthModes.wide);
            Insert(1, 600, 200, BandWidthModes.narrow);
            Assert.Equal("1:600/200/narrow 2:500/100/wide", Steps());

            // Set_SetSequence overwrites the step with the same ID in place; it neither adds a
            // step nor moves one.
            _dataService.Set_SetSequence(new SequenceModel { ID = 2, Wavelength = 650, Interval = 300, BandWidthModes = BandWidthModes.medium }, false);
            Assert.Equal("1:600/200/narrow 2:650/300/medium", Steps());

            // Deleting step 1 renumbers the remaining step from 2 to 1.
            _dataService.Set_DeleteSequence(1, false);
            Assert.Equal("1:650/300/medium", Steps());
        }

        [Fact]
        public void Sequence_DefaultsApplyToEveryStepAndDeleteZeroClears()
        {
            Open();
            Insert(1, 500, 100, BandWidthModes.wide);
            Insert(2, 600, 200, BandWidthModes.narrow);

            // Each default rewrites that field in every stored step, not just in new ones: both
            // steps become 700/50/medium.
            _dataService.Set_DefaultWavelength(700, false);
            _dataService.Set_DefaultIntervalTime(50, false);
            _dataService.Set_DefaultBandwidth((int)BandWidthModes.medium, false);
            Assert.Equal("1:700/50/medium 2:700/50/medium", Steps());

            // ID 0 does not name a step. It empties the whole sequence, so Steps returns "".
            _dataService.Set_DeleteSequence(0, false);
            Assert.Equal("", Steps());
        }

        #endregion

        #region Fast switching

        [Theory]
        [InlineData("SIMFILTER", 1)]
        [InlineData("KURIOS2-SIM", 2)]
        public void FastSwitchingOrTriggerData_ReadsTheGenerationsTable(string model, int generation)
        {
            // FILTERSIM_MODEL picks the model the simulator identifies as, and Dispose clears it
            // again.
            Environment.SetEnvironmentVariable("FILTERSIM_MODEL", model);
            Open();
            // KuriosGeneration is static, so it is shared across tests. Each test that reads the
            // table sets it itself after opening, pairing the generation with the model under
            // test.
            KuriosProduct.KuriosGeneration = generation;

            // Both generations give the same values at these cells: 5.0 at row 0, column 1 and 6.0
            // at row 1, column 0.
            double[,] times = _dataService.Get_FastSwitchingOrTriggerData(31);

            Assert.Equal(31, times.GetLength(0));
            Assert.Equal(5.0, times[0, 1]);
            Assert.Equal(6.0, times[1, 0]);
        }

        [Fact]
        public void FastSwitchingOrTriggerData_ShortReplyThrows()
        {
            Open();
            KuriosProduct.KuriosGeneration = 1;

            // Asking for one row more than the 31 that succeed throws DeviceException rather than
            // returning a padded table.
            Assert.Throws<DeviceException>(() => _dataService.Get_FastSwitchingOrTriggerData(32));
        }

        #endregion

        #region Settings page

        [Fact]
        public void Settings_SetsTriggerOutModesAndLeavesDarkMode()
        {
            Open();
            // A freshly opened simulator reports dark mode 1.
            Assert.Equal(1, _dataService.Get_DarkMode());

            _dataService.Set_TriggerOutSignalMode(WaveformMode.During, false);
            _dataService.Set_TriggerOutTimeMode(2, false);
            _dataService.Set_DarkMode(0, false);

            Assert.Equal(WaveformMode.During, _dataService.Get_TriggerOutSignalMode());
            Assert.Equal(2, _dataService.Get_TriggerOutTimeMode());
            // The trigger-out modes read back as set, but dark mode reads back 2 after being set
            // to 0.
            Assert.Equal(2, _dataService.Get_DarkMode());
        }

        #endregion
    }
}
