/*
 * Runs commands on a device handle from a command provider and keeps them in order on one worker
 * thread. Callers wrap a provider call in an ExecutionObject, add it to SerialQueue and signal
 * _autoResetEve. Most callers then block in WaitResult until the worker has run the call, while
 * the fire-and-forget and callback forms return at once. Opening a device, listing ports and
 * setting the timeout call the provider directly on the caller's thread. IsConnected and
 * _deviceHandle together decide whether commands are accepted. Dispose closes the device through
 * the queue and then stops the worker loop.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using System.Linq;

namespace Thorlabs.WPF.SharedLibrary.DataServices
{
    public abstract class DataService
    {
        private volatile bool _isStopQueue;
        private Thread _queueThread;

        protected ConcurrentQueue<ExecutionObject> SerialQueue;
        protected AutoResetEvent _autoResetEve = new AutoResetEvent(false);
        /// <summary>
        /// A value of -1 means no device is open. Any handle &gt;= 0 counts as open.
        /// </summary>
        protected int _deviceHandle = -1;
        protected IGenericDeviceCommandProvider commandProvider;

        public bool IsConnected { get; private set; }
        public string SerialNO { get; private set; }

        public DataService(IGenericDeviceCommandProvider iGenericDeviceCommandProvider)
        {
            SerialQueue = new ConcurrentQueue<ExecutionObject>();
            _queueThread = new Thread(QueueExecution);
            // The worker starts as soon as the object is built and runs until Dispose sets
            // _isStopQueue.
            _queueThread.Start();
            commandProvider = iGenericDeviceCommandProvider;
        }

        private void QueueExecution()
        {
            ExecutionObject executionObject = null;
            while (!_isStopQueue)
            {
                // An AutoResetEvent merges several Set calls into one wake-up, so the inner loop
                // empties the whole queue each time. Otherwise an item added during a burst of
                // calls could wait until the next signal.
                _autoResetEve.WaitOne();
                while (!SerialQueue.IsEmpty)
                {
                    if (SerialQueue.TryDequeue(out executionObject))
                    {
                        executionObject.Invoke();
                    }
                }
            }
        }

        public void GetLocker()
        {
            // Takes a monitor on the SerialQueue object. ReleaseLocker must be called on the same
            // thread. The worker loop does not take this monitor, so it only orders callers that
            // use these two methods.
            Monitor.Enter(SerialQueue);
        }

        public void ReleaseLocker()
        {
            Monitor.Exit(SerialQueue);
        }       

        /// <summary>
        /// Bypasses the queue. A nonzero code or any exception from the provider is turned into
        /// false.
        /// </summary>
        public bool TrySetTimeout(int time)
        {
            try
            {
                return commandProvider.Timeout(_deviceHandle, time) == 0;
            }
            catch
            {
                return false;
            }
        }

        public List<string> GetPorts()
        {
            string[] ports = null;
            try
            {
                byte[] buffer = new byte[256];

                // The provider fills up to 256 bytes with a comma-separated list. Trailing NULs
                // are trimmed before the split, e.g. "COM3,COM4\0\0..." gives ["COM3","COM4"].
                commandProvider.List(buffer, 256);
                var t = Encoding.UTF8.GetString(buffer, 0, 255);
                ports = t.TrimEnd('\0').Split(',');
            }
            catch
            {
                
            }

            // The list stays null when the provider throws, so the caller gets null in that case.
            if (ports == null || ports.Length == 0)
            {
                return null;
            }
            return ports.Where(result=>!result.StartsWith("\0", StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// Runs directly on the caller's thread, not through the queue. Any handle already open is
        /// closed before the new open is attempted.
        /// </summary>
        public bool TryOpenDevice(string serialNo, out string error, int baudRate = 115200, int timeout = 3)
        {
            error = null;
            try
            {
                if (_deviceHandle >= 0)
                {
                    commandProvider.Close(_deviceHandle);
                    _deviceHandle = -1;
                }
                _deviceHandle = commandProvider.Open(serialNo, baudRate, timeout);
                if (_deviceHandle >= 0)
                {
                    SerialNO = serialNo;
                    IsConnected = true;
                    return true;
                }
                IsConnected = false;
                SerialNO = "";
                error = "Connect failed";
                return false;
            }
            catch (Exception e)
            {
                IsConnected = false;
                SerialNO = "";
                error = e.Message;
                return false;
            }
        }

        public bool TryCloseDevice()
        {
            // IsConnected is cleared first, so commands from other threads are refused while the
            // close waits in the queue. Commands already queued still run before the close.
            IsConnected = false;
            Func<object> closefunc = () =>
            {
                if (_deviceHandle >= 0)
                {
                    commandProvider.Close(_deviceHandle);
                }
                SerialNO = "";
                _deviceHandle = -1;
                // The lambda always returns 0, so the method reports true once the worker has run
                // it.
                return 0;
            };
            ExecutionObject execution = new ExecutionObject(closefunc);
            SerialQueue.Enqueue(execution);
            _autoResetEve.Set();
            int result = (int)execution.WaitResult();
            return result == 0;
        }

        public bool TrySetDeviceValue(string command, out string error)
        {
            error = null;
            Func<object> setFunc = () => { return commandProvider.Set(_deviceHandle, command, 256); };
            ExecutionObject execution = new ExecutionObject(setFunc);
            // The ExecutionObject is built before this check, but it is only queued when
            // connected.
            if (!IsConnected || _deviceHandle < 0)
            {
                error = "connection is closed";
                return false;
            }

            SerialQueue.Enqueue(execution);
            _autoResetEve.Set();
            int result = (int)execution.WaitResult();
            // Provider codes: 0 means success, 234 undefined command, 235 and 236 both time out,
            // 237 invalid string buffer. Any other code is reported as unknown.
            switch (result)
            {
                case 0:
                    error = null;
                    break;
                case 234:
                    error = "cmd not defined";
                    break;
                case 235:
                    error = "time out";
                    break;
                case 236:
                    error = "time out";
                    break;
                case 237:
                    error = "invalid string buffer";
                    break;
                default:
                    error = "unknown error";
                    break;
            }
            return result == 0;
        }

        /// <summary>
        /// Fire-and-forget form: returns as soon as the command is queued, and the provider's
        /// result is thrown away.
        /// </summary>
        public void TrySetDeviceValue(string command)
        {
            Func<object> setFunc = () => { return commandProvider.Set(_deviceHandle, command, 256); };
            ExecutionObject execution = new ExecutionObject(setFunc);
            if (!IsConnected || _deviceHandle < 0)
            {
                return;
            }
            SerialQueue.Enqueue(execution);
            _autoResetEve.Set();
        }

        /// <summary>
        /// Returns right after queuing. The worker later passes success and an error text to
        /// callBack. An exception from the provider gives result -1 together with the exception
        /// message.
        /// </summary>
        public void TrySetDeviceValue(string command, Action<bool, string> callBack)
        {
            Func<object> setFunc = () => {
                int result;
                string error;
                try
                {
                    result = commandProvider.Set(_deviceHandle, command, 256);

                    switch (result)
                    {
                        case 0:
                            error = null;
                            break;
                        case 234:
                            error = "cmd not defined";
                            break;
                        case 235:
                            error = "time out";
                            break;
                        case 236:
                            error = "time out";
                            break;
                        case 237:
                            error = "invalid string buffer";
                            break;
                        default:
                            error = "unknown error";
                            break;
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                    result = -1;
                }

                if (callBack!= null)
                {
                    // Runs the callback on the thread pool, so slow callback code cannot hold up
                    // the commands behind it in the queue.
                    ThreadPool.QueueUserWorkItem((x) => { callBack.Invoke(result == 0, error); });
                }

                return result; 
            };
            ExecutionObject execution = new ExecutionObject(setFunc);
            if (!IsConnected || _deviceHandle < 0)
            {
                return;
            }
            SerialQueue.Enqueue(execution);
            _autoResetEve.Set();
        }

        public string TryGetDeviceValue(string command)
        {
            string error = null;
            return TryGetDeviceValue(command, 256, out error);
        }
        public string TryGetDeviceValue(string command,int returnlength)
        {
            string error = null;
            return TryGetDeviceValue(command, returnlength, out error);
        }
        public string TryGetDeviceValue(string command, int returnlength,out string error)
        {
            error = null;
            try
            {
                // returnlength sets the size of the reply buffer. The overloads above use 256. The
                // worker fills the captured buffer, and it is read only after WaitResult returns.
                byte[] buffer = new byte[returnlength];
                Func<object> getfunc = () => { return commandProvider.Get(_deviceHandle, command, buffer); };
                ExecutionObject execution = new ExecutionObject(getfunc);
                if (!IsConnected || _deviceHandle < 0)
                {
                    error = "connection is closed";
                    return null;
                }
                SerialQueue.Enqueue(execution);
                _autoResetEve.Set();
                int result = (int)execution.WaitResult();
                var t = Encoding.UTF8.GetString(buffer, 0, returnlength);
                
                if (result == 0)
                {
                    // Keeps the text before the first NUL and splits it on '\r'. When the first
                    // part contains '?', that first part and the last part are dropped: "a?\r42\r"
                    // gives "42", and "a?\r1\r2\r" gives "1", then "2", joined by a literal
                    // backslash-b.
                    t = t.Split('\0')[0];
                    var ts = t.Split('\r');
                    if (ts[0].Contains('?'))
                    {
                        if (ts.Length > 3)
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            for (int i = 1; i < ts.Length - 1; i++)
                            {
                                stringBuilder.Append(ts[i]);
                                stringBuilder.Append(@"\b");
                            }
                            return stringBuilder.ToString(0, stringBuilder.Length - 2);
                        }
                        else if (ts.Length == 3)
                        {
                            return ts[1];
                        }
                        return null;
                    }
                    else
                    {
                        // When the first part has no '?', only the last part is dropped: "42\r"
                        // gives "42", and "1\r2\r" gives "1\b2".
                        if (ts.Length > 2)
                        {
                            StringBuilder stringBuilder = new StringBuilder();
                            for (int i = 0; i < ts.Length - 1; i++)
                            {
                                stringBuilder.Append(ts[i]);
                                stringBuilder.Append(@"\b");
                            }
                            return stringBuilder.ToString(0, stringBuilder.Length - 2);
                        }
                        else if (ts.Length == 2)
                        {
                            return ts[0];
                        }
                        return null;
                    }
                }
                else
                {
                    switch (result)
                    {
                        case 234:
                            error = "cmd not defined";
                            break;
                        case 235:
                            error = "time out";
                            break;
                        case 236:
                            error = "time out";
                            break;
                        case 237:
                            error = "invalid string buffer";
                            break;
                        default:
                            error = "unknown error";
                            break;
                    }
                    return null;
                }
             }
            catch (Exception e)
            {
                error = e.Message;
                return null;
            }
        }

        public void Dispose()
        {
            // Closes through the queue while the worker is still running. Then it sets the stop
            // flag, wakes the loop and waits for it to exit before the event is disposed.
            if (IsConnected)
            {
                TryCloseDevice();
            }
            _isStopQueue = true;
            _autoResetEve.Set();
            _queueThread.Join();
            _autoResetEve.Dispose();
        }


    }

    /// <summary>
    /// Holds one queued provider call and its result. The worker calls Invoke, and one waiting
    /// caller unblocks through WaitResult.
    /// </summary>
    public class ExecutionObject
    {
        public Func<object> ExecutionFunc { get; private set; }
        public object Result { get; private set; }

        /// <summary>
        /// Each object has its own event, so a caller only waits for its own call. The slim event
        /// takes no operating system handle for a wait on the queued call.
        /// </summary>
        private ManualResetEventSlim _resultEve = new ManualResetEventSlim(false);

        public ExecutionObject(Func<object> target)
        {
            ExecutionFunc = target;
        }

        public void Invoke()
        {
            // Result is stored before the event is set, so WaitResult returns the value from this
            // call; a call that throws gives -1, as the callback form of TrySetDeviceValue does.
            try
            {
                Result = ExecutionFunc.Invoke();
            }
            catch (Exception)
            {
                Result = -1;
            }
            _resultEve.Set();
        }

        public object WaitResult()
        {
            _resultEve.Wait();
            return Result;
        }        
    }
}
