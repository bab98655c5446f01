/*
 * Runs device commands one at a time on a worker thread that the constructor starts. A caller
 * wraps a GenericDeviceCommandProvider call in an ExecutionObject, queues it and signals
 * _autoResetEve; the blocking forms then wait in WaitResult, while the fire-and-forget and
 * callback forms return at once. Opening a device, listing ports and setting the timeout call the
 * provider on the caller's thread instead. IsConnected and _deviceHandle together decide whether a
 * command is queued, and failures are written to LogHelper as well as reported to the caller.
 * Dispose closes the device through the queue before it stops and joins the worker.
 */
using Thorlabs.WPF.SharedLibrary.Logger;
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    public class DataService : IDataService
    {
        #region Field

        /// <summary>
        /// Wakes the worker after an enqueue. Several Set calls made before the worker wakes count
        /// as one, which is why the worker empties the whole queue on each wake-up.
        /// </summary>
        private AutoResetEvent _autoResetEve = new AutoResetEvent(false);

        /// <summary>
        /// Marked volatile so that the worker loop sees the value Dispose writes without taking a
        /// lock.
        /// </summary>
        private volatile bool _isStopQueue;

        private Thread _queueThread;

        /// <summary>
        /// -1 means no device is open, and any value of 0 or more counts as open in every command
        /// check below.
        /// </summary>
        private int _deviceHandle = -1;

        /// <summary>
        /// Also serves as the monitor object for GetLocker and ReleaseLocker.
        /// </summary>
        private ConcurrentQueue<ExecutionObject> SerialQueue;

        #endregion

        #region Constructor

        public DataService()
        {
            SerialQueue = new ConcurrentQueue<ExecutionObject>();
            _queueThread = new Thread(QueueExecution);
            // A new Thread is a foreground thread by default, and this one waits on the event
            // until Dispose sets the stop flag and signals it.
            _queueThread.Start();
        }

        #endregion

        #region Property

        public bool IsConnected { get; private set; }

        public string SerialNO { get; private set; }
        #endregion

        #region Method
        private void QueueExecution()
        {
            ExecutionObject executionObject = null;
            while (!_isStopQueue)
            {
                _autoResetEve.WaitOne();
                // Drains every queued item before waiting again, so an item queued during a burst
                // of Set calls is not left until the next signal.
                while (!SerialQueue.IsEmpty)
                {
                    if (SerialQueue.TryDequeue(out executionObject))
                    {
                        // The call runs here on the worker, and its result reaches the caller
                        // through the ExecutionObject.
                        executionObject.Invoke();
                    }
                }
            }
        }

        public void GetLocker()
        {
            // Monitor.Enter is reentrant, but each call must be matched by ReleaseLocker on the
            // same thread, or Monitor.Exit throws.
            Monitor.Enter(SerialQueue);
        }

        public void ReleaseLocker()
        {
            Monitor.Exit(SerialQueue);
        }

        public bool TrySetTimeout(int time)
        {
            try
            {
                // Runs outside the queue. Only a return code of 0 counts as success, and an
                // exception gives false.
                return GenericDeviceCommandProvider.fnUART_LIBRARY_timeout(_deviceHandle, time) == 0;
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
                return false;
            }
        }


        public List<string> GetPorts()
        {
            var bytes = new byte[256];
            string[] array = null;
            try
            {
                GenericDeviceCommandProvider.fnUART_LIBRARY_list(bytes, 256);
                // Only the first 255 of the 256 bytes are decoded. The provider's list is
                // comma-separated, and trailing NULs are trimmed before the split, so
                // "COM3,COM4\0\0" gives ["COM3","COM4"].
                var res = Encoding.UTF8.GetString(bytes, 0, 255);
                array = res.TrimEnd('\0').Split(',');
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }

            // Split always returns at least one element, so an empty list from the provider
            // reaches the filter below as [""]. The method returns null when the provider throws.
            if (array == null || array.Length == 0)
            {
                return null;
            }
            // Removes entries that begin with a NUL character.
            return array.Where((a) => !a.StartsWith("\0", StringComparison.Ordinal)).ToList();
        }

        /// <summary>
        /// Runs on the caller's thread with a fixed baud rate of 115200 and a timeout argument of
        /// 3. Any handle that is already open is closed before the new open is tried.
        /// </summary>
        public bool TryOpenDevice(string serialNo, out string error)
        {
            error = null;
            try
            {
                if (_deviceHandle >= 0)
                {
                    GenericDeviceCommandProvider.fnUART_LIBRARY_close(_deviceHandle);
                    _deviceHandle = -1;
                }
                _deviceHandle = GenericDeviceCommandProvider.fnUART_LIBRARY_open(serialNo, 115200, 3);
                // A negative handle from the open call is treated as a failed connection.
                if (_deviceHandle >= 0)
                {
                    SerialNO = serialNo;
                    IsConnected = true;
                    return true;
                }
                else
                {
                    IsConnected = false;
                    SerialNO = "";
                    error = "Connect failed";
                    LogHelper.Error(error);
                    return false;
                }
            }
            catch (Exception e)
            {
                IsConnected = false;
                SerialNO = "";
                error = e.Message;
                LogHelper.Error(error);
                return false;
            }
        }

        public bool TryCloseDevice()
        {
            // Cleared before the close is queued, so commands from other threads are refused while
            // the close waits behind commands that are already queued.
            IsConnected = false;
            Func<object> func = () =>
            {
                // The close call's return code becomes the method's result, and only 0 counts as
                // success.
                int closed = GenericDeviceCommandProvider.fnUART_LIBRARY_close(_deviceHandle);
                _deviceHandle = -1;
                return closed;
            };

            ExecutionObject executionObject = new ExecutionObject(func);
            SerialQueue.Enqueue(executionObject);
            _autoResetEve.Set();
            var result = (int)executionObject.WaitResult();
            // Cleared on the caller's thread, after the worker has run the close.
            SerialNO = "";
            return result == 0;
        }

        public bool TrySetDeviceValue(string command, out string error)
        {
            error = null;
            Func<object> func = () =>
            {
                return GenericDeviceCommandProvider.fnUART_LIBRARY_Set(_deviceHandle, command, 256);
            };

            ExecutionObject executionObject = new ExecutionObject(func);
            // The ExecutionObject is already built at this point, but it is queued only while
            // connected.
            if (!IsConnected|| _deviceHandle<0)
            {
                error = "connection is closed";
                return false;
            }
            SerialQueue.Enqueue(executionObject);
            _autoResetEve.Set();
            // Blocks until the worker has run this call, even when other commands are queued ahead
            // of it.
            int result = (int)executionObject.WaitResult();

            // Code 0 is success, 234 "cmd not defined", 235 and 236 both "time out", 237 "invalid
            // string buffer", and any other code "unknown error".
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
        /// Returns as soon as the command is queued. The provider's code is thrown away, and the
        /// command is dropped without notice when the connection is closed.
        /// </summary>
        public void TrySetDeviceValue(string command)
        {
            Func<object> func = () =>
            {
               return GenericDeviceCommandProvider.fnUART_LIBRARY_Set(_deviceHandle, command, 256);
            };

            ExecutionObject executionObject = new ExecutionObject(func);
            if (!IsConnected || _deviceHandle < 0)
            {
                return;
            }
            SerialQueue.Enqueue(executionObject);
            _autoResetEve.Set();
        }

        public void TrySetDeviceValue(string command, System.Action<bool, string> callBack)
        {
            Func<object> func = () =>
            {
                int result = -1;
                string error;
                try
                {
                    result = GenericDeviceCommandProvider.fnUART_LIBRARY_Set(_deviceHandle, command, 256);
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
                catch (Exception e)
                {
                    error = e.Message;
                    // An exception from the provider reaches the callback as failure, with the
                    // exception message as its error text.
                    result = -1;
                }
                if (callBack != null)
                {
                    // The callback is posted to the thread pool, so the worker can move on to the
                    // next queued command without waiting for it.
                    ThreadPool.QueueUserWorkItem((x) => { callBack(result == 0, error); });
                }
                if (result != 0)
                {
                    // Logged on the worker thread, which may happen before or after the callback
                    // runs.
                    LogHelper.Error(error);
                }
                return result;
            };

            ExecutionObject executionObject = new ExecutionObject(func);
            if (!IsConnected || _deviceHandle < 0)
            {
                return;
            }
            SerialQueue.Enqueue(executionObject);
            _autoResetEve.Set();
        }

        public string TryGetDeviceValue(string command)
        {
            string error = null;
            return TryGetDeviceValue(command, 256, out error);
        }

        public string TryGetDeviceValue(string command, int returnlength)
        {
            string error = null;
            return TryGetDeviceValue(command, returnlength, out error);
        }
        public string TryGetDeviceValue(string command, int returnlength, out string error)
        {
            error = null;
            try
            {
                // The worker fills this buffer, and the caller reads it only after WaitResult
                // returns, once the call is done.
                byte[] bytes = new byte[returnlength];

                Func<object> func = () =>
                {
                    return GenericDeviceCommandProvider.fnUART_LIBRARY_Get(_deviceHandle, command, bytes);
                };

                ExecutionObject executionObject = new ExecutionObject(func);
                if (!IsConnected || _deviceHandle < 0)
                {
                    error = "connection is closed";
                    LogHelper.Error(error);
                    return null;
                }
                SerialQueue.Enqueue(executionObject);
                _autoResetEve.Set();
                int result = (int)executionObject.WaitResult();
             
                // Decodes all returnlength bytes, and the text is cut at the first NUL below.
                var getResult = Encoding.UTF8.GetString(bytes, 0, returnlength);
               
                if (result == 0)
                {
                    getResult = getResult.Split('\0')[0];
                    var splitstring = getResult.Split('\r');
                    // When the first line contains '?', the first and last parts are dropped:
                    // "a?\r42\r" gives "42", and "a?\r1\r2\r" gives "1\b2", where "\b" is a
                    // literal backslash followed by b.
                    if (splitstring[0].Contains("?"))
                    {
                        if(splitstring.Length>3)
                        {
                            StringBuilder sb = new StringBuilder();
                            for (int i = 1; i < splitstring.Length - 1; i++)
                            {
                                sb.Append(splitstring[i]);
                                sb.Append("\\b");
                            }
                            // Drops the final two-character "\b" separator.
                            return sb.ToString(0, sb.Length - 2);
                        }
                        else if(splitstring.Length==3)
                        {
                            return splitstring[1];
                        }
                        return null;                      
                    }
                    else
                    {
                        // Without a '?', only the last part is dropped: "42\r" gives "42",
                        // "1\r2\r" gives "1\b2", and text with no '\r' gives null.
                        if(splitstring.Length>2)
                        {
                            StringBuilder sb = new StringBuilder();
                            for (int i = 0; i < splitstring.Length - 1; i++)
                            {
                                sb.Append(splitstring[i]);
                                sb.Append("\\b");
                            }
                            return sb.ToString(0, sb.Length - 2);
                        }
                        else if(splitstring.Length==2)
                        {
                            return splitstring[0];
                        }
                        return null;
                    }     
                }
                else
                {
                    // Uses the same code-to-text mapping as TrySetDeviceValue. A failed call
                    // returns null, and the caller gets the text only through the out parameter.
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
                    LogHelper.Error(error);
                    return null;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                LogHelper.Error(error);
                return null;
            }
        }

        public void Dispose()
        {
            // The close must go through the queue while the worker is still running, because
            // WaitResult would block forever once the loop has exited.
            if (IsConnected)
            {
                TryCloseDevice();
            }
            _isStopQueue = true;
            // Wakes the worker so it can see the stop flag, and Join waits for it to exit before
            // the event is disposed.
            _autoResetEve.Set();
            _queueThread.Join();
            _autoResetEve.Dispose();
        }

        #endregion
    }
}
