namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    /// <summary>
    /// 设备值读取事件参数
    /// </summary>
    public class GetDeviceValueArgs
    {
        /// <summary>
        /// 警告信息
        /// </summary>
        public string WarningMessage { get; set; }

        /// <summary>
        /// 外部是否要取消后续动作
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// 设备是否连接
        /// </summary>
        public bool IsConnected { get; set; }
    }
}
