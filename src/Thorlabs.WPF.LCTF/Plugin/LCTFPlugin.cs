/*
 * Wires the filter plugin into a host application. The exported plugin object builds its own Unity
 * container of shared services, then creates the UI, and in hosted mode also the controller and
 * the scriptable SDK on top of those services. The controller forwards connect and disconnect to
 * the toolbar view model and pauses the pooling service around host sequences. The SDK maps named
 * actions from an embedded XML list onto data service calls, and the entry class lists attached
 * units and creates hosted plugins. All parts share one messenger, pooling service and data
 * service through the local locator.
 */
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Thorlabs.PluginInterfaces;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.LCTF.Options;
using Thorlabs.WPF.SharedLibrary;
using Thorlabs.WPF.SharedLibrary.Control;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.Option;
using Thorlabs.WPF.SharedLibrary.PoolingService;
using GenericDeviceCommandProvider = Thorlabs.WPF.SharedLibrary.DeviceDataService.GenericDeviceCommandProvider;

namespace Thorlabs.WPF.LCTF.Plugin
{
    [Export(typeof(Thorlabs.PluginInterfaces.DevicePlugin))]
    public class LCTFPlugin : DevicePlugin
    {
        private UnityServiceLocator _localServiceLocator;
        bool isStandAlone;
        private LCTFPluginControler _pluginControler;
        private LCTFPluginUI _pluginUI;

        private LCTFSDK _pluginSDK;
        #region [Constructor]
        public LCTFPlugin(bool IsStandAlone)
        {
            isStandAlone = IsStandAlone;
            ThorlabsProduct.WorkDirectory = Environment.CurrentDirectory;
            // Standalone, the install directory is the folder of the running executable; hosted,
            // it is the AppPath value under the product key in the 32-bit registry view, taken
            // only if that folder exists, otherwise InstallDirectory keeps its earlier value.
            if (isStandAlone)
            {
                ThorlabsProduct.InstallDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
            else
            {
                var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                var regKey = baseKey.OpenSubKey("Software\\Thorlabs\\" + ThorlabsProduct.ProductName);
                baseKey.Dispose();
                if (regKey != null)
                {
                    string path = Convert.ToString(regKey.GetValue("AppPath"));
                    regKey.Dispose();
                    if (Directory.Exists(path))
                    {
                        ThorlabsProduct.InstallDirectory = path;
                    }
                }
            }

            // InitializeService must run before the UI, SDK and controller are built because all
            // three resolve services from the local locator; standalone, no SDK or controller is
            // created, so GetControler and GetDeviceSDK return null.
            InitializeService();
            _pluginUI = new LCTFPluginUI(IsStandAlone, _localServiceLocator);
            if (!IsStandAlone)
            {
                _pluginSDK = new LCTFSDK(_localServiceLocator);
                _pluginControler = new LCTFPluginControler(_pluginUI, _localServiceLocator);
            }
        }

        #endregion[Constructor]

        #region {private function}
        /// <summary>
        /// Initialize Service
        /// </summary>
        private void InitializeService()
        {
            var container = new UnityContainer();
            var serviceLocator = new UnityServiceLocator(container);
            // Localization is registered in the process-wide locator, while device services go
            // into a separate local container that is handed to the views.
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
            container.RegisterInstance(typeof(Thorlabs.WPF.SharedLibrary.Localization.ILocalizationService), Thorlabs.WPF.SharedLibrary.Localization.LocalizationService.GetInstance());

            var localContainer = new UnityContainer();
            _localServiceLocator = new UnityServiceLocator(localContainer);

            var messenger = new Messenger();
            OptionService os = new OptionService();
            // The Settings view receives the local locator as its parameter; the Language page is
            // only offered when standalone.
            os.Add(new OptionModel { DisplayName = "Settings", ViewType = typeof(WaveformOption), Params = new object[] { _localServiceLocator } });

            if (isStandAlone)
            {
                os.Add(new OptionModel { DisplayName = "Language", ViewType = typeof(LocalizationOption) });
            }
            os.Add(new OptionModel { DisplayName = "About", ViewType = typeof(Thorlabs.WPF.SharedLibrary.Control.About) });

            localContainer.RegisterInstance<IMessenger>(messenger);
            // The pooling service gets the same messenger instance registered above, so its
            // messages reach every view that resolves IMessenger from this container.
            localContainer.RegisterInstance<IPoolingService>(new Thorlabs.WPF.SharedLibrary.PoolingService.PoolingService(messenger));
            localContainer.RegisterInstance<DataService>(new KURIOSDataService(GenericDeviceCommandProvider.Instance));
            localContainer.RegisterInstance<OptionService>(os);
        }
        #endregion

        public override PluginControler GetControler()
        {
            return _pluginControler;
        }

        public override IPluginUI GetPluginUI()
        {
            return _pluginUI;
        }

        public override DeviceSDK GetDeviceSDK()
        {
            return _pluginSDK;
        }

        public override void Dispose()
        {
            // The pooling and data services are released and the UI's themes taken out of the
            // application's resources; the containers and views are left as they are.
            _localServiceLocator.GetInstance<IPoolingService>().Dispose();
            _localServiceLocator.GetInstance<DataService>().Dispose();
            _pluginUI.RemoveThemes();
        }
    }

