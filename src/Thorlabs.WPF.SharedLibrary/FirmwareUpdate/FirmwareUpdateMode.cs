namespace Thorlabs.WPF.SharedLibrary.FirmwareUpdate
{
    /// <summary>
    /// Update mode
    /// </summary>
    public enum FirmwareUpdateMode
    {
        /// <summary>
        /// The normal
        /// </summary>
        Normal = 0,

        /// <summary>
        /// The boot loader
        /// </summary>
        BootLoader
    }
}
