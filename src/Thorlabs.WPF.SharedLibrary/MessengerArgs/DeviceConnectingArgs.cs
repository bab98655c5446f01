/*
 * Payload carrying one flag for whether a device connection is underway.
 */
using System;

namespace Thorlabs.WPF.SharedLibrary.MessengerArgs
{
    public class DeviceConnectingArgs
    {
        public Boolean IsConnecting { get; set; }
    }
}
