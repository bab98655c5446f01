/*
 * Payload wrapping one status text, set by the constructor.
 */
namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    public class StatusMessageArgs
    {
        public string Message { get; set; }
        public StatusMessageArgs(string message)
        {
            this.Message = message;
        }
    }
}
