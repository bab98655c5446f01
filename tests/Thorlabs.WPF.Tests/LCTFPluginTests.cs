/*
 * The plug-in's SDK on a locator built as LCTFPlugin.InitializeService builds it, and the entry's
 * device list, with the simulated filter behind them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Thorlabs.PluginInterfaces;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.LCTF.Plugin;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Xunit;
using GenericDeviceCommandProvider = Thorlabs.WPF.SharedLibrary.DeviceDataService.GenericDeviceCommandProvider;

namespace Thorlabs.WPF.Tests
{
    /// <summary>
    /// A fresh instance per test gives each test its own open device and its own SDK; Dispose
    /// closes the device and clears the port list that the entry theory sets.
    /// </summary>
    public class LCTFPluginTests : IDisposable
    {
        #region Fields

        private readonly KURIOSDataService _dataService = new KURIOSDataService(GenericDeviceCommandProvider.Instance);
        private readonly LCTFSDK _sdk;

        #endregion

        #region Helpers

        public LCTFPluginTests()
        {
            // The container holds the messenger and the data service that the SDK looks up. The
            // device is opened before the SDK is built, so the SDK works on a connected service
            // from the start.
            var container = new UnityContainer();
            container.RegisterInstance<IMessenger>(new Messenger());
            container.RegisterInstance<DataService>(_dataService);
            Assert.True(_dataService.TryOpenDevice("SIM1", out string error));
            _sdk = new LCTFSDK(new UnityServiceLocator(container));
        }

        public void Dispose()
        {
            _dataService.Dispose();
            // Clears the process-wide port list so that other tests get the simulator's default
            // ports.
            Environment.SetEnvironmentVariable("FILTERSIM_PORTS", null);
        }

        #endregion

        #region SDK

        [Fact]
        public void GetActions_GivesTheFourActionsWithTheirParameters()
        {
            // GetActions returns JSON, and reading it back as DeviceAction objects checks it
            // against the host's contract.
            var actions = JsonConvert.DeserializeObject<List<DeviceAction>>(_sdk.GetActions());

            Assert.Equal(new[] { "GetWaveLength", "GetBandWidthMode", "SetWaveLength", "SetBandWidthMode" }, actions.Select(a => a.Name));
            // A getter takes no parameters, so its list is absent (null) rather than empty.
            Assert.Null(actions[0].Parameters);
            // This mapping is what the host uses to turn a bandwidth mode into a number:
            // SetBandWidthMode 4 means narrow.
            Assert.Equal("1:black,2:wide,3:medium,4:narrow", actions[1].EnumDefinition);
            ActionParameter wavelength = actions[2].Parameters.Single();
            // Min and max match the simulator's specification range of 420 to 730.
            Assert.Equal(new object[] { "WaveLength", BaseType.Int, 420.0, 730.0, "nm" }, new object[] { wavelength.Name, wavelength.ParamType, wavelength.Min, wavelength.Max, wavelength.Unit });
            Assert.Equal(BaseType.Enum, actions[3].Parameters.Single().ParamType);
        }

        [Fact]
        public void WaveLength_SetsTruncatedAndReadsBack()
        {
            // 600.9 reads back as 600, so the value is truncated, not rounded.
            _sdk.InvokeNonQueryAction("SetWaveLength", 600.9);

            _sdk.InvokeQueryAction("GetWaveLength", out double value);
            Assert.Equal(600, value);
        }

        [Fact]
        public void BandWidthMode_SetsReadsBackAndRejectsFraction()
        {
            _sdk.InvokeNonQueryAction("SetBandWidthMode", 4);

            _sdk.InvokeQueryAction("GetBandWidthMode", out double value);
            Assert.Equal(4, value);
            // A fractional value cannot name an enum entry, so 2.5 is refused with a plain
            // Exception instead of being truncated like the wavelength.
            Assert.Equal("Wrong Parameters", Assert.Throws<Exception>(() => _sdk.InvokeNonQueryAction("SetBandWidthMode", 2.5)).Message);
        }

        [Fact]
        public void UnknownAction_Throws()
        {
            // A name outside the four actions throws for both query and non-query calls.
            Assert.Throws<Exception>(() => _sdk.InvokeQueryAction("GetTemperature", out double value));
            Assert.Throws<Exception>(() => _sdk.InvokeNonQueryAction("SetTemperature", 25));
        }

        #endregion

        #region Entry

        [Theory]
        [InlineData("A1,LCTF unit,B2,other,C3,small lctf", "A1,C3")]
        [InlineData("B2,other", "")]
        [InlineData("A1,LCTF unit,B2", "A1")]
        public void GetAvailableDevices_KeepsIdsWhoseDescriptionHoldsTheShortName(string ports, string expected)
        {
            // The list alternates id and description. Only ids whose description contains the
            // short name are kept: "LCTF unit" and "small lctf" both match, so case does not
            // matter. A trailing id with no description, as B2 in the third row, is dropped.
            Environment.SetEnvironmentVariable("FILTERSIM_PORTS", ports);

            // The call returns 0 even when no device matches; in that case the list is empty.
            Assert.Equal(0, new LCTFPluginEntry().GetAvailableDevices(out string devices));
            Assert.Equal(expected, devices);
        }

        #endregion
    }
}