    public class LCTFPluginControler : PluginControler
    {
        KURIOSDataService dataService;
        private ILocalizationService locService;
        IPoolingService poolingService;
        ViewModel.ToolBarViewModel _toolBarViewModel;
        /// <summary>
        /// The top view must be the ToolBar whose DataContext is a ToolBarViewModel; connect,
        /// disconnect and connection state all go through that view model.
        /// </summary>
        public LCTFPluginControler(IPluginUI pluginUi, UnityServiceLocator LocalServiceLocator)
        {
            locService = ServiceLocator.Current.GetInstance<ILocalizationService>();
            dataService = LocalServiceLocator.GetInstance<DataService>() as KURIOSDataService;
            poolingService = LocalServiceLocator.GetInstance<IPoolingService>();
            View.ToolBar toolBar = pluginUi.GetTopView() as View.ToolBar;
            _toolBarViewModel = toolBar.DataContext as ViewModel.ToolBarViewModel;
        }
        public override void Connect(string id)
        {
            _toolBarViewModel.Connect(id);
        }

        public override void Disconnect()
        {
            _toolBarViewModel.Disconnect();
        }

        public override bool IsConnected()
        {
            return _toolBarViewModel.IsConnected;
        }

        public override void SetLocalization(string lanId)
        {
            // The language is only switched when it differs from the current one.
            if (locService.CurrentLanguage.LanguageName != lanId)
            {
                locService.SetLanguage(lanId);
            }
        }

        public override void OnSequenceStarted()
        {
            // Polling is stopped first, then the device is put in manual output mode with no
            // trigger; polling stays off until OnSequenceStoped restarts it.
            poolingService.StopPooling();
            dataService.Set_OutputMode(Common.ControlModes.Manual, Common.TriggerModes.None, false);
        }

        public override void OnSequenceStoped()
        {
            poolingService.StartPooling();
        }
    }

