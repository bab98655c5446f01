using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    public class ExecutionObject
    {
        #region Field

        private AutoResetEvent _autoResetEve = new AutoResetEvent(false);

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
            Result = ExecutionFunc.Invoke();
            _autoResetEve.Set();
        }

        public object WaitResult()
        {
            _autoResetEve.WaitOne();
            return Result;
        }

        #endregion
    }
}
