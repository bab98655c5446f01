/*
 * Holds three string values, VID, PID and VER, each starting as an empty string rather than null.
 */
namespace Thorlabs.WPF.SharedLibrary.FirmwareUpdate
{
    public class Description
    {
        public Description()
        {
            VID = "";
            PID = "";
            VER = "";
        }
        public string VID { get; set; }

        public string PID { get; set; }

        public string VER { get; set; }
    }
}