    public class LCTFPluginEntry : PluginEntry
    {
        public override int GetAvailableDevices(out string devices)
        {
            devices = "";
            string[] resultArray = null;

            List<string> filterResult = null;
            try
            {
                byte[] buffer = new byte[256];
                GenericDeviceCommandProvider.Instance.List(buffer, 256);

                // The device list arrives as text in a 256-byte buffer; only the first 255 bytes
                // are decoded, trailing null characters trimmed, and the rest split on commas with
                // empty entries dropped.
                resultArray = System.Text.Encoding.UTF8.GetString(buffer, 0, 255).TrimEnd(new char[] { '\0' }).Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception err)
            {
                Thorlabs.WPF.SharedLibrary.Logger.LogHelper.Error(err);
                // Errors from the listing call are logged and passed on to the caller.
                throw err;
            }

            if (resultArray == null || resultArray.Length == 0)
            {
                return 0;
            }

            filterResult = resultArray.Where(result => !result.StartsWith("\0", StringComparison.Ordinal)).ToList();
            // Entries come in pairs of id then description; an id is kept when its description
            // contains the product short display name, ignoring case, and a last id without a
            // description is passed over. For example, "A1,filter unit,B2,other" with short name
            // "Filter" gives devices "A1".
            for (int i = 0; i + 1 < filterResult.Count; i += 2)
            {
                if (filterResult[i + 1].ToLower().Contains(ThorlabsProduct.ProductShortDisplayName.ToLower()))
                {
                    devices = devices + filterResult[i] + ",";
                }
            }
            devices = devices.TrimEnd(new char[] { ',' });
            // Returns 0 whether or not any unit matched; an empty devices string means none was
            // found.
            return 0;
        }

        public override DevicePlugin CreatePlugin()
        {
            // Plugins made here always run hosted, so they get the controller and SDK.
            return new LCTFPlugin(false);
        }
    }


    public class LCTFPluginUI : IPluginUI
    {
        bool isStandAlone;
        private View.ToolBar _toolBar;
        private View.MainView _mainView;
        private System.Windows.ResourceDictionary[] _themes;

        public LCTFPluginUI(bool IsStandAlone, UnityServiceLocator LocalServiceLocator)
        {
            isStandAlone = IsStandAlone;

            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            // Requires a running WPF Application; the shared theme is merged before the plugin
            // theme, so for duplicate keys the plugin theme takes precedence; RemoveThemes takes
            // them out again when the plugin is disposed.
            _themes = new[] { new System.Windows.ResourceDictionary { Source = new Uri("pack://application:,,,/Thorlabs.WPF.SharedLibrary;component/Resources/Theme.xaml") }, new System.Windows.ResourceDictionary { Source = new Uri("pack://application:,,,/Thorlabs.WPF.LCTF;component/Resources/Theme.xaml") } };
            foreach (var theme in _themes)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(theme);
            }

            _toolBar = new View.ToolBar(isStandAlone, LocalServiceLocator);
            _mainView = new View.MainView(LocalServiceLocator);
        }

        public System.Windows.FrameworkElement GetTopView()
        {
            return _toolBar;
        }

        public System.Windows.FrameworkElement GetMainView()
        {
            return _mainView;
        }

