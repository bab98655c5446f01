/*
 * Stand-in for the contract assembly of the host program that loads device plug-ins; the host and
 * its contracts can't be had here. It holds only the members that the plug-in calls or overrides:
 * the host lists devices and creates a plug-in through a PluginEntry, shows the plug-in's views,
 * drives the device through its PluginControler, and runs named actions through its DeviceSDK.
 */
using System.Collections.Generic;
using System.Windows;

namespace Thorlabs.PluginInterfaces
{
    /// <summary>
    /// The types of action results and parameters.
    /// </summary>
    public enum BaseType
    {
        Void,
        Int,
        Enum
    }

    /// <summary>
    /// Lists the devices that a plug-in can drive and creates the plug-in.
    /// </summary>
    public abstract class PluginEntry
    {
        /// <summary>
        /// Gives the ids of the devices found, comma-separated; returns 0 on success.
        /// </summary>
        public abstract int GetAvailableDevices(out string devices);

        public abstract DevicePlugin CreatePlugin();
    }

    /// <summary>
    /// A loaded plug-in: its controller, views and scripting SDK.
    /// </summary>
    public abstract class DevicePlugin
    {
        public abstract PluginControler GetControler();

        public abstract IPluginUI GetPluginUI();

        public abstract DeviceSDK GetDeviceSDK();

        public abstract void Dispose();
    }

    /// <summary>
    /// How the host connects the device and tells the plug-in what it does.
    /// </summary>
    public abstract class PluginControler
    {
        public abstract void Connect(string id);

        public abstract void Disconnect();

        public abstract bool IsConnected();

        public abstract void SetLocalization(string lanId);

        /// <summary>
        /// The host starts a sequence of its own that drives the device.
        /// </summary>
        public abstract void OnSequenceStarted();

        /// <summary>
        /// The host's sequence has ended.
        /// </summary>
        public abstract void OnSequenceStoped();
    }

    /// <summary>
    /// The views that the host places: the top view above the main view.
    /// </summary>
    public interface IPluginUI
    {
        FrameworkElement GetTopView();

        FrameworkElement GetMainView();
    }

    /// <summary>
    /// Named actions that the host's scripts call.
    /// </summary>
    public abstract class DeviceSDK
    {
        /// <summary>
        /// Gives the actions as a JSON list of DeviceAction.
        /// </summary>
        public abstract string GetActions();

        public abstract void InvokeQueryAction(string actionName, out double value);

        public abstract void InvokeQueryAction(string actionName, out string value);

        public abstract void InvokeNonQueryAction(string actionName, double paramValue);

        public abstract void InvokeNonQueryAction(string actionName, string multiParams);
    }

    /// <summary>
    /// One action of a DeviceSDK.
    /// </summary>
    public class DeviceAction
    {
        public string Name { get; set; }

        public BaseType ReturnType { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// The values of an Enum result, as "value:name" pairs separated by commas.
        /// </summary>
        public string EnumDefinition { get; set; }

        public List<ActionParameter> Parameters { get; set; }
    }

    /// <summary>
    /// One parameter of a DeviceAction.
    /// </summary>
    public class ActionParameter
    {
        public string Name { get; set; }

        public BaseType ParamType { get; set; }

        public double Max { get; set; }

        public double Min { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// The values of an Enum parameter, as "value:name" pairs separated by commas.
        /// </summary>
        public string EnumDefinition { get; set; }
    }
}

namespace Thorlabs.PluginInterfaces.MessengerArgs
{
    /// <summary>
    /// Tells the host that the device with this id was disconnected.
    /// </summary>
    public class DeviceDisconnectArgs
    {
        public DeviceDisconnectArgs(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
