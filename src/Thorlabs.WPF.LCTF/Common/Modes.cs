/*
 * The filter's modes as the device commands number them. BandWidthModes also name the bits of the
 * optical head's available bandwidth modes: black 1, wide 2, medium 4, narrow 8.
 */
namespace Thorlabs.WPF.LCTF.Common
{
    /// <summary>
    /// Bandwidth of the filter's pass band; black blocks the light.
    /// </summary>
    public enum BandWidthModes
    {
        black = 1,
        wide = 2,
        medium = 3,
        narrow = 4
    }

    /// <summary>
    /// What sets the wavelength: the user, a trigger stepping through the sequence, or an analog input.
    /// </summary>
    public enum ControlModes
    {
        Manual = 1,
        Trigger = 2,
        Analog = 3
    }

    /// <summary>
    /// Source of the trigger in the Trigger and Analog control modes; None goes with Manual.
    /// </summary>
    public enum TriggerModes
    {
        None = 0,
        Internal = 1,
        External = 2
    }

    /// <summary>
    /// Temperature status of the filter; None until the first status has been read.
    /// </summary>
    public enum TempStatus
    {
        None = 0,
        Ready = 1,
        Calibrating = 2
    }

    /// <summary>
    /// When the trigger-out signal is given: at the start of a step, during it, or when it is ready.
    /// </summary>
    public enum WaveformMode
    {
        Start = 1,
        During = 2,
        Ready = 3
    }
}