        /// <summary>
        /// Takes the themes that the constructor merged out of the application's resources.
        /// </summary>
        public void RemoveThemes()
        {
            foreach (var theme in _themes)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(theme);
            }
        }
    }

    public class LCTFSDK : DeviceSDK
    {
        KURIOSDataService dataService;
        private List<DeviceAction> actions;
        IMessenger messenger;


        #region[constructor]
        public LCTFSDK(UnityServiceLocator LocalServiceLocator)
        {
            // Actions are loaded before the services are resolved; they depend only on the
            // embedded resource.
            this.InitializeActions();
            dataService = LocalServiceLocator.GetInstance<DataService>() as KURIOSDataService;
            messenger = LocalServiceLocator.GetInstance<GalaSoft.MvvmLight.Messaging.IMessenger>();
        }
        #endregion

        private void InitializeActions()
        {
            var stream = this.GetType().Assembly.GetManifestResourceStream("Thorlabs.WPF.LCTF.Plugin.LCTFActions.xml");

            // Without the embedded resource, actions stays null and GetActions serializes it as
            // null.
            if (stream == null)
            {
                return;
            }

            var xDoc = System.Xml.Linq.XDocument.Load(stream);
            stream.Dispose();
            this.actions = new List<DeviceAction>();

            var actions = xDoc.Descendants("LCTFActions").Elements("Action");

            foreach (var node in actions)
            {
                var action = new DeviceAction();

                // Each Action needs Name, ReturnType and Unit attributes, plus EnumDefinition when
                // ReturnType is Enum; a missing attribute or unknown type name throws out of the
                // constructor.
                action.Name = node.Attribute("Name").Value;
                action.ReturnType = (BaseType)Enum.Parse(typeof(BaseType), node.Attribute("ReturnType").Value);
                action.Unit = node.Attribute("Unit").Value;

                if (action.ReturnType == BaseType.Enum)
                {
                    action.EnumDefinition = node.Attribute("EnumDefinition").Value;
                }

                if (node.HasElements)
                {
                    action.Parameters = new List<ActionParameter>();
                    var parameters = node.Elements("Parameters").Elements("parameter");
                    foreach (var parameterNode in parameters)
                    {
                        // Each parameter needs Name, ParamType, Max, Min and Unit attributes; Max
                        // and Min are parsed with the current culture.
                        var param = new ActionParameter() { Name = parameterNode.Attribute("Name").Value, ParamType = (BaseType)Enum.Parse(typeof(BaseType), parameterNode.Attribute("ParamType").Value), Max = double.Parse(parameterNode.Attribute("Max").Value), Min = double.Parse(parameterNode.Attribute("Min").Value), Unit = parameterNode.Attribute("Unit").Value };
                        if (param.ParamType == BaseType.Enum)
                        {
                            param.EnumDefinition = parameterNode.Attribute("EnumDefinition").Value;
                        }
                        action.Parameters.Add(param);
                    }
                }

                this.actions.Add(action);
            }
        }

        public override string GetActions()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(actions, Newtonsoft.Json.Formatting.Indented);
        }

        public override void InvokeQueryAction(string actionName, out double value)
        {

            try
            {
                // Only GetWaveLength and GetBandWidthMode are supported, and the bandwidth mode is
                // returned as its enum number. An unknown name throws a plain Exception, which the
                // DeviceException handler does not catch, so it is not logged here.
                switch (actionName)
                {
                    case "GetWaveLength":
                        value = dataService.Get_Wavelength();
                        break;
                    case "GetBandWidthMode":
                        value = (int)dataService.Get_BandwidthMode();
                        break;
                    default:
                        value = 0;
                        throw new Exception();
                }
            }
            catch (Thorlabs.WPF.SharedLibrary.Common.DeviceException ex)
            {
                // Device errors are logged and passed on, with value set to 0.
                value = 0;
                Thorlabs.WPF.SharedLibrary.Logger.LogHelper.Error(ex.Message);
                throw ex;
            }
        }

        public override void InvokeQueryAction(string actionName, out string value)
        {
            // No string-valued queries exist; every call throws.
            value = "";
            throw new Exception();
        }

        public override void InvokeNonQueryAction(string actionName, double paramValue)
        {
            switch (actionName)
            {
                case "SetWaveLength":
                    // The wavelength is truncated toward zero, e.g. 550.9 sets 550.
                    dataService.Set_Wavelength((int)paramValue, false);
                    break;
                case "SetBandWidthMode":
                    BandWidthModes bMode;
                    // The number is parsed through its text form: 2.0 prints as "2" and parses as
                    // mode value 2, while 2.5 prints as "2.5" and fails with Wrong Parameters.
                    if (!Enum.TryParse(paramValue.ToString(), out bMode))
                    {
                        throw new Exception("Wrong Parameters");
                    }
                    dataService.Set_BandwidthMode(bMode, true);
                    break;
                default:
                    throw new Exception();
            }
        }

        public override void InvokeNonQueryAction(string actionName, string multiParams)
        {
            // No multi-parameter actions exist; every call throws.
            throw new Exception();
        }
    }
}
