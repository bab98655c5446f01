/*
 * Wraps a function so one thread can run it through Invoke while another blocks in WaitResult
 * until Result has been stored.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    public class ExecutionObject
    {
        #region Field

        private ManualResetEventSlim _resultEve = new ManualResetEventSlim(false);

        #endregion

        #region Constructor
        public ExecutionObject(Func<object> target)
        {
            ExecutionFunc = target;
        }

        #endregion

        #region Property

        public Func<object> ExecutionFunc { get; private set; }

        public object Result { get; private set; }


        #endregion

        #region Method

        public void Invoke()
        {
            try
            {
                Result = ExecutionFunc.Invoke();
            }
            catch (Exception)
            {
                // A thrown exception is swallowed and reported as the boxed int -1.
                Result = -1;
            }
            // Set after Result is written on both paths; it is never reset, so later waits return
            // at once.
            _resultEve.Set();
        }

        public object WaitResult()
        {
            _resultEve.Wait();
            return Result;
        }

        #endregion
    }
}
