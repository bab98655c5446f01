namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    /// <summary>
    /// 用于保存配置文件事件的剩余参数
    /// </summary>
    public class SaveProfileEventArgs
    {
    }
}
