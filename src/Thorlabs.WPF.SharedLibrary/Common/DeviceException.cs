using System;

namespace Thorlabs.WPF.SharedLibrary.Common
{
    /// <summary>
    /// Reports a failed device command or a device reply that could not be read.
    /// </summary>
    public class DeviceException : Exception
    {
        #region Constructor

        public DeviceException(string message)
            : base(message)
        {
        }

        #endregion
    }
}
