/*
 * A WPF view model for a tunable filter's front panel: bandwidth, control mode, trigger mode,
 * wavelength, temperature and an editable table of wavelength sequence steps. User actions come in
 * through the commands built in SetCommand and go to the device through the KURIOS data service.
 * Messages registered in RegisterMessenger drive polling (GetDeviceValue), connection setup and
 * profile save and load. Most sequence edits change the local table, send the change to the
 * device, and then call InitSequence, which reloads the whole list from the device. The
 * pauseUpdateControlPanel flag is set by local writes and cleared when each poll starts, so a poll
 * already under way does not overwrite a user's change with values it read earlier.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Thorlabs.WPF.LCTF.Common;
using Thorlabs.WPF.LCTF.DataServices;
using Thorlabs.WPF.LCTF.Model;
using Thorlabs.WPF.SharedLibrary.Common;
using Thorlabs.WPF.SharedLibrary.DataServices;
using Thorlabs.WPF.SharedLibrary.Localization;
using Thorlabs.WPF.SharedLibrary.Logger;
using Thorlabs.WPF.SharedLibrary.MessengerArgs;

namespace Thorlabs.WPF.LCTF.ViewModel
{
    /// <summary>
    /// Holds UI-bound state only. Device access goes through dataService, and the device's sequence
    /// list is treated as authoritative after each reload.
    /// </summary>
    public class FrontPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Bound sequence table. IDs are 1-based positions assigned by RefreshID, and most edits
        /// finish by replacing the contents with the device's list via InitSequence.
        /// </summary>
        public MyObservableCollection<SequenceModel> WavelengthSequences { get; set; }

        #region Fields

        /// <summary>
        /// Default interval and wavelength for new steps, used by DataGridInsert and
        /// InsertSeqModel.
        /// </summary>
        private const int defaultInterval = 100;
        private const int defaultWaveLength = 550;
        /// <summary>
        /// Starts as black and is replaced on connect by IdentifyFilter with the first non-black
        /// mode the optical head reports.
        /// </summary>
        private BandWidthModes defaultBandWidthMode = BandWidthModes.black;
        /// <summary>
        /// Clipboard for cut, copy and paste. It stores the row objects found in the table, in
        /// table order, and cut rows stay here after they leave the table.
        /// </summary>
        private List<SequenceModel> copyItems;
        private UnityServiceLocator localServiceLocator;
        private KURIOSDataService dataService;
        private IMessenger messenger;
        /// <summary>
        /// Row count requested for the switching-time table. InitWavelengthRange sets it on connect
        /// to a tenth of the wavelength span, and it stays 0 before any connect.
        /// </summary>
        private int fsTimeDimension;
        /// <summary>
        /// Public backing field for Temperature; writing it directly raises no change notification.
        /// </summary>
        public double _temperature;
        private bool _triggerModeEnabled = true;
        private bool _wavelengthEnabled = true;
        /// <summary>
        /// Set to true by every local control write and cleared at the start of each poll. When it
        /// is still true after the poll's reads, the poll does not copy control values back into
        /// the UI.
        /// </summary>
        private bool pauseUpdateControlPanel = false;

        #endregion

        #region Constructor & Destructor        

        /// <summary>
        /// Only stores services and builds commands and subscriptions; no device call happens here.
        /// Device state arrives later through the messenger handlers.
        /// </summary>
        public FrontPanelViewModel(UnityServiceLocator LocalServiceLocator)
        {
            localServiceLocator = LocalServiceLocator;
            // The as cast yields null when the registered DataService is not a KURIOSDataService,
            // and every later device call would then fail.
            dataService = localServiceLocator.GetInstance<DataService>() as KURIOSDataService;
            messenger = localServiceLocator.GetInstance<IMessenger>();

            WavelengthSequences = new MyObservableCollection<SequenceModel>();
            copyItems = new List<SequenceModel>();

            SetCommand();
            RegisterMessenger();   

            // The bandwidth control starts hidden; nothing else in this class sets BandwidthVis.
            BandwidthVis = Visibility.Collapsed;
            // Switching-time tables cached per bandwidth mode by GetFSTime and emptied on every
            // connect.
            fsTimeDictionary = new Dictionary<BandWidthModes, double[,]>();
            
        }

        #endregion

        #region Profile Settings

        /// <summary>
        /// Handles the save profile event.
        /// </summary>
        /// <param name="e">The <see cref="SaveProfileEventArgs"/> instance containing the event data.</param>
        private void OnSaveProfile(SaveProfileEventArgs e)
        {
            // Snapshot of the current control settings. Sequences references the live table rather
            // than a separate list.
            DeviceProfileModel deviceProfile = new DeviceProfileModel
            {
                // Bandwidth
                BandWidthMode = CurBandWidthMode,
                // Control Mode
                ControlMode = CurControlMode,
                // Wavelength
                Wavelength = Wavelength,
                // Trigger Mode
                TriggerMode = CurTriggerMode,
                // Sequences
                Sequences = WavelengthSequences
            };
            // A status message is sent only when saving succeeds; a failed save sends nothing from
            // here.
            if (RepositoryManager.SaveProfile(deviceProfile))
                messenger.Send(new StatusMessageArgs("Saveprofilesuccessfully"));
        }

        /// <summary>
        /// Handles the load profile event.
        /// </summary>
        /// <param name="args">The <see cref="LoadProfileEventArgs"/> instance containing the event data.</param>
        private void OnLoadProfile(LoadProfileEventArgs args)
        {
            // Handle when loading non-existent file
            DeviceProfileModel deviceProfileModel = RepositoryManager.LoadProfile<DeviceProfileModel>();
            // A null result, such as when no profile was chosen or found, leaves the device and
            // the UI unchanged.
            if (deviceProfileModel == null)
                return;

            // Set Profiles
            try
            {
                // Confirm Bandwith
                SetBandWidth(deviceProfileModel.BandWidthMode);

                // Confirm ControlMode
                SetControlMode(deviceProfileModel.ControlMode);

                // Confirm TriggerMode
                SetTriggerMode(deviceProfileModel.TriggerMode);

                // Confirm Wavelength
                Wavelength = deviceProfileModel.Wavelength;

                // Confirm Sequences
                WavelengthSequences.Clear();

                // Index 0 is used here, as in DataGridDeleteAll and DataGridImport, to empty the
                // device's whole sequence before the profile's steps are re-inserted. Single
                // deletes elsewhere pass 1-based IDs.
                dataService.Set_DeleteSequence(0, true);

                // A profile with null or empty Sequences leaves both the device list and the table
                // empty.
                if (deviceProfileModel.Sequences != null && deviceProfileModel.Sequences.Count > 0)
                {
                    foreach (SequenceModel model in deviceProfileModel.Sequences)
                    {
                        // Each saved step is inserted on the device in profile order. No
                        // InitSequence reload follows, so the table holds the profile's own
                        // objects with their saved IDs.
                        dataService.Set_InsertSequence(model, true);
                        WavelengthSequences.Add(model);
                    }
                }
                // The success message is sent only after every step above completed without a
                // DeviceException.
                messenger.Send(new StatusMessageArgs("Loadprofilesuccessfully"));
            }
            catch (DeviceException ex)
            {
                // Only device errors are caught. Settings already applied before the failure stay
                // applied, and any cursor override is cleared.
                LogHelper.Error(ex.Message);
                messenger.Send(new StatusMessageArgs("FailedtoLoadSequence"));
                Mouse.OverrideCursor = null;
            }
        }

        #endregion

        #region Property
        /// <summary>
        /// Assigned on every poll and always raises a change notification.
        /// </summary>
        public double Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                RaisePropertyChanged(() => Temperature);
            }
        }

        private bool _bandwidthEnable;

        public bool BandwidthEnable
        {
            get { return _bandwidthEnable; }
            set
            {
                _bandwidthEnable = value;
                RaisePropertyChanged(() => BandwidthEnable);
            }
        }

        private Visibility _bandwidthVis;

        public Visibility BandwidthVis
        {
            get { return _bandwidthVis; }
            set
            {
                _bandwidthVis = value;
                RaisePropertyChanged(() => BandwidthVis);
            }
        }

        public int SelectedIndex { get; set; }

        private TempStatus _tempStatus;

        /// <summary>
        /// Setting the same value does nothing. Leaving the None state sends the initialization
        /// message. On a generation-2 device, Ready is shown as "Stable"; every other status shows
        /// its enum name.
        /// </summary>
        public TempStatus TempStatus
        {
            get { return _tempStatus; }
            set
            {
                if (_tempStatus == value) return;
                if (_tempStatus == TempStatus.None)
                    messenger.Send(new StatusMessageArgs("Initializationcompleted"));
                if (KuriosProduct.KuriosGeneration == 2 && value == TempStatus.Ready)
                    TempStatusStr = "Stable";
                else
                    TempStatusStr = value.ToString();
                _tempStatus = value;
                RaisePropertyChanged(() => TempStatus);
                RaisePropertyChanged(() => TempStatusStr);
            }
        }

        /// <summary>
        /// Has no notification of its own and is only updated through the TempStatus setter, which
        /// raises the change for it.
        /// </summary>
        public string TempStatusStr { get; set; }

        private BandWidthModes _curBandWidthMode;

        /// <summary>
        /// Updates only the UI enable flags; the device write happens in SetBandWidth. Black
        /// disables both trigger and wavelength controls. Otherwise Manual enables only wavelength,
        /// and any other control mode enables only trigger.
        /// </summary>
        public BandWidthModes CurBandWidthMode
        {
            get { return _curBandWidthMode; }
            set
            {
                if (_curBandWidthMode == value) return;
                _curBandWidthMode = value;
                if (_curBandWidthMode == BandWidthModes.black)
                {
                    TriggerModeEnabled = false;
                    WavelengthEnabled = false;
                }
                else
                {
                    if (CurControlMode == ControlModes.Manual)
                    {
                        TriggerModeEnabled = false;
                        WavelengthEnabled = true;
                    }
                    else
                    {
                        TriggerModeEnabled = true;
                        WavelengthEnabled = false;
                    }
                }
                RaisePropertyChanged(() => CurBandWidthMode);
            }
        }

        private ControlModes _curControlMode;

        /// <summary>
        /// Manual enables the wavelength control and resets the trigger mode to None locally,
        /// without a device call. Trigger and Analog enable only the trigger control, and any other
        /// mode enables both.
        /// </summary>
        public ControlModes CurControlMode
        {
            get { return _curControlMode; }
            set
            {
                if (_curControlMode == value) return;
                _curControlMode = value;
                if (_curControlMode == ControlModes.Manual)
                {
                    TriggerModeEnabled = false;
                    WavelengthEnabled = true;
                    CurTriggerMode = TriggerModes.None;
                }
                else if (_curControlMode == ControlModes.Trigger)
                {
                    TriggerModeEnabled = true;
                    WavelengthEnabled = false;
                }
                else if (_curControlMode == ControlModes.Analog)
                {
                    TriggerModeEnabled = true;
                    WavelengthEnabled = false;
                }
                else
                {
                    TriggerModeEnabled = true;
                    WavelengthEnabled = true;
                }
                RaisePropertyChanged(() => CurControlMode);
            }
        }

        private TriggerModes _curTriggerMode;

        public TriggerModes CurTriggerMode
        {
            get { return _curTriggerMode; }
            set
            {
                if (_curTriggerMode == value) return;
                _curTriggerMode = value;
                RaisePropertyChanged(() => CurTriggerMode);
            }
        }

        private int _wavelength;

        /// <summary>
        /// Clamps to the device range before storing. For example, with a 430–730 range an input of
        /// 800 is stored as 730. Only in Manual mode is the value sent to the device, and that also
        /// pauses the next poll's overwrite; in other modes the value changes only locally.
        /// </summary>
        public int Wavelength
        {
            get { return _wavelength; }
            set
            {
                if (_wavelength == value) return;
                if (value > WavelengthRange.Max) value = WavelengthRange.Max;
                if (value < WavelengthRange.Min) value = WavelengthRange.Min;
                _wavelength = value;
                if (CurControlMode == ControlModes.Manual)
                {
                    pauseUpdateControlPanel = true;
                    dataService.Set_Wavelength(value, true);
                }
                RaisePropertyChanged(() => Wavelength);
            }
        }

        /// <summary>
        /// Read from the static WavelengthHelper, which InitWavelengthRange fills on connect, so
        /// its value before a connect is whatever that helper holds.
        /// </summary>
        public Range<int> WavelengthRange
        {
            get
            {
                return WavelengthHelper.DeviceWavelengthRange;
            }
        }

        private Range<double> _intervalRange;

        public Range<double> IntervalRange
        {
            get
            {
                return _intervalRange;
            }
            set
            {
                _intervalRange = value;
                RaisePropertyChanged(() => IntervalRange);
            }
        }

        private bool _isConnected;

        public bool IsConnected
        {
            get { return _isConnected; }
            set
            {
                if (_isConnected == value) return;
                _isConnected = value;

                RaisePropertyChanged(() => IsConnected);
            }
        }

        private bool _isPasteEnable;

        public bool IsPasteEnable
        {
            get { return _isPasteEnable; }
            set
            {
                if (_isPasteEnable == value) return;
                _isPasteEnable = value;
                RaisePropertyChanged(() => IsPasteEnable);
            }
        }

        private bool _isConnecting;

        public bool IsConnecting
        {
            get { return _isConnecting; }
            set
            {
                if (_isConnecting == value) return;
                _isConnecting = value;
                RaisePropertyChanged(() => IsConnecting);
            }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        public bool TriggerModeEnabled
        {
            get { return _triggerModeEnabled; }
            set
            {
                if (_triggerModeEnabled == value) return;
                _triggerModeEnabled = value;
                RaisePropertyChanged(() => TriggerModeEnabled);
            }
        }

        public bool WavelengthEnabled
        {
            get { return _wavelengthEnabled; }
            set
            {
                if (_wavelengthEnabled == value) return;
                _wavelengthEnabled = value;
                RaisePropertyChanged(() => WavelengthEnabled);
            }
        }

        private List<BandWidthModes> _availableBandwidthModes;

        /// <summary>
        /// The setter skips the notification only when the same list reference is assigned.
        /// IdentifyFilter writes the backing field and raises the change itself.
        /// </summary>
        public List<BandWidthModes> AvailableBandwidthModes
        {
            get
            {
                return _availableBandwidthModes;
            }

            set
            {
                if (_availableBandwidthModes == value) return;
                _availableBandwidthModes = value;
                RaisePropertyChanged(() => AvailableBandwidthModes);
            }
        }

        private bool _isDragEnable = true;

        /// <summary>
        /// Raises a notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsDragEnable
        {
            get { return _isDragEnable; }
            set
            {
                _isDragEnable = value;
                RaisePropertyChanged(() => IsDragEnable);
            }
        }

        #endregion

        /// <summary>
        /// Keyed by bandwidth mode so each mode's switching-time table is fetched from the device
        /// at most once per connection.
        /// </summary>
        private Dictionary<BandWidthModes, double[,]> fsTimeDictionary;

        #region RelayCommand
        /// <summary>
        /// None of these commands has a CanExecute condition, so each handler carries its own
        /// guards.
        /// </summary>
        private void SetCommand()
        {
            // control command
            SetBandWidthCommand = new RelayCommand<BandWidthModes>(SetBandWidth);
            SetControlModeCommand = new RelayCommand<ControlModes>(SetControlMode);
            SetTriggerModeCommand = new RelayCommand<TriggerModes>(SetTriggerMode);

            // Sequence command
            DataGridInsertCommand = new RelayCommand(DataGridInsert);
            // Delete, cut and copy receive the grid's selected items as a collection of plain
            // objects.
            DataGridDeleteCommand = new RelayCommand<ICollection<object>>(DataGridDelete);
            DataGridDeleteAllCommand = new RelayCommand(DataGridDeleteAll);

            DataGridCutItemsCommand = new RelayCommand<ICollection<object>>(DataGridCutItems);
            DataGridCopyItemsCommand = new RelayCommand<ICollection<object>>(DataGridCopyItems);
            DataGridPasteItemsCommand = new RelayCommand(DataGridPasteItems);
            DataGridPasteInsertItemsCommand = new RelayCommand(DataGridPasteInsertItems);

            DataGridApplyBandwidthToAllCommand = new RelayCommand(DataGridApplyBandwidthToAll);
            DataGridApplyIntervalTimeToAllCommand = new RelayCommand(DataGridApplyIntervalTimeToAll);
            DataGridApplyWavelengthToAllCommand = new RelayCommand(DataGridApplyWavelengthToAll);

            DataGridExportCommand = new RelayCommand(DataGridExport);
            DataGridImportCommand = new RelayCommand(DataGridImport);

            SetWavelengthCommand = new RelayCommand<int>(SetWavelength);
            ExportFSTimeCommand = new RelayCommand(ExportFSTime);
        }
        public ICommand SetBandWidthCommand { get; private set; }
        public ICommand SetControlModeCommand { get; private set; }
        public ICommand SetTriggerModeCommand { get; private set; }
        public ICommand DataGridInsertCommand { get; private set; }
        public ICommand DataGridDeleteCommand { get; private set; }
        public ICommand DataGridDeleteAllCommand { get; private set; }
        public ICommand DataGridCutItemsCommand { get; private set; }
        public ICommand DataGridCopyItemsCommand { get; private set; }
        public ICommand DataGridPasteItemsCommand { get; private set; }
        public ICommand DataGridPasteInsertItemsCommand { get; private set; }
        public ICommand DataGridApplyBandwidthToAllCommand { get; private set; }
        public ICommand DataGridApplyIntervalTimeToAllCommand { get; private set; }
        public ICommand DataGridApplyWavelengthToAllCommand { get; private set; }
        public ICommand DataGridExportCommand { get; private set; }
        public ICommand DataGridImportCommand { get; private set; }
        public ICommand SetWavelengthCommand { get; private set; }
        public ICommand ExportFSTimeCommand { get; private set; }
        #endregion

        #region Register Messenger
        /// <summary>
        /// GetDeviceValue serves the periodic polling message, and the other handlers react to
        /// profile and connection events.
        /// </summary>
        private void RegisterMessenger()
        {
            messenger.Register<GetDeviceValueArgs>(this, GetDeviceValue);
            messenger.Register<LoadProfileEventArgs>(this, OnLoadProfile);
            messenger.Register<SaveProfileEventArgs>(this, OnSaveProfile);
            messenger.Register<DeviceConnectedArgs>(this, ApplyIsConnected);
            messenger.Register<DeviceConnectingArgs>(this, ApplyIsConnecting);
        }
        #endregion



        // This method is for drag and drop method only, do not change the value of WavelengthSequences without dataService.set_xxx
        /// <summary>
        /// Dragged to an unlocated area or target area off-list.
        /// There are two positive occasions: 1. Delete the item. 2. Move the item to the targetApp.
        /// In such case, only remove the item from the ItemSource of the source.
        /// Widely used in DragHandler.
        /// </summary>
        /// <param name="indexToBeRemoved">the id of the data which should be removed.</param>
        public void DragSourceAction(int indexToBeRemoved)
        {
            // Device IDs are 1-based while the collection index is 0-based, so dragging away the
            // first row (index 0) deletes device step 1.
            dataService.Set_DeleteSequence(indexToBeRemoved + 1, true);
            WavelengthSequences.RemoveAt(indexToBeRemoved);
            RefreshID();
            // Reloads the table from the device so it matches what the device now holds.
            InitSequence();
        }

        /// <summary>
        /// Data dragging from another place or another column of the current place is handled by this method.
        /// Add the dragging object to current view model.
        /// </summary>
        /// <param name="indexToBeInsert"></param>
        /// <param name="model"></param>
        public void DragTargetAction(int indexToBeInsert, SequenceModel model)
        {
            // A drop index past the end is clamped to Count, which appends the step.
            indexToBeInsert = indexToBeInsert > WavelengthSequences.Count ? WavelengthSequences.Count : indexToBeInsert;
            WavelengthSequences.Insert(indexToBeInsert, model);
            // Renumbering before the device insert gives the model its 1-based position; a model
            // dropped at index 2 is sent with ID 3.
            RefreshID();
            dataService.Set_InsertSequence(model, true);
            InitSequence();
        }

        // This method is for user add new point by push button with new value, which will firstly refresh view model and then affects the controller.
        /// <summary>
        /// Add a new sequence point with default values at the selected index.
        /// By default will insert an item to the head of current sequence.
        /// </summary>
        private void DataGridInsert()
        {
            SequenceModel model = new SequenceModel
            {
                ID = 0,
                Interval = defaultInterval,
                Wavelength = defaultWaveLength,
                BandWidthModes = defaultBandWidthMode
            };

            // -1 means no selection, so the new step goes to the top and SelectedIndex is changed
            // to 0.
            if (SelectedIndex == -1)
                SelectedIndex = 0;
            WavelengthSequences.Insert(SelectedIndex, model);
            // IDs are refreshed before the insert so the new model's ID is its position when sent
            // to the device.
            RefreshID();
            dataService.Set_InsertSequence(model, true);
            InitSequence();
        }

        /// <summary>
        /// Delete the selected items.
        /// </summary>
        /// <param name="selectItems"></param>
        private void DataGridDelete(ICollection<object> selectItems)
        {
            // An empty selection does nothing.
            if (selectItems.Count == 0)
                return;

            List<SequenceModel> tempList = new List<SequenceModel>();
            // Matching by reference while walking the table puts tempList in table order, whatever
            // order the rows were selected in.
            foreach (var item in WavelengthSequences)
            {
                foreach (var selectItem in selectItems)
                {
                    if (selectItem == item)
                        tempList.Add((selectItem as SequenceModel));
                }
            }

            // Delete from the bottom to the start
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                // tempList is in table order, so going backwards sends the largest IDs first; for
                // rows 2 and 5, step 5 is deleted before step 2. The IDs stay the pre-delete
                // values because RefreshID runs only after all deletes are sent.
                dataService.Set_DeleteSequence(tempList[i].ID, true);
            }
            WavelengthSequences.RemoveRange(tempList);

            RefreshID();
            InitSequence();
        }

        private void DataGridDeleteAll()
        {
            // Clears the table and then empties the device list with index 0 before reloading.
            WavelengthSequences.Clear();
            dataService.Set_DeleteSequence(0, true);
            InitSequence();
        }

        private void DataGridCutItems(ICollection<object> selectItems)
        {
            if (selectItems.Count == 0)
                return;

            // A cut replaces the previous clipboard. The removed rows stay in copyItems so a later
            // paste can put their values back.
            copyItems.Clear();
            foreach (var item in WavelengthSequences)
            {
                foreach (var selectItem in selectItems)
                {
                    if (selectItem == item)
                        copyItems.Add((selectItem as SequenceModel));
                }
            }
            // Delete from the bottom to the start
            for (int i = copyItems.Count - 1; i >= 0; i--)
            {
                // Same bottom-up delete order and pre-delete IDs as in DataGridDelete.
                dataService.Set_DeleteSequence(copyItems[i].ID, true);
            }
            WavelengthSequences.RemoveRange(copyItems);

            RefreshID();
            InitSequence();

            IsPasteEnable = true;
        }

        /// <summary>
        /// Copy only fills the clipboard; nothing is sent to the device.
        /// </summary>
        private void DataGridCopyItems(ICollection<object> selectItems)
        {
            if (selectItems.Count == 0)
                return;

            copyItems.Clear();
            foreach (var item in WavelengthSequences)
            {
                foreach (var selectItem in selectItems)
                {
                    if (selectItem == item)
                        copyItems.Add((selectItem as SequenceModel));
                }
            }
            IsPasteEnable = true;
        }

        /// <summary>
        /// Paste-over writes clipboard values onto existing rows, one per row, starting at the
        /// selection and stopping at the table's end. For example, with 5 rows, a selection at
        /// index 4 and 3 clipboard items, only row 4 changes. SelectedIndex is left just past the
        /// last overwritten row.
        /// </summary>
        private void DataGridPasteItems()
        {
            if (copyItems.Count == 0)
                return;
            // A paste-over needs a valid selected row; otherwise nothing happens.
            if (SelectedIndex == -1 || SelectedIndex > WavelengthSequences.Count - 1)
                return;

            foreach (var item in copyItems)
            {
                if (SelectedIndex > WavelengthSequences.Count - 1)
                    break;
                WavelengthSequences[SelectedIndex].Interval = item.Interval;
                WavelengthSequences[SelectedIndex].Wavelength = item.Wavelength;
                WavelengthSequences[SelectedIndex].BandWidthModes = item.BandWidthModes;

                // Each overwritten row is sent to the device as soon as it is changed.
                dataService.Set_SetSequence(WavelengthSequences[SelectedIndex], true);
                SelectedIndex++;
            }
            InitSequence();
        }

        private void DataGridPasteInsertItems()
        {
            if (copyItems.Count == 0)
                return;

            List<SequenceModel> tempList = new List<SequenceModel>();
            foreach (var item in copyItems)
            {
                // Fresh objects with ID 0 are built so the inserted rows do not share instances
                // with the clipboard. RefreshID gives them their real IDs below.
                tempList.Add(new SequenceModel()
                {
                    ID = 0,
                    Interval = item.Interval,
                    Wavelength = item.Wavelength,
                    BandWidthModes = item.BandWidthModes
                });
            }
            // With no selection the pasted steps are appended; otherwise they are inserted before
            // the selected row.
            if (SelectedIndex == -1)
                WavelengthSequences.AddRange(tempList);
            else
                WavelengthSequences.InsertRange(SelectedIndex, tempList);

            RefreshID();

            // Sent after RefreshID so each new step carries its table position, in clipboard
            // order.
            foreach (var item in tempList)
            {
                dataService.Set_InsertSequence(item, true);
            }

            InitSequence();
        }

        private void DataGridApplyIntervalTimeToAll()
        {
            // Needs a selected row. The selected row's interval is sent to the device as a default
            // value, and then the table is reloaded to show the device's result.
            if (SelectedIndex == -1 || SelectedIndex == WavelengthSequences.Count)
                return;
            dataService.Set_DefaultIntervalTime(WavelengthSequences[SelectedIndex].Interval, true);
            InitSequence();
        }

        private void DataGridApplyWavelengthToAll()
        {
            if (SelectedIndex == -1 || SelectedIndex == WavelengthSequences.Count)
                return;
            dataService.Set_DefaultWavelength(WavelengthSequences[SelectedIndex].Wavelength, true);
            InitSequence();
        }

        private void DataGridApplyBandwidthToAll()
        {
            if (SelectedIndex == -1 || SelectedIndex == WavelengthSequences.Count)
                return;
            // The bandwidth enum is sent as its integer value.
            dataService.Set_DefaultBandwidth((int)WavelengthSequences[SelectedIndex].BandWidthModes, true);
            InitSequence();
        }

        private void DataGridExport()
        {
            // Writes one line per step as wavelength, interval and bandwidth name, for example
            // "550,100,wide", with no header. This is the format DataGridImport reads.
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = "csv files (*.csv)|*.csv;"
            };
            if (dlg.ShowDialog() != true)
                return;
            // FileMode.Create overwrites an existing file. Errors from this method are not caught
            // here.
            FileStream stream = new FileStream(dlg.FileName, FileMode.Create);
            StreamWriter streamWriter = new StreamWriter(stream, Encoding.ASCII);
            string str = "";
            for (int i = 0; i < WavelengthSequences.Count; i++)
            {
                str = "";
                str += WavelengthSequences[i].Wavelength.ToString() + ",";
                str += WavelengthSequences[i].Interval.ToString() + ",";
                str += WavelengthSequences[i].BandWidthModes.ToString();
                streamWriter.WriteLine(str);
            }
            streamWriter.Close();
            stream.Close();
        }

        private void DataGridImport()
        {
            OpenFileDialog dlg = new OpenFileDialog()
            {
                Filter = "csv files (*.csv)|*.csv;"
            };
            // Cancelling the dialog leaves the table and the device unchanged.
            if (dlg.ShowDialog().Value != true)
                return;
            try
            {
                // The table and the device list are cleared before the file is read, so a read
                // error leaves both empty and shows the error.
                WavelengthSequences.Clear();
                dataService.Set_DeleteSequence(0, true);

                FileStream stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader streamReader = new StreamReader(stream, Encoding.ASCII);
                string str = "";
                string[] strArray = null;
                int num = 1;

                // Reading stops at the first line with fewer than three fields or a field that
                // does not parse; earlier lines are kept and later ones ignored. Extra fields are
                // ignored.
                while ((str = streamReader.ReadLine()) != null)
                {
                    strArray = str.Split(',');
                    int interval;
                    if (strArray.Length < 3 || !int.TryParse(strArray[0], out int wavelength))
                        break;
                    if (!int.TryParse(strArray[1], out interval))
                        break;
                    if (!Enum.TryParse<BandWidthModes>(strArray[2], out BandWidthModes bandWidthMode))
                        break;
                    // Steps are numbered 1 upward in file order. When the bandwidth menu is
                    // disabled, the file's bandwidth is replaced by the first non-black mode the
                    // head reports, which relies on IdentifyFilter having run on connect.
                    var model = new SequenceModel()
                    {
                        ID = num,
                        Wavelength = wavelength,
                        Interval = interval,
                        BandWidthModes = BandwidthEnable ? bandWidthMode : _availableBandwidthModes.FirstOrDefault(x => x != BandWidthModes.black)
                    };
                    num++;
                    WavelengthSequences.Add(model);
                }
                stream.Close();
                streamReader.Close();
                // All parsed steps are sent to the device after reading finishes, in file order,
                // and then the table is reloaded from the device.
                foreach (var item in WavelengthSequences)
                    dataService.Set_InsertSequence(item, true);
                InitSequence();
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Lets outside code keep the current or next poll from overwriting the control values
        /// shown in the UI.
        /// </summary>
        public void PauseUpdateControlPanel()
        {
            pauseUpdateControlPanel = true;
        } 

        /// <summary>
        /// Renumbers every row to its 1-based position; the first row gets 1.
        /// </summary>
        private void RefreshID()
        {
            int i = 1;
            foreach (var item in WavelengthSequences)
            {
                item.ID = i;
                i++;
            }
        }

        /// <summary>
        /// Reads each value from the device in turn and checks IsCanceled between reads, so a
        /// cancelled poll returns before any property changes. Temperature and status are always
        /// applied once every read succeeds. Control values are applied only if no local write has
        /// set the pause flag since this poll began.
        /// </summary>
        private void GetDeviceValue(GetDeviceValueArgs e)
        {
            try
            {
                // Clearing the flag first means any control write made while the reads below run
                // sets it again and suppresses this poll's overwrite.
                pauseUpdateControlPanel = false;
                if (e.IsCanceled)
                    return;
                BandWidthModes bandWidthMode = dataService.Get_BandwidthMode();
                if (e.IsCanceled)
                    return;
                var tuple = dataService.Get_OutputMode();
                ControlModes controlMode = tuple.Item1;
                TriggerModes triggerMode = tuple.Item2;
                if (e.IsCanceled)
                    return;
                var wavelength = dataService.Get_Wavelength();
                if (e.IsCanceled)
                    return;
                TempStatus tempStatus = dataService.Get_Status();
                if (e.IsCanceled)
                    return;
                double temperature = dataService.Get_Temperature();
                if (e.IsCanceled)
                    return;
                Temperature = temperature;
                TempStatus = tempStatus;
                if (pauseUpdateControlPanel)
                    return;
                CurControlMode = controlMode;
                CurTriggerMode = triggerMode;
                CurBandWidthMode = bandWidthMode;
                // Writes the backing field directly so the Wavelength setter's clamp and
                // Manual-mode device write are skipped, and a polled value is not sent back to the
                // device.
                _wavelength = wavelength;
                RaisePropertyChanged(() => Wavelength);
            }
            catch (DeviceException ex)
            {
                // The error is passed back to the poll's sender through the args, marked as
                // disconnected.
                e.WarningMessage = ex.Message;
                e.IsConnected = false;
                LogHelper.Error(ex.Message);
            }
        }

        /// <summary>
        /// On connect, the switching-time cache is emptied and then the range (which also sets
        /// fsTimeDimension), the sequence and the available bandwidths are loaded in that order. A
        /// disconnect only updates IsConnected.
        /// </summary>
        private void ApplyIsConnected(DeviceConnectedArgs e)
        {
            IsConnected = e.IsConnected;
            if (IsConnected)
            {
                try
                {
                    fsTimeDictionary.Clear();
                    InitWavelengthRange();
                    InitSequence();
                    IdentifyFilter();
                }
                catch (DeviceException ex)
                {
                    LogHelper.Error(ex.Message);
                    messenger.Send(new ConnectionDropedArgs
                    {
                        WarningMessage = ex.Message,
                        IsShowWarning = true
                    });
                }
            }
        }
        /// <summary>
        /// The first request for a bandwidth mode fetches the table from the device and caches it;
        /// later requests reuse the cached table until the next connect. IsBusy is reset in
        /// finally, so it is cleared even when the fetch throws.
        /// </summary>
        public void GetFSTime()
        {
            try
            {
                if (!fsTimeDictionary.ContainsKey(CurBandWidthMode))
                {
                    IsBusy = true;
                    fsTimeDictionary[CurBandWidthMode] = dataService.Get_FastSwitchingOrTriggerData(fsTimeDimension);
                    IsBusy = false;
                }
                FSTime = fsTimeDictionary[CurBandWidthMode];
            }
            catch (DeviceException ex)
            {
                LogHelper.Error(ex.Message);
                messenger.Send(new ConnectionDropedArgs()
                {
                    WarningMessage = ex.Message,
                    IsShowWarning = true
                });
            }
            finally
            {
                IsBusy = false;
            }
        }

        private double[,] _fsTime;

        /// <summary>
        /// Switching-time table as rows by columns; ExportFSTime treats both dimensions as evenly
        /// spaced wavelength steps across the device range.
        /// </summary>
        public double[,] FSTime
        {
            get => _fsTime;
            set
            {
                _fsTime = value;
                RaisePropertyChanged(() => FSTime);
            }
        }

        /// <summary>
        /// Decodes the optical head's bit mask: 0x01 black, 0x02 wide, 0x04 medium, 0x08 narrow,
        /// added in that order. For example, 0x0B gives black, wide and narrow, so the menu is
        /// enabled and new steps default to wide. With 0x03 (black and wide) the count is 2 and the
        /// menu is disabled.
        /// </summary>
        private void IdentifyFilter()
        {
            var opticalheadtype = dataService.Get_OpticalHeadType();
            byte value = opticalheadtype.Item2;
            _availableBandwidthModes = new List<BandWidthModes>();
            if ((value & 0x01) == 0x01)
            {
                _availableBandwidthModes.Add(BandWidthModes.black);
            }
            if ((value & 0x02) == 0x02)
            {
                _availableBandwidthModes.Add(BandWidthModes.wide);
            }

            if ((value & 0x04) == 0x04)
            {
                _availableBandwidthModes.Add(BandWidthModes.medium);
            }
            if ((value & 0x08) == 0x08)
            {
                _availableBandwidthModes.Add(BandWidthModes.narrow);
            }

            RaisePropertyChanged(() => AvailableBandwidthModes);
            // New sequence steps use the first non-black mode the head reports.
            defaultBandWidthMode = _availableBandwidthModes.FirstOrDefault(x => x != BandWidthModes.black);
            // if only black and one other bandwidths remain, hide the bandwidth menu
            BandwidthEnable = _availableBandwidthModes.Count > 2;
        }



        private void ApplyIsConnecting(DeviceConnectingArgs e)
        {
            IsConnecting = e.IsConnecting;
        }
        /// <summary>
        /// For a 430–730 nm range, fsTimeDimension becomes (730 − 430) / 10 = 30 rows, using
        /// integer division.
        /// </summary>
        private void InitWavelengthRange()
        {
            WavelengthHelper.DeviceWavelengthRange = dataService.Get_Specification();
            fsTimeDimension = (WavelengthHelper.DeviceWavelengthRange.Max - WavelengthHelper.DeviceWavelengthRange.Min) / 10;
            RaisePropertyChanged(() => WavelengthRange);
        }
        /// <summary>
        /// Called after each sequence edit and on connect. The cursor is set through the UI
        /// dispatcher so this can also run off the UI thread.
        /// </summary>
        private void InitSequence()
        {
            // Set mouse to waiting but will not block other controls in Window.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
            });

            // The table is cleared before the read, so a device error leaves it empty rather than
            // stale.
            WavelengthSequences.Clear();
            try
            {
                var list = dataService.Get_AllSequences();
                WavelengthSequences.AddRange(list);
            }
            catch (DeviceException ex)
            {
                LogHelper.Error(ex.Message);
                messenger.Send(new ConnectionDropedArgs
                {
                    WarningMessage = ex.Message,
                    IsShowWarning = true
                });
            }
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                Mouse.OverrideCursor = null;
            });
        }

        #region Controls operation
        /// <summary>
        /// Does nothing if the mode is unchanged. While in Trigger mode, the device is switched to
        /// Manual first, and then the new bandwidth is written and mirrored locally.
        /// </summary>
        private void SetBandWidth(BandWidthModes mode)
        {
            if (mode == _curBandWidthMode) return;
            pauseUpdateControlPanel = true;
            if (CurControlMode == ControlModes.Trigger)
            {
                SetControlMode(ControlModes.Manual);
            }
            dataService.Set_BandwidthMode(mode, true);
            CurBandWidthMode = mode;
        }

        /// <summary>
        /// When the current trigger mode is None (Manual mode sets it so), Internal is chosen
        /// before sending, so the device never receives None with the new control mode. For
        /// example, going from Manual to Trigger sends Trigger with Internal.
        /// </summary>
        private void SetControlMode(ControlModes mode)
        {
            if (mode == _curControlMode) return;
            pauseUpdateControlPanel = true;
            if (CurTriggerMode == TriggerModes.None)
            {
                CurTriggerMode = TriggerModes.Internal;
            }
            dataService.Set_OutputMode(mode, _curTriggerMode, true);
            // The local update comes after the device write. When the new mode is Manual, the
            // setter resets the trigger mode to None locally.
            CurControlMode = mode;
        }

        private void SetTriggerMode(TriggerModes mode)
        {
            if (mode == _curTriggerMode) return;
            pauseUpdateControlPanel = true;
            // Sends the current control mode together with the new trigger mode, because both go
            // in one output-mode call.
            dataService.Set_OutputMode(_curControlMode, mode, true);
            CurTriggerMode = mode;
        }

        /// <summary>
        /// Unlike the Wavelength property setter, this neither clamps to the range nor checks the
        /// control mode; the value is stored and sent to the device as given.
        /// </summary>
        private void SetWavelength(int value)
        {
            pauseUpdateControlPanel = true;
            _wavelength = value;
            dataService.Set_Wavelength(value, true);
            RaisePropertyChanged(() => Wavelength);
        }
        #endregion

        /// <summary>
        /// Interact with DataService. Value of SequenceModel will be sent to the device.
        /// New added model should be added into WavelengthSequences view-model.
        /// </summary>
        public void InsertSeqModel(SequenceModel model)
        {
            // Appends at the end with the next ID, and any values on the incoming model are
            // overwritten with the defaults before it is sent.
            model.ID = WavelengthSequences.Count + 1;
            model.Wavelength = defaultWaveLength;
            model.Interval = defaultInterval;
            model.BandWidthModes = defaultBandWidthMode;
            WavelengthSequences.Add(model);

            dataService.Set_InsertSequence(model, true);
            InitSequence();
        }

        /// <summary>
        /// Interact with DataService. Value of SequenceModel will be sent to the device.
        /// </summary>        
        /// <param name="sqModel"></param>
        public void SetSequence(SequenceModel sqModel)
        {
            // Sends the edited step to the device and then reloads the table so it shows what the
            // device accepted.
            dataService.Set_SetSequence(sqModel, true);
            InitSequence();
        }

        /// <summary>
        /// Writes the cached FSTime table with labels. Row labels run from the last row to the
        /// first, each being the wavelength at the centre of its row. A final row starts with 0 and
        /// lists the column wavelengths, followed by the two axis captions. A missing table or a
        /// table with zero rows makes this throw, which the catch reports as a failed export.
        /// </summary>
        private void ExportFSTime()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog
                {
                    Filter = "csv files (*.csv)|*.csv;"
                };
                if (dlg.ShowDialog() != true)
                    return;
                // Integer division. For example, a 430–730 range with 30 rows gives a step of 10
                // nm, so startIndex is 435 and row 29 is labelled 725. Columns are labelled with
                // the same step.
                int wavelengthInterval = (WavelengthRange.Max - WavelengthRange.Min) / FSTime.GetLength(0);
                FileStream stream = new FileStream(dlg.FileName, FileMode.Create);
                StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8);
                int startIndex = WavelengthRange.Min + wavelengthInterval / 2;
                string str = "";
                for (int row = FSTime.GetLength(0) - 1; row >= 0; row--)
                {
                    str = (startIndex + row * wavelengthInterval).ToString();
                    for (int col = 0; col < FSTime.GetLength(1); col++)
                    {
                        str += ("," + FSTime[row, col].ToString());
                    }
                    streamWriter.WriteLine(str);
                }
                str = "0";
                for (int j = 0; j < FSTime.GetLength(1); j++)
                {
                    str += ("," + (startIndex + j * wavelengthInterval).ToString());
                }
                streamWriter.WriteLine(str);
                // The localization service is resolved through the global ServiceLocator rather
                // than the locator passed to the constructor.
                var localizationService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Thorlabs.WPF.SharedLibrary.Localization.ILocalizationService>();
                // Column labels are the target wavelength (X) and row labels the source wavelength
                // (Y), using the current UI language.
                streamWriter.WriteLine(string.Format("X: {0}", localizationService.CurrentLanguage.Lookup("ToWavelength")));
                streamWriter.WriteLine(string.Format("Y: {0}", localizationService.CurrentLanguage.Lookup("FromWavelength")));
                streamWriter.Close();
                stream.Close();
            }
            catch (Exception ex)
            {
                // Any failure, including file errors or a missing table, is logged and reported as
                // a status message instead of being rethrown.
                LogHelper.Error(ex.Message);
                messenger.Send(new StatusMessageArgs("ExportSwitchingtimefailed"));
            }
        }
    }
}
