/*
 * Payload carrying one flag for whether the device is connected.
 */
namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    public class DeviceConnectedArgs
    {
        /// <summary>
        /// 设备是否连接
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
