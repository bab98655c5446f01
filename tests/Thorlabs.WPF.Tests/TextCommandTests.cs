/*
 * The text commands of both data services with the simulated filter behind them: a set, a query
 * whose echo reply is parsed, and an undefined command's error text; and a queued call that throws.
 */
using System;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.SharedLibrary.DeviceDataService;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class TextCommandTests
    {
        [Fact]
        public void DataServicesDataService_SetsQueriesAndReportsUndefined()
        {
            // Opening SIM1 reaches the simulated filter; the error variable declared here is
            // reused by every later call.
            var dataService = new KURIOSDataService(GenericDeviceCommandProvider.Instance);
            try
            {
                Assert.True(dataService.TryOpenDevice("SIM1", out string error));

                Assert.True(dataService.TrySetDeviceValue("GAIN=5", out error));
                // The query reads back the value the set before it stored.
                Assert.Equal("5", dataService.TryGetDeviceValue("GAIN?"));
                // A query the simulated filter doesn't define gives null and leaves its error text
                // in error.
                Assert.Null(dataService.TryGetDeviceValue("OFFSET?", 256, out error));
                Assert.Equal("cmd not defined", error);
                Assert.False(dataService.TrySetDeviceValue("OFFSET", out error));
                Assert.Equal("cmd not defined", error);
            }
            finally
            {
                // Disposing in finally releases the device even when an assertion fails, so the
                // next test can open it again.
                dataService.Dispose();
            }
        }

        [Fact]
        public void DeviceDataService_SetsQueriesAndReportsUndefined()
        {
            // The same checks through the other data service, without the failing set.
            var dataService = new DataService();
            try
            {
                Assert.True(dataService.TryOpenDevice("SIM1", out string error));

                Assert.True(dataService.TrySetDeviceValue("GAIN=5", out error));
                Assert.Equal("5", dataService.TryGetDeviceValue("GAIN?"));
                Assert.Null(dataService.TryGetDeviceValue("OFFSET?", 256, out error));
                Assert.Equal("cmd not defined", error);
            }
            finally
            {
                dataService.Dispose();
            }
        }

        [Fact]
        public void QueuedCallThatThrows_GivesMinusOneToTheWaitingCaller()
        {
            // Both queued-call types are tried; the first is written out in full to name the one
            // in SharedLibrary.DataServices.
            var dataServicesCall = new Thorlabs.WPF.SharedLibrary.DataServices.ExecutionObject(() => throw new InvalidOperationException());
            var deviceDataServiceCall = new ExecutionObject(() => throw new InvalidOperationException());

            // Invoke catches the delegate's exception, so none escapes here.
            dataServicesCall.Invoke();
            deviceDataServiceCall.Invoke();

            // -1 is what the waiting caller sees in place of the exception.
            Assert.Equal(-1, dataServicesCall.WaitResult());
            Assert.Equal(-1, deviceDataServiceCall.WaitResult());
        }
    }
}
