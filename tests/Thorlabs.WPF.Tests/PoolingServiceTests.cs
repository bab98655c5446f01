/*
 * Checks PoolingService against a real MvvmLight Messenger. Once started, it sends
 * GetDeviceValueArgs. When a receiver writes a warning and IsConnected false into those args, it
 * follows with ConnectionDropedArgs carrying the same warning with IsShowWarning set, and
 * StopPooling still returns.
 */
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Thorlabs.WPF.SharedLibrary.MessengerArgs;
using Thorlabs.WPF.SharedLibrary.PoolingService;
using Xunit;

namespace Thorlabs.WPF.Tests
{
    public class PoolingServiceTests
    {
        [Fact]
        public void StartedRound_SendsGetDeviceValueArgs()
        {
            var messenger = new Messenger();
            var polled = new ManualResetEventSlim();
            // The final true keeps the capturing lambda alive, since the messenger otherwise holds
            // its actions weakly.
            messenger.Register<GetDeviceValueArgs>(this, e => polled.Set(), true);
            var pooling = new PoolingService(messenger);
            pooling.SetInterval(10);

            pooling.StartPooling();

            Assert.True(polled.Wait(5000));
            pooling.Dispose();
        }

        [Fact]
        public void ReceiverMarksDeviceLost_ConnectionDropedArgsFollowWithWarning()
        {
            var messenger = new Messenger();
            var dropped = new ManualResetEventSlim();
            ConnectionDropedArgs dropArgs = null;
            // The receiver answers by writing into the args it was sent, which the service reads
            // back after sending.
            messenger.Register<GetDeviceValueArgs>(this, e =>
            {
                e.WarningMessage = "DeviceDropped";
                e.IsConnected = false;
            }, true);
            messenger.Register<ConnectionDropedArgs>(this, e =>
            {
                dropArgs = e;
                dropped.Set();
            }, true);
            var pooling = new PoolingService(messenger);

            pooling.StartPooling();

            Assert.True(dropped.Wait(5000));
            Assert.Equal("DeviceDropped", dropArgs.WarningMessage);
            Assert.True(dropArgs.IsShowWarning);
            // StopPooling runs on a background thread so that a stop that blocks fails the Join
            // after 5 seconds instead of hanging the run.
            var stop = new Thread(pooling.StopPooling) { IsBackground = true };
            stop.Start();
            Assert.True(stop.Join(5000));
            pooling.Dispose();
        }
    }
}
