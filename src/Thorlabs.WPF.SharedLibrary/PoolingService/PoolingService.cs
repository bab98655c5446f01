/*
 * Polls a device on its own thread. While started, each round sends one shared GetDeviceValueArgs
 * through the messenger, whose recipients fill it in, then waits Interval milliseconds. A
 * recipient that clears IsConnected pauses polling until StartPooling and triggers a
 * ConnectionDropedArgs message. _poolingEve gates the rounds, and _poolingStopEve lets StopPooling
 * wait for the current round to finish.
 */
using System.Threading;
using Thorlabs.WPF.SharedLibrary.MessengerArgs;
using GalaSoft.MvvmLight.Messaging;

namespace Thorlabs.WPF.SharedLibrary.PoolingService
{
    public class PoolingService : IPoolingService
    {
        private bool _isStopPooling;
        /// <summary>
        /// Set while no round is running, so StopPooling returns at once when polling has not
        /// started or has halted on a dropped connection.
        /// </summary>
        private ManualResetEvent _poolingStopEve = new ManualResetEvent(true);
        private ManualResetEvent _poolingEve = new ManualResetEvent(false);
        private GetDeviceValueArgs _poolingArgs = new GetDeviceValueArgs { IsConnected = true };
        private Thread _poolingThread;
        private int Interval=1000;
        GalaSoft.MvvmLight.Messaging.IMessenger messenger;


        public PoolingService(Messenger Messenger)
        {
            messenger = Messenger;
            // This is a foreground thread, and only Dispose ends its loop.
            _poolingThread = new Thread(OnPooling);
            _poolingThread.Start();
        }

        private void OnPooling()
        {
            while(!_isStopPooling)
            {
                // Blocks until StartPooling, or Dispose, opens the gate.
                _poolingEve.WaitOne();
                if (_isStopPooling)
                {
                    return;
                }

                _poolingStopEve.Reset();
                _poolingArgs.IsCanceled = false;
                messenger.Send(_poolingArgs);
                // IsConnected is read from the same object the recipients received, and it is
                // restored to true so the next round starts connected.
                if (!_poolingArgs.IsConnected)
                {
                    _poolingArgs.IsConnected = true;
                    _poolingEve.Reset();
                    _poolingStopEve.Set();
                    messenger.Send(new ConnectionDropedArgs
                    {
                        WarningMessage = _poolingArgs.WarningMessage,
                        IsShowWarning =true
                    });
                }
                else
                {
                    Thread.Sleep(Interval);
                    // Set after the sleep, so StopPooling also waits out the interval, up to
                    // Interval milliseconds.
                    _poolingStopEve.Set();
                }
            }
        }

        public void SetInterval(int interval)
        {
            // Takes effect on the next sleep; the value is in milliseconds.
            Interval = interval;
        }

        public void StopPooling()
        {
            _poolingEve.Reset();
            _poolingArgs.IsCanceled = true;
            _poolingStopEve.WaitOne();//等待刷新结束
        }

        public void StartPooling()
        {
            _poolingEve.Set();
        }

        /// <summary>
        /// 取消单次Pooling动作
        /// </summary>
        public void CancelSinglePooling()
        {
            _poolingArgs.IsCanceled = true;
        }

        public void Dispose()
        {
            _isStopPooling = true;
            _poolingArgs.IsCanceled = true;
            _poolingEve.Set();
            _poolingEve.Close();
        }
    }
}
