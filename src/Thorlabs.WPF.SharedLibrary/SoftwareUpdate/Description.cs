using System;

namespace Thorlabs.WPF.SharedLibrary.SoftwareUpdate
{
    /// <summary>
    /// the class is the description of the device in checkupdateinfo.xml.
    /// </summary>
    public class Description
    {
        public Description()
        {
            VID = "";
            PID = "";
            VER = "";
        }
        /// <summary>
        /// Gets or sets the VID.
        /// </summary>
        public String VID { get; set; }

        /// <summary>
        /// Gets or sets the PID.
        /// </summary>
        public String PID { get; set; }

        /// <summary>
        /// Gets or sets the latest version.
        /// </summary>
        public String VER { get; set; }
    }
}
