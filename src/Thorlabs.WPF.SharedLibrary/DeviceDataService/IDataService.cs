using System;
using System.Collections.Generic;

namespace Thorlabs.WPF.SharedLibrary.DeviceDataService
{
    public interface IDataService
    {
        /// <summary>
        /// Gets the ports.
        /// </summary>
        /// <returns></returns>
        List<string> GetPorts();

        /// <summary>
        /// Tries the open device.
        /// </summary>
        /// <param name="serialNo">The serial no.</param>
        ///  <param name="error">The error message.</param>
        /// <returns></returns>
        bool TryOpenDevice(string serialNo, out string error);

        /// <summary>
        /// Tries the close device.
        /// </summary>
        /// <returns></returns>
        bool TryCloseDevice();

        /// <summary>
        /// Tries the set timeout.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns></returns>
        bool TrySetTimeout(int time);


        /// <summary>
        /// Tries the set device value.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        bool TrySetDeviceValue(String command, out string error);

        void TrySetDeviceValue(String command);

        void TrySetDeviceValue(String command, Action<bool, string> callBack);

        string TryGetDeviceValue(String command);

        string TryGetDeviceValue(String command, int returnlength);

        string TryGetDeviceValue(String command, int returnlength, out string error);

        void GetLocker();
        void ReleaseLocker();

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the serial no.
        /// </summary>
        /// <value>
        /// The serial no.
        /// </value>
        string SerialNO { get; }
        void Dispose();
    }
}
