namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    /// <summary>
    /// 加载配置文件事件剩余参数
    /// </summary>
    public class LoadProfileEventArgs
    {
    }
}
