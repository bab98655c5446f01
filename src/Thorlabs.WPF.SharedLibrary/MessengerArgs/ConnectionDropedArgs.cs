/*
 * Payload PoolingService sends when a poll finds the device disconnected.
 */
namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    /// <summary>
    /// 连接断开事件参数
    /// </summary>
    public class ConnectionDropedArgs
    {
        public string WarningMessage { get; set; }
        public bool IsShowWarning { get; set; }
    }
}
