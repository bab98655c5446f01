/*
 * Toolbar view model that connects to and disconnects from the filter over a serial port and
 * handles the toolbar's profile, help, update, support and options commands. Connecting runs on a
 * background task: it opens the port, reads the identity string to decide the device generation,
 * waits for calibration where needed, and only then marks the view model connected and starts
 * polling. Connection state is shared with other view models through messenger broadcasts sent
 * from the IsConnecting and IsConnected setters and from the drop and disconnect handlers. A
 * ConnectionDropedArgs message tears the connection down the same way a user disconnect does.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.LCTF.View;
using Thorlabs.WPF.SharedLibrary;
using Thorlabs.WPF.SharedLibrary.Common;
using Thorlabs.WPF.SharedLibrary.Control;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.MessengerArgs;
using Thorlabs.WPF.SharedLibrary.PoolingService;
using Thorlabs.WPF.SharedLibrary.Logger;

using System.IO;
using Thorlabs.WPF.SharedLibrary.Option;
using Thorlabs.WPF.LCTF.Common;

namespace Thorlabs.WPF.LCTF.ViewModel
{
    /// <summary>
    /// Takes its services from the locator passed to the constructor, so one instance is bound to
    /// that locator's data, polling and messenger services.
    /// </summary>
    public class ToolBarViewModel : ViewModelBase
    {

        private readonly UnityServiceLocator localServiceLocator = null;
        #region Service
        /// <summary>
        /// Filled by an 'as' cast, so it is null if the registered DataService is not a
        /// KURIOSDataService, and every device call below would then fail.
        /// </summary>
        private KURIOSDataService dataService = null;
        private IPoolingService poolingService = null;
        private IMessenger messenger = null;
        private OptionService optionService = null;
        #endregion

        #region Fields
        /// <summary>
        /// The port number of the open connection; it is reset to empty whenever the connection
        /// ends or fails.
        /// </summary>
        private string _portNumber = null;
        private bool _isStandAlone = false;
        private bool _isConnecting = false;
        private bool _isConnected = false;
        #endregion
        #region Commands
        public ICommand ConnectCommand { get; private set; }
        public ICommand SaveProfileCommand { get; private set; }
        public ICommand LoadProfileCommand { get; private set; }

        public ICommand ViewHelpCommand { get; private set; }
        public ICommand CheckforUpdatesCommand { get; private set; }
        public ICommand TechSupportCommand { get; private set; }
        public ICommand OptionsCommand { get; private set; }
        /// <summary>
        /// Must run in the constructor before any view binds, because the command properties are
        /// only assigned here.
        /// </summary>
        private void SetCommand()
        {
            ConnectCommand = new RelayCommand(OnConnect);
            SaveProfileCommand = new RelayCommand(OnSaveProfile);
            LoadProfileCommand = new RelayCommand(OnLoadProfile);
            ViewHelpCommand = new RelayCommand(OnViewHelp);
            CheckforUpdatesCommand = new RelayCommand(OnCheckforUpdates);
            TechSupportCommand = new RelayCommand(OnTechSupport);
            OptionsCommand = new RelayCommand(OnOptions);
        }
        #endregion

        #region Construction
        /// <summary> Initializes a new instance of the ToolbarViewModel class. </summary>
        public ToolBarViewModel(UnityServiceLocator LocalServiceLocator)
        {
            localServiceLocator = LocalServiceLocator;

            optionService = localServiceLocator.GetInstance<OptionService>();
            dataService = localServiceLocator.GetInstance<DataService>() as KURIOSDataService;
            poolingService = localServiceLocator.GetInstance<IPoolingService>();
            messenger = localServiceLocator.GetInstance<IMessenger>();

            //Support Disconnect button when usb cable is dropped;
            messenger.Register<ConnectionDropedArgs>(this, ConnectionDroped);

            SetCommand();

        }
        #endregion

        #region Properties
        public bool IsStandAlone
        {
            get
            { return _isStandAlone; }
            set
            {
                _isStandAlone = value;
                this.RaisePropertyChanged("IsStandAlone");
            }
        }
        /// <summary>
        /// Reads the threshold from the application's config file; it is null when the key is
        /// missing, which Connect handles with its built-in fallback.
        /// </summary>
        private string SNSeparateNumber
        {
            get
            { return System.Configuration.ConfigurationManager.AppSettings["SNSeparateNumber"]; }
        }
        /// <summary>
        /// Unlike IsConnected, this setter has no equality check, so every assignment raises
        /// PropertyChanged and broadcasts DeviceConnectingArgs again.
        /// </summary>
        public bool IsConnecting
        {
            get
            { return _isConnecting; }
            set
            {

                _isConnecting = value;
                this.RaisePropertyChanged("IsConnecting");
                messenger.Send<DeviceConnectingArgs>(new DeviceConnectingArgs { IsConnecting = IsConnecting });


            }
        }
        public bool IsConnected
        {
            get
            { return _isConnected; }
            // Returns early on an unchanged value, so repeated disconnects do not rebroadcast;
            // subscribers get DeviceConnectedArgs before the property change notification.
            set
            {
                if (_isConnected == value) return;

                _isConnected = value;
                messenger.Send<DeviceConnectedArgs>(new DeviceConnectedArgs { IsConnected = _isConnected });
                
                this.RaisePropertyChanged("IsConnected");

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Acts as a toggle: a click while connected disconnects, a click while disconnected opens
        /// the port picker, and a click during a connection attempt does nothing.
        /// </summary>
        private void OnConnect()
        {
            if (_isConnecting) return;
            if (IsConnected)
            {
                Disconnect();
                return;
            }
            ConnectWindow conWin = new ConnectWindow(localServiceLocator);
            conWin.Owner = Application.Current.MainWindow;
            conWin.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(ThorlabsProduct.ProductIcoUri));
            conWin.SetBinding(Window.TitleProperty, ServiceLocator.Current.GetInstance<ILocalizationService>().GetBindingExpress("NewConnection"));

            // ShowDialog returns a nullable bool, and only an explicit true with a chosen device
            // starts a connection.
            Nullable<bool> ret = conWin.ShowDialog();
            if (ret.HasValue && ret.Value)
            {
                if (conWin.SelectDevice != null)
                {
                    string portNumber = conWin.SelectDevice.PortNumber;
                    // Set before the task starts so that a second click is ignored by the guard
                    // above while the port is opening.
                    IsConnecting = true;
                    Task task = new Task(() =>
                    {
                        Connect(portNumber);
                    });

                    // Runs only if Connect finished without throwing; it sets the window title
                    // from the device identity on the UI thread.
                    task.ContinueWith((t) =>
                    {
                        DispatcherHelper.UIDispatcher.Invoke(() =>
                        {
                            if (Application.Current.MainWindow != null)
                            {
                                Application.Current.MainWindow.Title = conWin.SelectDevice.Id.Replace("THORLABS", "").Replace("\r", "\0");
                            }
                        });
                        IsConnecting = false;
                    }, TaskContinuationOptions.OnlyOnRanToCompletion);

                    // Runs if Connect threw for any reason (null port, failed open, short or
                    // non-numeric identity, initialization timeout), closing the device and
                    // clearing the state so the user can try again.
                    task.ContinueWith((t) =>
                    {
                        messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Connectfailed"));
                        dataService.TryCloseDevice();
                        IsConnecting = false;
                        _portNumber = "";
                    }, TaskContinuationOptions.NotOnRanToCompletion);
                    // Started only after both continuations are attached.
                    task.Start();
                }
            }
        }
        /// <summary> Connect device.</summary>
        public void Connect(string portNumber)
        {
            string strError;

            // Every failure in this method is thrown rather than returned, so the caller's task
            // faults and its failure continuation does the cleanup.
            if (portNumber == null)
            {
                strError = "PortNumber not found";
                throw new DeviceException(strError);
            }

            // Opens the port at 115200 baud; the last argument is passed through to the data
            // service unchanged.
            if (!dataService.TryOpenDevice(portNumber, out strError, 115200, 10))
            {
                throw new DeviceException(strError);
            }

            // The identity reply is split on spaces and carriage returns, and tokens 1, 2 and 5
            // are read below, so a reply with fewer than six tokens throws
            // IndexOutOfRangeException.
            var idTokens = dataService.Get_Id().Split(new char[] { ' ', '\r' });
            // A model token starting with "KURIOS2" drops three leading characters from tokens 2
            // and 5 and any other drops two; with 2, a token "AB212300" becomes "212300".
            int position = idTokens[1].StartsWith("KURIOS2") ? 3 : 2;
            string firstSerialNumber = idTokens[2].Remove(0, position);
            string secondSerialNumber = idTokens[5].Remove(0, position);

            int iSNSeparateNumber;

            // Falls back to 212254 when the setting is missing or not an integer.
            if (!int.TryParse(SNSeparateNumber, out iSNSeparateNumber))
            {
                iSNSeparateNumber = 212254;
            }

            // Sets the shared static generation that the rest of this method, and any other code
            // reading KuriosProduct, relies on.
            if (idTokens[1].StartsWith("KURIOS2"))
            {
                KuriosProduct.KuriosGeneration = 2;
                KuriosProduct.K2Name = idTokens[1];
            }
            else
            {
                KuriosProduct.KuriosGeneration = 1;
            }

            // For generation 1 only, warns when the first number is at or above the threshold and
            // the two trimmed tokens differ; int.Parse throws if the first one is not numeric,
            // which fails the connection.
            if (KuriosProduct.KuriosGeneration == 1 && int.Parse(firstSerialNumber) >= iSNSeparateNumber && firstSerialNumber != secondSerialNumber)
            {
                MessageBox.Show(LocalizationService.GetInstance().GetString("CheckSNCNWords"), LocalizationService.GetInstance().GetString("DeviceMismatch"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Initializing"));

            // Generation 1 blocks for up to two minutes until calibration ends, while generation 2
            // checks the status once and does not wait.
            if (KuriosProduct.KuriosGeneration == 1)
            {
                if (!checkInitialization())
                {
                    strError = "Device Initialization";
                    throw new DeviceException(strError);
                }
                messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Initializationcompleted"));
            }
            else
            {
                // If the device is still calibrating, no completion message is sent here.
                TempStatus status = dataService.Get_Status();
                if (status != TempStatus.Calibrating)
                {
                    messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Initializationcompleted"));
                }
            }

            // The port is recorded and the connected state set only after every check has passed,
            // and polling starts last so it never queries an unopened device.
            _portNumber = portNumber;
            IsConnected = true;
            poolingService.StartPooling();
        }
        /// <summary> Disconnect device.</summary>
        public void Disconnect()
        {
            // Polling stops before the port closes so that no status request reaches a closed
            // device.
            poolingService.StopPooling();
            dataService.TryCloseDevice();
            IsConnected = false;
            _portNumber = "";

            // The main window title is reset only when the app runs stand-alone.
            if (_isStandAlone)
            {
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Title = ThorlabsProduct.ProductShortDisplayName;
                });
            }
            messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Nodeviceconnected"));
        }
        /// <summary> Do something with the ConnectionDroped argument.</summary>
        private void ConnectionDroped(ConnectionDropedArgs e)
        {
            // Runs when another component reports that the connection was lost; like Disconnect,
            // it stops polling before the port closes.
            poolingService.StopPooling();
            dataService.TryCloseDevice();
            IsConnected = false;

            // Sends the disconnect notice on the default messenger, not the injected one, and does
            // so before _portNumber is cleared so that the notice carries the port that was lost.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Thorlabs.PluginInterfaces.MessengerArgs.DeviceDisconnectArgs(_portNumber));
            _portNumber = "";

            if (_isStandAlone)
            {
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Title = ThorlabsProduct.ProductShortDisplayName;
                });
            }
            messenger.Send<StatusMessageArgs>(new StatusMessageArgs("Nodeviceconnected"));
            // The warning text comes from a localization key carried in the message, so the sender
            // chooses which warning is shown.
            if (e.IsShowWarning)
            {
                DispatcherHelper.UIDispatcher.Invoke(() =>
                {
                    MessageBox.Show(LocalizationService.GetInstance().GetString(e.WarningMessage), LocalizationService.GetInstance().GetString("DisconnectWarning"), MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }
        /// <summary> Checks for Initialization.</summary>
        private bool checkInitialization()
        {
            var timer = System.Diagnostics.Stopwatch.StartNew();
            // 60 × 2 × 1000 = 120000 ms, so calibration is polled once a second for about two
            // minutes.
            const int initializeTimeLimit = 60 * 2 * 1000;

            try
            {
                TempStatus status;
                while (true)
                {
                    status = dataService.Get_Status();

                    if (status != TempStatus.Calibrating)
                        break;

                    System.Threading.Thread.Sleep(1000);

                    // The time limit is checked only after a one-second sleep, so a timeout is
                    // reported up to a second after the limit passes.
                    if (timer.ElapsedMilliseconds > initializeTimeLimit)
                    {
                        timer.Stop();
                        return false;
                    }
                }
                return true;
            }
            catch (DeviceException ex)
            {
                // Only DeviceException is caught and turned into false; any other exception from
                // Get_Status reaches Connect and fails the connection.
                LogHelper.Error(ex.Message);
                return false;
            }

        }
        /// <summary> Saves the profile.</summary>
        private void OnSaveProfile()
        {
            // The toolbar only broadcasts the request; whichever subscriber listens for
            // SaveProfileEventArgs does the saving, and loading works the same way.
            messenger.Send<SaveProfileEventArgs>(new SaveProfileEventArgs());

        }
        /// <summary> Load profile.</summary>
        private void OnLoadProfile()
        {
            messenger.Send<LoadProfileEventArgs>(new LoadProfileEventArgs());

        }
        /// <summary> Views the help.</summary>
        private void OnViewHelp()
        {
            // The help location is checked as a directory and opened in Explorer, so a path to a
            // single file would fail this check.
            if (!Directory.Exists(ThorlabsProduct.HelpDocUri))
            {
                MessageBox.Show("Help file was not installed", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Explorer is launched on a thread-pool thread, and a failure to start it is logged
            // rather than shown.
            System.Threading.ThreadPool.QueueUserWorkItem((w) =>
            {
                try
                {
                    System.Diagnostics.Process.Start("explorer.exe", ThorlabsProduct.HelpDocUri);
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            });
        }
        /// <summary> Checkfor updates.</summary>
        private void OnCheckforUpdates()
        {
            // Opens the update dialog modally; the dialog's own view model starts checking for
            // updates as soon as it is created.
            UpdateWindow updateWindow = new UpdateWindow();
            updateWindow.Owner = Application.Current.MainWindow;
            updateWindow.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(ThorlabsProduct.ProductIcoUri));
            updateWindow.SetBinding(Window.TitleProperty, ServiceLocator.Current.GetInstance<ILocalizationService>().GetBindingExpress("Update"));
            updateWindow.ShowInTaskbar = false;
            updateWindow.ShowDialog();
        }
        /// <summary> Tech support.</summary>
        private void OnTechSupport()
        {
            // Ignored while a connection attempt is in progress.
            if (_isConnecting) return;

            SupportWindow support = new SupportWindow(new SupportWindowParameters()
            {
                TitleString = LocalizationService.GetInstance().GetString("Support"),
                MoreButtonString = LocalizationService.GetInstance().GetString("More"),

                TextLabelString = LocalizationService.GetInstance().GetString("PleaseContact") + "techsupport@vendor.example" + LocalizationService.GetInstance().GetString("ForSupport"),
                CopyButtonString = LocalizationService.GetInstance().GetString("CopyToClipBoard"),
                SaveButtonString = LocalizationService.GetInstance().GetString("SaveToDisk")
            });
            support.Owner = Application.Current.MainWindow;
            support.ShowDialog();
        }
        /// <summary> Options.</summary>
        private void OnOptions()
        {
            var ow = new OptionWindow(optionService);

            // The owner is set only in stand-alone mode, so otherwise the options dialog is not
            // tied to the main window.
            if (IsStandAlone)
            {
                ow.Owner = Application.Current.MainWindow;
            }
            ow.SetBinding(Window.TitleProperty, ServiceLocator.Current.GetInstance<ILocalizationService>().GetBindingExpress("Option"));
            ow.ShowDialog();
        }
        #endregion
    }
}
