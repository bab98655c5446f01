/*
 * Repeats the FirmwareUpdate enum in this namespace: Normal is zero and BootLoader is one.
 */
namespace Thorlabs.WPF.SharedLibrary.SoftwareUpdate
{
    public enum FirmwareUpdateMode
    {
        Normal = 0,
        BootLoader
    }
}
