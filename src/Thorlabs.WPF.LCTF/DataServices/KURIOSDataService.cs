/*
 * Wraps the filter's native command set as typed setters and getters. Enums and SequenceModel
 * values become the integer arguments the provider expects, and text replies are parsed back into
 * models and time tables. Every call is wrapped in a closure and passed through invoke, which puts
 * it on the SerialQueue inherited from DataService. Setters default to returning at once. Getters
 * always run synchronously and read the locals their closure filled only after the queued call's
 * result has come back. A nonzero result from a synchronous call, or a missing connection or
 * handle, surfaces as a DeviceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Thorlabs.WPF.SharedLibrary.Common;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.SharedLibrary;
using Thorlabs.WPF.LCTF.Model;
using System.Globalization;

namespace Thorlabs.WPF.LCTF.DataServices
{
    public class KURIOSDataService : DataService
    {
        /// <summary>
        /// Fixed English culture, so wavelength and time replies parse with a dot as the decimal
        /// separator whatever the user's regional settings are; under a German culture, for
        /// example, "550.5" would read as 5505.
        /// </summary>
        private static CultureInfo culture = new CultureInfo("en");
        public KURIOSDataService(IGenericDeviceCommandProvider provider)
            : base(provider)
        {
           
        }

        #region Set

        /// <summary>
        /// Setters queue the command and return at once by default, so a failure on the device is
        /// not reported to the caller; pass false to wait for the result and get a DeviceException
        /// on a nonzero return.
        /// </summary>
        public void Set_Wavelength(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_Wavelength(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_BandwidthMode(BandWidthModes mode, bool isAsync = true)
        {
            // The device receives the enum's underlying number, and Get_BandwidthMode casts the
            // reply back the same way.
            invoke(() => { return KURIOSCommandProvider.Set_BandwidthMode(commandProvider, _deviceHandle, (int)mode); }, isAsync);
        }
        /// <summary>
        /// Packs control mode and trigger source into one device code: Manual 1, Trigger 2 for
        /// Internal or 3 otherwise, Analog 4 for Internal or 5 otherwise; Get_OutputMode reverses
        /// this table. Any trigger mode other than Internal, including None, selects the odd code,
        /// so Trigger with None reads back as Trigger with External.
        /// </summary>
        public void Set_OutputMode(ControlModes mode, TriggerModes triMode, bool isAsync = true)
        {
            int modeValue = 1;
            switch (mode)
            {
                case ControlModes.Manual:
                    modeValue = 1;
                    break;
                case ControlModes.Trigger:
                    if (triMode == TriggerModes.Internal)
                    {
                        modeValue = 2;
                    }
                    else
                    {
                        modeValue = 3;
                    }
                    break;
                case ControlModes.Analog:
                    if (triMode == TriggerModes.Internal)
                    {
                        modeValue = 4;
                    }
                    else
                    {
                        modeValue = 5;
                    }
                    break;
                // Unknown control modes fall back to the Manual code rather than throwing.
                default:
                    modeValue = 1;
                    break;
            }
            invoke(() => { return KURIOSCommandProvider.Set_OutputMode(commandProvider, _deviceHandle, modeValue); }, isAsync);
        }
        public void Set_SetSequence(SequenceModel model, bool isAsync = true)
        {
            // The lambda captures model itself, so its ID, Wavelength, Interval and BandWidthModes
            // are read when the queued call runs; on the asynchronous path, changes made to the
            // model after this method returns can still be sent.
            invoke(() => { return KURIOSCommandProvider.Set_SetSequence(commandProvider, _deviceHandle, model.ID, model.Wavelength, model.Interval, (int)model.BandWidthModes); }, isAsync);
        }
        public void Set_InsertSequence(SequenceModel model, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_InsertSequence(commandProvider, _deviceHandle, model.ID, model.Wavelength, model.Interval, (int)model.BandWidthModes); }, isAsync);
        }
        public void Set_DeleteSequence(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_DeleteSequence(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_TriggerOutSignalMode(WaveformMode mode, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_TriggerOutSignalMode(commandProvider, _deviceHandle, (int)mode); }, isAsync);
        }
        public void Set_ForceTrigger(bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_ForceTrigger(commandProvider, _deviceHandle); }, isAsync);
        }
        public void Set_TriggerOutTimeMode(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_TriggerOutTimeMode(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_DarkMode(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_DarkMode(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_DefaultIntervalTime(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_DefaultIntervalTime(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_DefaultWavelength(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_DefaultWavelength(commandProvider, _deviceHandle, value); }, isAsync);
        }
        public void Set_DefaultBandwidth(int value, bool isAsync = true)
        {
            invoke(() => { return KURIOSCommandProvider.Set_DefaultBandwidth(commandProvider, _deviceHandle, value); }, isAsync);
        }
        #endregion

        #region Get
        public string Get_Id()
        {
            // The provider writes the reply into this builder of capacity 256 during the
            // synchronous call; the text is read only after invoke has returned.
            StringBuilder sb = new StringBuilder(256);
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_Id(commandProvider, _deviceHandle, sb);
            }, false);
            return sb.ToString();
        }


        public int Get_Wavelength()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_Wavelength(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }

        public TempStatus Get_Status()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_Status(commandProvider, _deviceHandle, ref value);
            }, false);
            // Enum.IsDefined accepts only values that name a member, so a reply outside TempStatus
            // throws instead of producing an unnamed enum value.
            if (!Enum.IsDefined(typeof(TempStatus), value))
            {
                throw new DeviceException("Incorrect values");
            }
            return (TempStatus)value;
        }

        public double Get_Temperature()
        {
            double value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_Temperature(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }
        public BandWidthModes Get_BandwidthMode()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_BandwidthMode(commandProvider, _deviceHandle, ref value);
            }, false);
            if (!Enum.IsDefined(typeof(BandWidthModes), value))
            {
                throw new DeviceException("Incorrect values");
            }
            return (BandWidthModes)value;
        }
        /// <summary>
        /// Inverse of the Set_OutputMode table: Manual always comes back with TriggerModes.None,
        /// and any code outside 1 to 5 throws.
        /// </summary>
        public Tuple<ControlModes, TriggerModes> Get_OutputMode()
        {
            int mode = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_OutputMode(commandProvider, _deviceHandle, ref mode);
            }, false);
            ControlModes outMode = ControlModes.Manual;
            TriggerModes outTriM = TriggerModes.None;
            if (mode == 1)
            {
                outMode = ControlModes.Manual;
                outTriM = TriggerModes.None;
            }
            else if (mode == 2)
            {
                outMode = ControlModes.Trigger;
                outTriM = TriggerModes.Internal;
            }
            else if (mode == 3)
            {
                outMode = ControlModes.Trigger;
                outTriM = TriggerModes.External;
            }
            else if (mode == 4)
            {
                outMode = ControlModes.Analog;
                outTriM = TriggerModes.Internal;
            }
            else if (mode == 5)
            {
                outMode = ControlModes.Analog;
                outTriM = TriggerModes.External;
            }
            else
            {
                 throw new DeviceException("Incorrect values");
            }
            return Tuple.Create(outMode, outTriM);
        }
        /// <summary>
        /// Reads every stored sequence step as one text block in a 32768-character buffer and
        /// splits it on carriage returns, dropping empty pieces. The text after each piece's '=' is
        /// split on single spaces into wavelength, interval and bandwidth mode. For example, "550.7
        /// 100 2" after the '=' gives Wavelength 550, Interval 100 and the BandWidthModes member
        /// whose value is 2; Enum.TryParse also accepts member names.
        /// </summary>
        public List<SequenceModel> Get_AllSequences()
        {
            StringBuilder sb = new StringBuilder(32768);
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_AllSequences(commandProvider, _deviceHandle, sb);
            }, false);
            string sequences = sb.ToString();
            List<SequenceModel> lst = new List<SequenceModel>();
            if (sequences != null)
            {
                char[] b = { '\r' };
                string[] seq = sequences.Split(b, StringSplitOptions.RemoveEmptyEntries);
                // The loop stops before the last piece, so the final carriage-return-delimited
                // piece is never parsed. IDs come from position (i + 1), not from the text before
                // '='.
                for (int i = 0; i < seq.Length - 1; i++)
                {
                    string[] everySeq = seq[i].Split('=');
                    // A piece without '=' aborts the whole read, while a piece with '=' but fewer
                    // than three space-separated items is skipped without error.
                    if (everySeq.Length >= 2)
                    {
                        string[] items = everySeq[1].Split(' ');
                        if (items.Length >= 3)
                        {
                            SequenceModel m = new SequenceModel();
                            m.ID = i + 1;
                            double wavelength;
                            if (double.TryParse(items[0], NumberStyles.Any, culture, out wavelength))
                            {
                                // The cast truncates toward zero, so 550.7 becomes 550.
                                m.Wavelength = (int)wavelength;
                            }
                            else
                            {
                                throw new DeviceException("Incorrect format sequence wavelength");
                            }
                            int interval;
                            // Unlike the wavelength, the interval parses with the current culture
                            // and integer style only.
                            if (int.TryParse(items[1], out interval))
                            {
                                m.Interval = interval;
                            }
                            else
                            {
                                throw new DeviceException("Incorrect format sequence interval");
                            }
                            BandWidthModes bandWidthMode;
                            if (Enum.TryParse(items[2], out bandWidthMode))
                            {
                                m.BandWidthModes = bandWidthMode;
                            }
                            else
                            {
                                throw new DeviceException("Incorrect format sequence bandWithMode");
                            }
                            lst.Add(m);
                        }
                    }
                    else
                    {
                        throw new DeviceException("Incorrect format sequences");
                    }
                }
            }
            return lst;
        }
        /// <summary>
        /// Reads a dimension-by-dimension table of times as space-separated numbers in row-major
        /// order, with the buffer sized at eight characters per value. When
        /// KuriosProduct.KuriosGeneration is 1 the fast switching command fills it; otherwise the
        /// fast trigger command does.
        /// </summary>
        public double[,] Get_FastSwitchingOrTriggerData(int dimension)
        {
            double[,] times = new double[dimension, dimension];
            StringBuilder sb = new StringBuilder(dimension * dimension * 8);
            // The timeout is raised to 90 for this read and set back to 3 in finally, so a
            // DeviceException from invoke still restores it and later commands run with 3.
            TrySetTimeout(90);
            try
            {
                if (KuriosProduct.KuriosGeneration == 1)
                {
                    invoke(() =>
                    {
                        return KURIOSCommandProvider.Get_FastSwitchingData(commandProvider, _deviceHandle, sb);
                    }, false);
                }
                else
                {
                    invoke(() =>
                    {
                        return KURIOSCommandProvider.Get_FastTriggerData(commandProvider, _deviceHandle, sb);
                    }, false);
                }
            }
            finally
            {
                TrySetTimeout(3);
            }
            string str = sb.ToString();
            if (str == null)
            {
                throw new DeviceException("Incorrect format Fast switching time");
            }
            string[] values = str.Split(' ');
            // Values beyond dimension squared are ignored, and fewer throw. Example with dimension
            // 2 and reply "12 30 45 7": element [1,0] takes index 1*2+0 = 2, which is 45, and is
            // stored as 4.5 after the division by ten.
            if (values.Length >= times.Length)
            {
                for (int i = 0; i < times.GetLength(0); i++)
                {
                    for (int j = 0; j < times.GetLength(1); j++)
                    {
                        double time = 0;
                        if (double.TryParse(values[i * times.GetLength(1) + j], NumberStyles.Any, culture, out time))
                        {
                            times[i, j] = time / 10.0;
                        }
                        else
                        {
                            throw new DeviceException("Incorrect format Fast switching time");
                        } 
                    }
                }
            }
            else
            {
                throw new DeviceException("Incorrect format Fast switching time");
            }
            return times;
        }
        public WaveformMode Get_TriggerOutSignalMode()
        {
            int mode = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_TriggerOutSignalMode(commandProvider, _deviceHandle, ref mode);
            }, false);
            if (!Enum.IsDefined(typeof(WaveformMode), mode))
            {
                throw new DeviceException("Incorrect values");
            }
            return (WaveformMode)mode;
        }
        public int Get_TriggerOutTimeMode()
        {
            int mode = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_TriggerOutTimeMode(commandProvider, _deviceHandle, ref mode);
            }, false);
            return mode;
        }
        /// <summary>
        /// The provider fills max before min; they are swapped into Range's (min, max) order here.
        /// </summary>
        public Range<int> Get_Specification()
        {
            int max = 0;
            int min = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_Specification(commandProvider, _deviceHandle, ref max, ref min);
            }, false);
            return new Range<int>(min, max);
        }

        /// <summary>
        /// Returns the two raw bytes from the head query unchanged, filter type first and available
        /// bandwidth modes second; decoding is left to the caller.
        /// </summary>
        public Tuple<Byte, Byte> Get_OpticalHeadType()
        {
            Byte filtertype = 0;
            Byte availableBandwidthMode = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_OpticalHeadType(commandProvider, _deviceHandle, ref filtertype, ref availableBandwidthMode);
            }, false);
            return Tuple.Create(filtertype, availableBandwidthMode);
        }
        public int Get_DefaultIntervalTime()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_DefaultIntervalTime(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }

        public int Get_DefaultWavelength()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_DefaultWavelength(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }
        public int Get_DefaultBandwidth()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_DefaultBandwidth(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }

        public int Get_DarkMode()
        {
            int value = 0;
            invoke(() =>
            {
                return KURIOSCommandProvider.Get_DarkMode(commandProvider, _deviceHandle, ref value);
            }, false);
            return value;
        }
        #endregion

        #region Thread
        /// <summary>
        /// Asynchronous calls go to invokeAsync, whose result is discarded. Synchronous ones go to
        /// invokeSync, where any nonzero result, including the -1 returned when disconnected,
        /// becomes a DeviceException with the message DeviceDropped. The cast unboxes, so func must
        /// return a boxed int.
        /// </summary>
        private void invoke(Func<object> func, bool isAsync)
        {
            if (isAsync)
            {
                invokeAsync(func);
            }
            else
            {
                if ((int)invokeSync(func) != 0)
                {
                    throw new DeviceException("DeviceDropped");
                }
            }
        }
        private object invokeSync(Func<object> func)
        {
            ExecutionObject execution = new ExecutionObject(func);
            // With no connection or a negative _deviceHandle, -1 is returned and nothing is
            // queued.
            if (!IsConnected || _deviceHandle < 0)
            {
                return -1;
            }
            SerialQueue.Enqueue(execution);
            // The event is set only after Enqueue, so the item is already in SerialQueue when the
            // signal is seen; the value WaitResult returns is what invoke checks.
            _autoResetEve.Set();
            return execution.WaitResult();
        }
        /// <summary>
        /// Queues the same way as invokeSync but returns at once; when disconnected the command is
        /// dropped and no error reaches the caller.
        /// </summary>
        private void invokeAsync(Func<object> func)
        {
            ExecutionObject execution = new ExecutionObject(func);
            if (!IsConnected || _deviceHandle < 0)
            {
                return;
            }
            SerialQueue.Enqueue(execution);
            _autoResetEve.Set();
        }
        #endregion
    }
}
